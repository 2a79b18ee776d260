/*
 * Lets a farm prefab temporarily override the spawn positions and tend objects of the ruin named
 * by RuinId. Static dictionaries shared by every instance keep a stack for each ruin and each
 * field, and the bottom entry of each stack is the ruin's own value. The first Update that finds
 * the ruin pushes this component's non-empty values, and the ruin takes the top entry; OnDestroy
 * pops them again. After each change, the heroes at that location are told to reposition.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Dynamic Farm Tends Changer
/// place on prefab of an active farm
/// </summary>
public class DynamicFarmTends : MonoBehaviour
{
    public string RuinId;
    public bool RelativeToRuin;

    public GameObject[] FarmHand_Positions;
    public GameObject[] Dog_Positions;
    public GameObject[] Cat_Positions;
    public GameObject[] LimitedTime_Positions;
    public GameObject[] CollectibleAnimal_Positions;
    public GameObject DefaultTends;
    public GameObject DoneTends;
    public GameObject DooberTends;

    /// <summary>
    /// Matches both Push and Pop, so one Process routine can apply either of them to all eight
    /// fields.
    /// </summary>
    private delegate void Worker<T>(ref T dst, Dictionary<string, List<T>> dict, T src, System.Func<T, bool> isEmpty);

    private static Dictionary<string, List<GameObject[]>> sFarmHand_Positions = new Dictionary<string, List<GameObject[]>>();
    private static Dictionary<string, List<GameObject[]>> sDog_Positions = new Dictionary<string, List<GameObject[]>>();
    private static Dictionary<string, List<GameObject[]>> sCat_Positions = new Dictionary<string, List<GameObject[]>>();
    private static Dictionary<string, List<GameObject[]>> sLimitedTime_Positions = new Dictionary<string, List<GameObject[]>>();
    private static Dictionary<string, List<GameObject[]>> sCollectibleAnimal_Positions = new Dictionary<string, List<GameObject[]>>();
    private static Dictionary<string, List<GameObject>> sDefaultTends = new Dictionary<string, List<GameObject>>();
    private static Dictionary<string, List<GameObject>> sDoneTends = new Dictionary<string, List<GameObject>>();
    private static Dictionary<string, List<GameObject>> sDooberTends = new Dictionary<string, List<GameObject>>();

    private bool done;
    private bool quitting;

    /// <summary>
    /// Example: the ruin holds A; pushing B stores [B, A] and the ruin gets B; pushing C then gives
    /// [C, B, A] and the ruin gets C.
    /// </summary>
    private void Push<T>(ref T dst, Dictionary<string, List<T>> dict, T src, System.Func<T, bool> isEmpty)
    {
        if (isEmpty(src))
            return;

        List<T> list = null;
        if(!dict.TryGetValue(RuinId, out list))
        {
            list = new List<T>(0);
            dict[RuinId] = list;

            list.Add(dst);
        }

        list.Insert(0, src);

        dst = list[0];
    }

    /// <summary>
    /// Removes this component's value wherever it sits in the list, so the order of destruction
    /// doesn't matter: from [C, B, A], popping B leaves C active; popping C then restores A, and
    /// the one-entry list is dropped. If the ruin has no entry yet, its value stays as it was.
    /// </summary>
    private void Pop<T>(ref T dst, Dictionary<string, List<T>> dict, T src, System.Func<T, bool> isEmpty)
    {
        if (isEmpty(src))
            return;

        List<T> list = null;
        if (!dict.TryGetValue(RuinId, out list))
        {
            list = new List<T>(0);
            dict[RuinId] = list;

            list.Add(dst);
        }

        list.Remove(src);

        dst = list[0];

        if (list.Count == 1)
            dict.Remove(RuinId);
    }

    bool IsEmptyArray(GameObject[] array)
    {
        return array == null || array.Length < 1;
    }

    bool IsEmptyGameObject(GameObject go)
    {
        return go == null;
    }

    /// <summary>
    /// Empty arrays and null objects are skipped inside Push and Pop, so only the fields this
    /// component actually sets take part.
    /// </summary>
    private void Process(Worker<GameObject[]> aw, Worker<GameObject> gw, RuinBehavior ruin)
    {
        aw(ref ruin.FarmHand_Positions, sFarmHand_Positions, FarmHand_Positions, IsEmptyArray);
        aw(ref ruin.Dog_Positions, sDog_Positions, Dog_Positions, IsEmptyArray);
        aw(ref ruin.Cat_Positions, sCat_Positions, Cat_Positions, IsEmptyArray);
        aw(ref ruin.LimitedTime_Positions, sLimitedTime_Positions, LimitedTime_Positions, IsEmptyArray);
        aw(ref ruin.CollectibleAnimal_Positions, sCollectibleAnimal_Positions, CollectibleAnimal_Positions, IsEmptyArray);
        gw(ref ruin.DefaultTends, sDefaultTends, DefaultTends, IsEmptyGameObject);
        gw(ref ruin.DoneTends, sDoneTends, DoneTends, IsEmptyGameObject);
        gw(ref ruin.DooberTends, sDooberTends, DooberTends, IsEmptyGameObject);
    }

    private void Process(Worker<GameObject[]> aw, Worker<GameObject> gw)
    {
        if (HeroManager.Instance == null)
            return;

        RuinBehavior ruin = HeroManager.Instance.GetLocation(RuinId);
        if (ruin == null)
        {
            return;
        }

        Process(aw, gw, ruin);

        // After the ruin's fields change, every hero at the location is told to reposition; null
        // indices and unknown heroes are skipped.
        List<string> heroIndices = HeroManager.Instance.GetHeroesAtLocation(RuinId);
        foreach (string heroIndex in heroIndices)
        {
            if (heroIndex == null)
                continue;

            HeroBehavior hero = HeroManager.Instance.GetHero(heroIndex);
            if (hero == null)
                continue;

            hero.Reposition();
        }
    }

    void Update()
    {
        // The ruin may not exist yet, so this retries every frame until it resolves, then pushes
        // only once.
        if (done)
            return;

        RuinBehavior ruin = HeroManager.Instance.GetLocation(RuinId);
        if (ruin == null)
            return;

        done = true;

        Process(Push, Push);

        if (RelativeToRuin)
            transform.position = ruin.transform.position;
    }

    void OnApplicationQuit()
    {
        // During shutdown, OnDestroy skips popping and leaves the static stacks as they are.
        quitting = true;
    }

    void OnDestroy()
    {
        if(!quitting)
            Process(Pop, Pop);
    }
}
