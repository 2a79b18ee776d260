/*
 * Keeps a registry of spawned pick widgets that float over scene objects, and every two to three
 * seconds animates one of them chosen at random, favouring picks that have gone longest without
 * being chosen. SpawnPick builds a pick from a prefab under the UI camera for its layer, points a
 * follow component at the target and registers it with weight 1. Remove takes a pick out of the
 * registry together with its weight. The UI-freeze, visit-mode and game-state events subscribed in
 * Start, and dropped in OnDestroy, each lead to a delayed CheckHideShow, which shows or hides
 * every registered pick at once unless visit mode is on. The clickable state is pushed to every
 * registered pick's colliders whenever it changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public sealed class SVGuitarPickManager : MonoBehaviour
{
    /// <summary>
    /// Set only from the constructor of an exact SVGuitarPickManager, and cleared again in
    /// OnDestroy.
    /// </summary>
    public static SVGuitarPickManager Instance;

    public GameObject GuitarPickPrefab;
    public float IconWidth = 54;
    public float IconHeight = 54;
    
    /// <summary>
    /// Running sum of Weight over _picks, which ChooseAPick uses as its random range. SpawnPick,
    /// Remove and ChooseAPick each adjust it in step with the weights so the sum stays exact.
    /// </summary>
    private int _totalWeight;
    private List<SVGuitarPick> _picks = new List<SVGuitarPick>(0);
    
    private bool _pickClickEnabled = true;
    private bool _forceHideAllPicks = false;
    private bool _show = true;
    
    private bool _uiFrozen = false;
    
    /// <summary>
    /// A subclass instance does not claim Instance; only an object whose runtime type is exactly
    /// this class registers itself, and it does so at construction rather than in Awake.
    /// </summary>
    public SVGuitarPickManager()
    {
        if (GetType() == typeof(SVGuitarPickManager))
        {
            Instance = this;
        }
    }
    
    public bool ForceHideAllPicks
    {
        get{ return _forceHideAllPicks; }
    }
    
    
    private void Start()
    {
        TormeVexNotifications.UIFrozen += UIFrozenCallback;
        SVGameManager.VisitModeChanged += OnVisitModeChanged;
        TormeVexNotifications.NewGameState += OnNewGameState;
        // Starts the endless animate loop by name; it keeps cycling for as long as the coroutine
        // runs on this component.
        StartCoroutine("AnimatePicks");
    }
    
    private void OnDestroy()
    {
        TormeVexNotifications.UIFrozen -= UIFrozenCallback;
        SVGameManager.VisitModeChanged -= OnVisitModeChanged;
        TormeVexNotifications.NewGameState -= OnNewGameState;
        Instance = null;
    }

    public void enablePickClicking()
    {
        _pickClickEnabled = true;
        updateCurrentPicks();
    }
    
    public void disablePickClicking()
    {
        _pickClickEnabled = false;
        updateCurrentPicks();
    }
    
    /// <summary>
    /// Uses the includeInactive form of the lookup, so colliders on children that are currently
    /// hidden get the same state and are correct when they reappear.
    /// </summary>
    private void updateCurrentPicks()
    {
        foreach (SVGuitarPick pick in _picks)
        {
            Collider[] colliders = pick.gameObject.GetComponentsInChildren<Collider>(true);
            foreach (Collider col in colliders)
            {
                col.enabled = _pickClickEnabled;
            }           
        }
    }
    
    /// <summary>
    /// Builds a new list on each call, keeping registry order and only the picks whose IsReady
    /// returns true.
    /// </summary>
    public List<SVGuitarPick> GetReadyPicks()
    {
        List<SVGuitarPick> readyPicks = new List<SVGuitarPick>(0);
        
        foreach (SVGuitarPick pick in _picks)
        {
            if (pick.IsReady())
            {
                readyPicks.Add(pick);
            }
        }
        
        return readyPicks;
    }
    
    public GameObject[] getPicksOnBoard()
    {
        List<GameObject> picks = new List<GameObject>(0);
        foreach (SVGuitarPick p in _picks)
        {
            picks.Add(p.gameObject);
        }
        return picks.ToArray();
    }
    
    /// <summary>
    /// Matches a pick when its follow target is obj itself or any descendant of it. Picks with no
    /// follow component or no target are skipped, and a null obj gives an empty list.
    /// </summary>
    public List<SVGuitarPick> GetPicksAttachedToObject(GameObject obj)
    {
        List<SVGuitarPick> guitarPicks = new List<SVGuitarPick>(0);
        if (obj != null) 
        {            
            GameObject[] picks = getPicksOnBoard();
            foreach (GameObject p in picks) 
            {
                SVUIFollowTarget o = p.GetComponent<SVUIFollowTarget>();
                if (o != null && o.Target != null) 
                {
                    GameObject g = o.Target.gameObject;
                    if (g == obj || g.transform.IsChildOf(obj.transform))
                    {
                        guitarPicks.Add(p.GetComponent<SVGuitarPick>());
                    }
                }
            }
        }

        return guitarPicks;
    }
    
    /// <summary>
    /// Weighted roulette: the roll goes from 0 to _totalWeight, and each weight is subtracted until
    /// the roll reaches zero or below. The chosen pick's weight resets to 1, and every other pick
    /// gains 1, so waiting raises the odds. Example: weights 1,3,2 (total 6) and a roll of 3 give 2
    /// and then -1, so the second pick wins, and the weights become 2,1,3 with the total still 6.
    /// An empty registry returns null.
    /// </summary>
    SVGuitarPick ChooseAPick()
    {
        SVGuitarPick pick = null;
        int pickNumber = UnityEngine.Random.Range(0, _totalWeight+1);
        
        foreach (SVGuitarPick p in _picks)
        {
            int weight = p.Weight;
            pickNumber = pickNumber - weight;
            
            if (pickNumber <= 0 && pick == null)
            {            
                _totalWeight = _totalWeight - weight;
                weight = 0;
                pick = p;
            }
            
            _totalWeight++;
            weight++;
            
            p.Weight = weight;
        }

        return pick;
    }
    
    
    /// <summary>
    /// Shorthand for a pick with zero duration and end time, which also records iconName as its
    /// ready icon.
    /// </summary>
    public SVGuitarPick SpawnPick(Transform target, float offset, string iconName)
    {
        SVGuitarPick pick = SpawnPick(0, 0, target, offset, iconName);
        pick.ReadyIconName = iconName;
        
        return pick;
    }
    
    /// <summary>
    /// Falls back to GuitarPickPrefab when no prefab is passed. The new object is parented to the
    /// camera that renders its layer, so it is drawn in UI space while the follow component tracks
    /// the world target.
    /// </summary>
    public SVGuitarPick SpawnPick(int duration, long endTime, Transform target, float offset, string iconName, GameObject pickPrefab = null)
    {
        if (pickPrefab == null) 
        {
            pickPrefab = GuitarPickPrefab;
        }
        
        GameObject go = Instantiate(pickPrefab, Vector3.zero, Quaternion.identity) as GameObject;       

        go.transform.parent = NGUITools.FindCameraForLayer(go.layer).transform;
        SVUIFollowTarget followTarget =  go.GetComponent<SVUIFollowTarget>();
        
        if (followTarget == null)
        {
            followTarget = go.AddComponent<SVUIFollowTarget>();
        }
        
        if (followTarget != null)
        {
            followTarget.Target = target;
            followTarget.UIOffsetY = offset;
        }
        
        SVGuitarPick pick = go.GetComponent<SVGuitarPick>();
        
        if (pick != null)
        {
            pick.Duration = duration;
            pick.EndTime = endTime;
            
            if (iconName != null) 
            {
                pick.SetItemIcon(iconName);
            }
            
            // A new pick starts at weight 1, and the total is raised by the same amount to keep
            // the sum exact.
            pick.Weight = 1;
            _totalWeight++;
            _picks.Add(pick);
        }
        
        BoxCollider boxCollider = go.GetComponent<BoxCollider>();
        
        // Lifts the click box by the same offset as the icon, but only when the target carries
        // SVTouchBehavior. The box is then enabled to match the current clicking state.
        if (boxCollider != null)
        {
            SVTouchBehavior tools = target.gameObject.GetComponent<SVTouchBehavior>();
            
            if (tools != null) 
            {
                Vector3 v = boxCollider.center;
                v.y = v.y + offset;
                boxCollider.center = v;
            }
            
            boxCollider.enabled = _pickClickEnabled;
        }
        
        return pick;
    }
    
    /// <summary>
    /// Null picks and picks that are not registered are ignored. The pick's current weight is
    /// subtracted so the total stays equal to the remaining weights. The pick's GameObject is left
    /// in place.
    /// </summary>
    public void Remove(SVGuitarPick pick)
    {
        if (pick == null) return;
        
        if (_picks.Contains(pick))
        {
            _totalWeight = _totalWeight - pick.Weight;
            _picks.Remove(pick);
        }
    }
    
    IEnumerator AnimatePicks()
    {
        while (true)
        {
            SVGuitarPick pick = ChooseAPick();
            
            if (pick != null)
            {
                pick.Animate();
            }

            // The pause is a random float from 2 to 3 seconds, so animations do not fall into a
            // fixed rhythm.
            yield return new WaitForSeconds(UnityEngine.Random.Range(2.0f, 3.0f));
        }
    }
    
    IEnumerator CheckHideShowAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        
        CheckHideShow();
    }
    
    /// <summary>
    /// The frozen flag is stored before the delayed check starts, so CheckHideShow reads the new
    /// value. All three event handlers wait the same 0.5 seconds.
    /// </summary>
    void UIFrozenCallback(bool frozen)
    {
        _uiFrozen = frozen;
        StartCoroutine(CheckHideShowAfterDelay(0.5f));
    }
    
    void OnVisitModeChanged(bool visitMode)
    {
        StartCoroutine(CheckHideShowAfterDelay(0.5f));
    }
    
    void OnNewGameState(SVGameState oldState)
    {
        SVGameState gameState = SVGameStateManager.Instance.CurrentState();
        StartCoroutine(CheckHideShowAfterDelay(0.5f));
    }

    /// <summary>
    /// Does nothing in visit mode. Picks are shown only when the current game state allows them,
    /// the UI is not frozen and the RTS camera object is active. SetPicksEnabled runs only when
    /// this result differs from the last one, which starts as shown.
    /// </summary>
    public void CheckHideShow()
    {
        if (SVGameManager.VisitMode)
        {
            return;
        }
        
        SVGameState gameState = SVGameStateManager.Instance.CurrentState();
        
        bool hidden = gameState.shouldHidePicks;
        
        bool show = !hidden && !_uiFrozen && SVRtsCameraController.Instance.gameObject.activeSelf;
        
        if (_show != show)
        {
            _show = show;
            SetPicksEnabled(_show);
        }
    }
    
    /// <summary>
    /// Ignored in visit mode. Hiding also stops any running animation. The global flag is exposed
    /// through ForceHideAllPicks.
    /// </summary>
    public void SetPicksEnabled(bool enabled)
    {
        if(SVGameManager.VisitMode)
        {
            return;
        }
        _forceHideAllPicks = !enabled;
        foreach (SVGuitarPick pick in _picks)
        {
            if (!enabled)
            {
                pick.StopAnimate();
            }
            pick.ForceHidePick = !enabled;
        }
    }
}
