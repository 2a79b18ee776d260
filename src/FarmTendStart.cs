/*
 * Describes a weighted set of start states for one hero filter and tend type. The static finders
 * return the first component whose filter matches the hero and whose tend type is equal, or null
 * when none does.
 */
using UnityEngine;

public class FarmTendStart : MonoBehaviour
{
    public HeroType heroFilter;
    public TendType tendType;
    public string uniqueHeroId;
    public FarmState[] StartStates = null;
    public float[] StartStateProbability = null;
    public bool RandomStart = false;

    public static FarmTendStart Find(GameObject node, ProtoHero protoHero, TendType tendType)
    {
        if (node != null)
        {
            var heroType = protoHero.heroType;

            var ends = node.GetComponents<FarmTendStart>();
            foreach (var end in ends)
            {
                // The filter matches in three cases: the same hero type, Unused (which matches any
                // hero), or Unique with an id equal to uniqueHeroId.
                if (end.heroFilter == heroType || end.heroFilter == HeroType.Unused || (end.heroFilter == HeroType.Unique && protoHero.id == end.uniqueHeroId))
                {
                    if (end.tendType == tendType)
                    {
                        return end;
                    }
                }
            }
        }
        return null;
    }

    public static FarmTendStart FindInChildren(GameObject node, ProtoHero protoHero, TendType tendType = TendType.Default)
    {
        if (node != null)
        {
            var heroType = protoHero.heroType;

            // GetComponentsInChildren includes the node itself, so its own components are checked
            // together with its descendants.
            var ends = node.GetComponentsInChildren<FarmTendStart>();
            foreach (var end in ends)
            {
                if (end.heroFilter == heroType || end.heroFilter == HeroType.Unused || (end.heroFilter == HeroType.Unique && protoHero.id == end.uniqueHeroId))
                {
                    if (end.tendType == tendType)
                    {
                        return end;
                    }
                }
            }
        }
        return null;
    }
}
