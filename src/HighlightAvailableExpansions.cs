/*
 * Marks which land expansion plots can be bought, covers unbought plots with debris, and plays a
 * clearing sequence when a plot is purchased. Awake pairs the scene's object with a clone. One
 * copy serves normal play and the other serves visit mode, and visit mode events switch which copy
 * is active. Notifications and resource changes only raise flags. Update then runs at most one
 * pass per frame: it adds signs for possible expansions, handles purchased ones by spawning goats
 * and sinking their debris, or rebuilds debris levels. A static counter stays non-zero while
 * clearing coroutines are still running, and AreVisitsBlocked reports it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class HighlightAvailableExpansions : MonoBehaviour
{
    /// <summary>
    /// Overwritten before each purchased expansion's goats are spawned: set to 5, or to 2 when the
    /// expansion's hero is listed in ReduceGoatsFrom, so the inspector value has no effect on those
    /// passes.
    /// </summary>
    public int NumGoats = 5;
    public GameObject GoatPrefab;
    public Transform[] Offscreen;
    public bool[] CanRunSouth;
    public Transform[] Avoid;

    /// <summary>
    /// Hero values whose purchased expansions get 2 goats instead of 5.
    /// </summary>
    public string[] ReduceGoatsFrom;

    /// <summary>
    /// Goat step lists. SetupGoat picks the water list when the start point is not land, otherwise
    /// the sand or grass list, and turns each entry into one waypoint.
    /// </summary>
    public GoatAnimInstruction[] AnimInstructionsGrass;
    public GoatAnimInstruction[] AnimInstructionsSand;
    public GoatAnimInstruction[] AnimInstructionsWater;

    /// <summary>
    /// Played at a debris object's local position when KillDebris destroys it, if assigned.
    /// </summary>
    public GameObject GrazeParticle;

    public CustomLandExpansionSignLocation[] CustomSignLocations;

    public GameObject BuyableExpansionParticlePrefab;

    /// <summary>
    /// Random pools, one per TreeLevel. UpdateDebris does nothing unless every one of the five
    /// pools holds at least one prefab.
    /// </summary>
    public GameObject[] BuyableHiExpansionDebrisPrefab;
    public GameObject[] BuyableMedExpansionDebrisPrefab;
    public GameObject[] BuyableLowExpansionDebrisPrefab;
    public GameObject[] BuyableSuperLowExpansionDebrisPrefab;
    public GameObject[] BuyableWaterExpansionDebrisPrefab;

    /// <summary>
    /// Parent for signs and debris when set. In the visit copy, all its children are destroyed
    /// whenever visit mode is changing.
    /// </summary>
    public GameObject Anchor;

    /// <summary>
    /// Maps each expansion to its sign object. A null value marks an expansion tracked without a
    /// sign, which the purchase pass still processes and then removes.
    /// </summary>
    private Dictionary<ProtoLandExpansion, GameObject> _availableExpansions
        = new Dictionary<ProtoLandExpansion, GameObject>();
    private LandExpansionManager _landExpansionManager;
    private SVParticleEffectManager _particleManager;
    /// <summary>
    /// Pending work flags consumed by Update, one per frame, in the order plus, minus, debris.
    /// </summary>
    private bool updateHighlightPlus;
    private bool updateHighlightMinus;

    /// <summary>
    /// The first instance to run Awake becomes main and creates the visit copy; destroying either
    /// one destroys the other.
    /// </summary>
    private static HighlightAvailableExpansions mainInstance;
    private static HighlightAvailableExpansions visitInstance;

    private MeshFilter _mFilter;
    private bool addDebris;

    private Dictionary<ProtoLandExpansion, List<GameObject>> _debris
        = new Dictionary<ProtoLandExpansion, List<GameObject>>();
    /// <summary>
    /// The single debris object placed for each unbought expansion; the purchase pass removes the
    /// entry when it sinks that debris.
    /// </summary>
    private Dictionary<ProtoLandExpansion, GameObject> _largeDebris
        = new Dictionary<ProtoLandExpansion, GameObject>();

    /// <summary>
    /// Debris density by distance from bought land. Plots next to bought land get SuperLow, then
    /// Low, Med and High further out. Water is given to water expansions whatever their neighbours
    /// are.
    /// </summary>
    private enum TreeLevel
    {
        Bought = 0,
        SuperLow,
        Low,
        Med,
        High,
        Water,
    }

    /// <summary>
    /// The level each expansion key had in the last UpdateDebris pass, used to skip plots whose
    /// debris already matches.
    /// </summary>
    private Dictionary<string, TreeLevel> treeLevels
        = new Dictionary<string, TreeLevel>();

    /// <summary>
    /// One timed step of a goat: where to stand, which clip to play, an optional Y rotation (0
    /// keeps the current one) and an optional particle to spawn.
    /// </summary>
    private class WayPoint
    {
        public Vector3 position;
        public float duration;
        public string animName;
        public float rotateY;
        public GameObject particlePrefab;
    }

    /// <summary>
    /// A running goat. points[0] is the step in progress, and animName is the clip last played, so
    /// a repeated clip is not restarted.
    /// </summary>
    private class GoatData
    {
        public GameObject goat;
        public AnimationPlayer goatAnimation;
        public List<WayPoint> points;
        public string animName;
    }

    /// <summary>
    /// Purchased expansions collected during the purchase pass and removed afterwards, because the
    /// dictionary is still being enumerated when they are found.
    /// </summary>
    private List<ProtoLandExpansion> _landExpansionsToRemove
        = new List<ProtoLandExpansion>(0);

    // BlockVisits, AreVisitsBlocked
    private static int BlockVisits;
    /// <summary>
    /// Non-zero while any KillDebris or UncoverLandExpansion run is still pending. Each path adds
    /// one and removes one when it ends, so a purchase pass that clears debris holds two.
    /// </summary>
    public static bool AreVisitsBlocked()
    {
        return (BlockVisits != 0);
    }

    /// <summary>
    /// Cleared after Update's first debris pass. After that, land expansion notifications no longer
    /// request a debris pass, though UncoverLandExpansion still rebuilds debris directly.
    /// </summary>
    private bool needDebris = true;

    /// <summary>
    /// Runs this component's coroutines. It is ticked in Update, so they advance only while this
    /// object is active.
    /// </summary>
    private SVResumableCoroutineHost rcHost = new SVResumableCoroutineHost();

    ////////////////// OVERRIDES ////////////////////////////////////////

    void Awake()
    {
        // Reset on every Awake, the clone's included, so any count left from earlier instances is
        // dropped.
        BlockVisits = 0;

        // The clone made below also runs Awake, finds mainInstance already set and deactivates
        // itself, so only one copy is active at start.
        if (mainInstance == null)
        {
            mainInstance = this;

            GameObject newClone = Instantiate(gameObject);
            newClone.name = name + "_Visit";
            visitInstance = newClone.GetComponent<HighlightAvailableExpansions>();
        }
        else
        {
            gameObject.SetActive(false);
        }

        // Subscribe to visit mode notifications.
        SVGameManager.VisitModeChanging += OnVisitModeChanging;
        SVGameManager.VisitModeChanged += OnVisitModeChanged;
    }

    private void Start()
    {
        SVGameNotifications.LandExpansion += LandExpansionCallback;
        TormeVexNotifications.ResourceChanged += ResourceChangedCallback;
        _landExpansionManager = LandExpansionManager.Instance;
        _particleManager = SVParticleEffectManager.Instance;
        _mFilter = GetComponent<MeshFilter>();
    }

    private void OnVisitModeChanging(bool visitMode)
    {
        // Main stays active only outside visit mode, and the visit copy only inside it.
        gameObject.SetActive(visitMode == (this == visitInstance));

        if (this == visitInstance)
        {
            // Clear debris and expansions, as they'll be refreshed when
            // visit mode is changed to true.

            _debris.Clear();
            _availableExpansions.Clear();
            treeLevels.Clear();

            // Every child of Anchor, signs and debris alike, is collected first and then
            // destroyed.
            var debrisToKill = new List<GameObject>(0);
            foreach (Transform t in Anchor.transform)
            {
                debrisToKill.Add(t.gameObject);
            }
            foreach (var v in debrisToKill)
            {
                Destroy(v);
            }
        }
    }

    private void OnVisitModeChanged(bool visitMode)
    {
        // Requests a full refresh for the visit copy once visit mode is on; Update runs the three
        // passes on consecutive frames.
        if (this == visitInstance && visitMode)
        {
            updateHighlightPlus = true;
            updateHighlightMinus = true;
            addDebris = true;
        }
    }

    void OnDestroy()
    {
        // Each instance tears down its partner, so one copy is not left alone after the other is
        // destroyed.
        if (this == mainInstance)
        {
            mainInstance = null;
            if ((visitInstance != null)
                && (visitInstance.gameObject != null))
            {
                Destroy(visitInstance.gameObject);
            }
        }
        else if (this == visitInstance)
        {
            visitInstance = null;
            if ((mainInstance != null)
                && (mainInstance.gameObject != null))
            {
                Destroy(mainInstance.gameObject);
            }
        }

        SVGameNotifications.LandExpansion -= LandExpansionCallback;
        TormeVexNotifications.ResourceChanged -= ResourceChangedCallback;

        SVGameManager.VisitModeChanging -= OnVisitModeChanging;
        SVGameManager.VisitModeChanged -= OnVisitModeChanged;
    }

    private void Update()
    {
        // Advances KillDebris and UncoverLandExpansion before any new pass starts this frame.
        rcHost.Update();

        // Only one pass runs per frame; any flag left set is handled on a later frame.
        if (updateHighlightPlus)
        {
            UpdateAvailableExpansionParticles(1);
            updateHighlightPlus = false;
        }
        else if (updateHighlightMinus)
        {
            UpdateAvailableExpansionParticles(-1);
            updateHighlightMinus = false;
        }
        else if (addDebris)
        {
            UpdateDebris();
            addDebris = false;
            needDebris = false;
        }
    }

    /// <summary>
    /// Each frame, destroys every dropping debris object whose local Y has sunk below -0.2, playing
    /// GrazeParticle there, until the set is empty. The yield comes first, so the first check
    /// happens on the next frame.
    /// </summary>
    IEnumerator KillDebris(HashSet<GameObject> dropping)
    {
        BlockVisits++;
        do
        {
            yield return null;
            var dead = new List<GameObject>(0);

            foreach (var dg in dropping)
            {
                var p = dg.transform.localPosition;
                if (p.y < -0.2f)
                {
                    if (GrazeParticle != null)
                    {
                        _particleManager.Play(
                            transform, GrazeParticle, p);
                    }
                    dead.Add(dg);
                }
            }
            foreach (var v in dead)
            {
                dropping.Remove(v);
                Destroy(v);
            }
        } while (dropping.Count > 0);
        BlockVisits--;
    }

    // Determine if the segment from src to dst intersects sphere
    // centered at center.  dist2 computed as the distance from the
    // infinite line to the sphere center squared, to avoid an
    // expensive square root op.
    bool Intersect(Vector3 src, Vector3 dst, Vector3 center, out float dist2)
    {
        Vector3 dir = dst - src;
        Vector3 diff = src - center;

        float a = Vector3.Dot(dir, dir);
        float b = Vector3.Dot(diff, diff);
        float c = Vector3.Dot(dir, diff);
        float t = c / a;
        // Pythagoras on diff: its squared length minus its squared projection onto dir. Example:
        // src (0,0,0), dst (2,0,0) and center (1,1,0) give a=4, b=2, c=-2, so dist2 = 2 - 4/4 = 1.
        dist2 = b - c * c / a;
        if (t < 0)
            return false;
        if (t > 1)
            return false;

        return true;
    }

    private void AddWayPoint(List<WayPoint> list,
        Vector3 target, float duration,
        string animName, float rotY,
        GameObject particlePrefab)
    {
        var wp = new WayPoint();
        wp.position = target;
        wp.duration = duration;
        wp.animName = animName;
        wp.rotateY = rotY;
        wp.particlePrefab = particlePrefab;
        list.Add(wp);
    }

    /// <summary>
    /// isLand starts from the obstruction manager's all-land test. A downward ray cast from 500
    /// units above, on the Interactive layer, then overrides both flags according to the name of
    /// the first object in the returned array. Unknown names keep the obstruction result with
    /// isSand false. isOffMap is always false.
    /// </summary>
    public static void DetermineLandType(Vector3 pos,
        out bool isSand, out bool isLand, out bool isOffMap)
    {
        // Start by figuring out which land we are in...
        // Default to water
        isSand = false;

        var osm = SVObstructionManager.Instance;
        isLand = osm.IsAreaObstructed(pos, 1, 1, SVObstructionManager.TerrainType.AllLand);

        isOffMap = false;

        // Now determine if grass or sand.
        var ray = new Ray(pos + new Vector3(0, 500, 0), Vector3.down);
        var landHits =
            Physics.RaycastAll(ray, Mathf.Infinity,
                1 << LayerMask.NameToLayer("Interactive"));
        if (landHits.Count() > 0)
        {
            switch (landHits[0].transform.gameObject.name)
            {
                case "island_sand_interactive":
                    isSand = true;
                    isLand = true;
                    break;

                case "island_grass_interactive":
                case "vfxP_env_tapFoliage":
                    isSand = false;
                    isLand = true;
                    break;

                case "island_water_top":
                    isSand = false;
                    isLand = false;
                    break;
            }
        }
    }

    /// <summary>
    /// Builds a goat's waypoint list from the instruction set for its land type, then starts it.
    /// timeBeforeCutting sums non-cutting steps until some cutting time has been added, and
    /// timeSpentCutting sums every cutting step. Example: walk 1, cut 2, walk 1, cut 3 gives 1 and
    /// 5.
    /// </summary>
    private void SetupGoat(Vector3 startPos,
            bool isLeader,
            out float timeBeforeCutting,
            out float timeSpentCutting)
    {
        bool isSand;
        bool isLand;
        bool isOffMap;
        DetermineLandType(startPos, out isSand, out isLand, out isOffMap);

        // Determine which array of instructions we need.
        var instructions = (!isLand) ? AnimInstructionsWater
        : (isSand) ? AnimInstructionsSand
        : AnimInstructionsGrass;

        var goat = Instantiate(
            GoatPrefab, startPos, Quaternion.identity);

        var gd = new GoatData();
        gd.goat = goat;
        gd.goatAnimation = goat.GetComponent<AnimationPlayer>();
        gd.points = new List<WayPoint>(0);
        // Placeholder for the current position; the first NextWayPoint call removes it before
        // anything plays.
        AddWayPoint(gd.points, startPos, 0, "bound_01", 0, null);
        timeBeforeCutting = 0;
        timeSpentCutting = 0;
        foreach (var gai in instructions)
        {
            // Non-leaders skip leader-only steps, so their timings can be shorter.
            if (gai.onlyForLeader && !isLeader)
            {
                continue;
            }

            var time = Random.Range(gai.secondsMin, gai.secondsMax);
            var rotY = Random.Range(gai.minYRotation, gai.maxYRotation);
            AddWayPoint(gd.points,
                startPos + new Vector3(0, gai.yOffset, 0),
                time, gai.animName, rotY, gai.particleSpawnerPrefab);

            if (gai.isCuttingGrass)
            {
                timeSpentCutting += time;
            }
            else if (timeSpentCutting == 0)
            {
                timeBeforeCutting += time;
            }
        }
        // Null forces the first real step to play its clip.
        gd.animName = null;

        NextWayPoint(gd);
    }

    /// <summary>
    /// Drops the finished head step, then applies the next one: its clip (only if different), its
    /// rotation when non-zero, its position and its particle. The goat is destroyed when no steps
    /// remain.
    /// </summary>
    private void NextWayPoint(GoatData gd)
    {
        gd.points.RemoveAt(0);
        if (gd.points.Count == 0)
        {
            Destroy(gd.goat);
            return;
        }

        var wp = gd.points[0];
        if (gd.animName != wp.animName)
        {
            gd.goatAnimation.Play(wp.animName);
            gd.animName = wp.animName;
        }
        if (wp.rotateY != 0)
        {
            gd.goat.transform.rotation = Quaternion.Euler(0, wp.rotateY, 0);
        }
        gd.goat.transform.position = wp.position;

        // Instantiate Particles if there are any.
        if (null != wp.particlePrefab)
        {
            GameObject.Instantiate(
                wp.particlePrefab,
                gd.goat.transform.position,
                Quaternion.identity);
        }

        // A positive duration schedules the following step on a ZTween sequence. Zero or negative
        // durations advance at once by recursion, so a run of zero-length steps is applied within
        // one call.
        if (wp.duration > 0f)
        {
            var seq = ZTween.CreateSequence(true);
            seq.WaitFor(wp.duration, (data) => { NextWayPoint(gd); });
        }
        else
        {
            NextWayPoint(gd);
        }
    }

    /// <summary>
    /// Waits delay seconds of frame time, then raises an uncovered notification for every id passed
    /// in and rebuilds debris. The closing decrement balances the increment made when the purchase
    /// pass started this.
    /// </summary>
    private IEnumerator UncoverLandExpansion(List<string> expansionId, float delay)
    {
        while (delay > 0)
        {
            delay -= Time.deltaTime;
            yield return null;
        }

        // The list holds every expansion that was tracked when the purchase pass ran, not only the
        // purchased ones.
        foreach (string id in expansionId)
        {
            SVGameNotifications.RaiseLandExpansion(id, "uncovered");
        }

        UpdateDebris();
        BlockVisits--;
    }

    /// <summary>
    /// Acts only on the active copy. A completed expansion that is not tracked but has a _debris
    /// entry gets a null sign entry, so the purchase pass will handle it. Every event then requests
    /// both highlight passes, and requests a debris pass only until the first one has run.
    /// </summary>
    private void LandExpansionCallback(string key, string eventId)
    {
        if (!gameObject.activeSelf)
        {
            // Only process for the active instance.
            return;
        }

        if (eventId == "completed" && _landExpansionManager != null)
        {
            ProtoLandExpansion exp = _landExpansionManager.GetLandExpansion(key);
            // Don't remove if it has debris that still needs to disappear
            if (exp != null && !_availableExpansions.ContainsKey(exp) && _debris.ContainsKey(exp))
            {
                _availableExpansions[exp] = null;
            }
        }
        updateHighlightPlus = true;
        updateHighlightMinus = true;
        addDebris = (needDebris == true ? true : false);
    }
    
    /// <summary>
    /// A coin or level gain queues the pass that adds signs for possible expansions, and a loss
    /// queues the purchase pass. A zero delta queues nothing.
    /// </summary>
    private void ResourceChangedCallback(string inventoryName, string itemName,
        int amount, int delta, bool updateHud = true)
    {
        if (itemName == "coin" || itemName == "level")
        {
            if (delta > 0)
            {
                updateHighlightMinus = true;
            }
            if (delta < 0)
            {
                updateHighlightPlus = true;
            }
        }
    }

    //=============================================== tree level
    private int Makekey(int x, int y)
    {
        // Packs x into the high 16 bits and y into the low 16 bits, after truncating both to
        // ushort. Example: (3, 5) gives 0x00030005 = 196613, while x = -1 becomes 65535 and makes
        // the key negative.
        const int shift = 16;
        ushort ux = (ushort)x;
        ushort uy = (ushort)y;
        int key = (ux<<shift) | uy;
        return key;
    }
    
    /// <summary>
    /// Works out a TreeLevel for every expansion plot over the combined world bounds of both
    /// managers. New debris is placed only where a plot's level changed since the last pass, and
    /// bought plots get none.
    /// </summary>
    private void UpdateDebris()
    {
        // Any empty pool aborts the whole pass and leaves treeLevels unchanged.
        if ((BuyableHiExpansionDebrisPrefab.Length < 1)
            || (BuyableLowExpansionDebrisPrefab.Length < 1)
            || (BuyableMedExpansionDebrisPrefab.Length < 1)
            || (BuyableSuperLowExpansionDebrisPrefab.Length < 1)
            || (BuyableWaterExpansionDebrisPrefab.Length < 1))
        {
            return;
        }

        var landedExp = new HashSet<int>();
        var mapExpDic = PelneVexDatabase.GetDataByType<ProtoMapDebris>(true);
        foreach (ProtoMapDebris v in mapExpDic.Values)
        {
            if ((v.xcoords == null) || (v.ycoords == null))
            {
                continue;
            }
            for (int i = 0; i < v.xcoords.Length; i++)
            {
                landedExp.Add(Makekey(v.xcoords[i], v.ycoords[i]));
            }
        }
        // X and Y values here are land expansion plot-based numbers.
        var newTL =
            new Dictionary<string, TreeLevel>();
        // x and y go through ObstructionToExpansionX/Z to get plot coordinates, and max bounds are
        // exclusive. A plot reached again through another x, y pair is skipped, so the first visit
        // decides its level.
        int minx = Mathf.Min(SVObstructionManager.WORLD_MIN_EDGE_X
            ,LandExpansionManager.WORLD_MIN_EDGE_X);
        int miny = Mathf.Min(SVObstructionManager.WORLD_MIN_EDGE_Y
            ,LandExpansionManager.WORLD_MIN_EDGE_Y);
        int maxx = Mathf.Max(SVObstructionManager.WORLD_MAX_EDGE_X
            ,LandExpansionManager.WORLD_MAX_EDGE_X);
        int maxy = Mathf.Max(SVObstructionManager.WORLD_MAX_EDGE_Y
            ,LandExpansionManager.WORLD_MAX_EDGE_Y);
        for (int y = miny; y < maxy; y++)
        {
            for (int x = minx; x < maxx; x++)
            {
                int lx = LandExpansionManager.ObstructionToExpansionX(x);
                int lz = LandExpansionManager.ObstructionToExpansionZ(y);
                var ekey = LandExpansionManager.BuildKey(lx, lz);
                TreeLevel level;
                if (newTL.TryGetValue(ekey, out level))
                {
                    continue;
                }
                if (_landExpansionManager.IsPurchased(ekey))
                {
                    level = TreeLevel.Bought;
                }
                else if (_landExpansionManager.GetLandExpansion(ekey) != null &&
                    _landExpansionManager.GetLandExpansion(ekey).waterExpansion)
                {
                    level = TreeLevel.Water;
                }
                else
                {
                    // Neighbours one lower in x, in z, or both count only if they were classified
                    // earlier in this pass. Example: with (4,5) bought and those plots reached in
                    // order, (5,5) becomes SuperLow, (6,5) Low, (7,5) Med and (8,5) High, unless
                    // another neighbour ranks lower. Water and High neighbours never lower a
                    // level.
                    int nx = lx - 1;  // near x
                    int nz = lz - 1;
                    var kx = LandExpansionManager.BuildKey(nx, lz);
                    var kz = LandExpansionManager.BuildKey(lx, nz);
                    var kxz = LandExpansionManager.BuildKey(nx, nz);

                    if ((newTL.ContainsKey(kx) && newTL[kx] == TreeLevel.Bought) ||
                        (newTL.ContainsKey(kz) && newTL[kz] == TreeLevel.Bought) ||
                        (newTL.ContainsKey(kxz) && newTL[kxz] == TreeLevel.Bought))
                    {
                        level = TreeLevel.SuperLow;
                    }
                    else if ((newTL.ContainsKey(kx) && newTL[kx] == TreeLevel.SuperLow) ||
                        (newTL.ContainsKey(kz) && newTL[kz] == TreeLevel.SuperLow) ||
                        (newTL.ContainsKey(kxz) && newTL[kxz] == TreeLevel.SuperLow))
                    {
                        level = TreeLevel.Low;
                    }
                    else if ((newTL.ContainsKey(kx) && newTL[kx] == TreeLevel.Low) ||
                        (newTL.ContainsKey(kz) && newTL[kz] == TreeLevel.Low) ||
                        (newTL.ContainsKey(kxz) && newTL[kxz] == TreeLevel.Low))
                    {
                        level = TreeLevel.Med;
                    }
                    else
                    {
                        level = TreeLevel.High;
                    }
                }
                newTL[ekey] = level;
            }
        }

        foreach (KeyValuePair<string, TreeLevel> tle in newTL)
        {
            // do not instantiate debris where the land expansion is bought
            var level = tle.Value;
            if (level == TreeLevel.Bought)
            {
                continue;
            }

            if (treeLevels.ContainsKey(tle.Key) &&
                treeLevels[tle.Key] == tle.Value)
            {
                // No update necessary.
                continue;
            }

            ProtoLandExpansion expData
                = _landExpansionManager.GetLandExpansion(tle.Key);
            GameObject debrisPrefab = null;
            // An expansion's own debrisPrefab asset wins over the level pools. Pools are sampled
            // with an exclusive integer upper bound, so any element can be picked.
            if (expData != null && !string.IsNullOrEmpty(expData.debrisPrefab))
            {
                debrisPrefab = SVAssetManager.Load<GameObject>(
                        expData.debrisPrefab);
            }
            else if (level == TreeLevel.Water)
            {
                debrisPrefab = BuyableWaterExpansionDebrisPrefab[
                                Random.Range(
                                0,
                                BuyableWaterExpansionDebrisPrefab.Length)];
            }
            else if (level == TreeLevel.SuperLow)
            {
                debrisPrefab = BuyableSuperLowExpansionDebrisPrefab[
                                Random.Range(
                                0,
                                BuyableSuperLowExpansionDebrisPrefab.Length)];
            }
            else if (level == TreeLevel.Low)
            {
                debrisPrefab = BuyableLowExpansionDebrisPrefab[
                                Random.Range(
                                0,
                                BuyableLowExpansionDebrisPrefab.Length)];
            }
            else if (level == TreeLevel.Med)
            {
                debrisPrefab = BuyableMedExpansionDebrisPrefab[
                                Random.Range(
                                0,
                                BuyableMedExpansionDebrisPrefab.Length)];
            }
            else
            {
                debrisPrefab = BuyableHiExpansionDebrisPrefab[
                                Random.Range(
                                0,
                                BuyableHiExpansionDebrisPrefab.Length)];
            }
            // Keys with no expansion data get no debris, though their level is still recorded in
            // treeLevels below.
            if (expData != null && debrisPrefab != null)
            {
                // Destroy old debris
                if (_largeDebris.ContainsKey(expData))
                {
                    Destroy(_largeDebris[expData]);
                }

                // Old debris is replaced, not stacked. Scale is reset to one under the new parent,
                // and rotation and position are set in world space after parenting.
                var clone = Instantiate(
                    debrisPrefab, Vector3.zero, debrisPrefab.transform.localRotation);
                clone.transform.parent = Anchor != null ? Anchor.transform : SVEntitiesManager.Instance.transform;
                clone.transform.localScale = Vector3.one;
                clone.transform.rotation = debrisPrefab.transform.rotation;
                clone.transform.position = expData.position;
                _largeDebris[expData] = clone;
            }
        }
        // Replaced as a whole, so levels are also kept for plots where placement was skipped.
        treeLevels = newTL;
    }

    //===== create each land expansion anim gameobject +++++++++++++++++++++++++
    private void UpdateAvailableExpansionParticles(int delta)
    {
        // A positive delta runs the purchase pass over tracked expansions; otherwise signs are
        // created for newly possible ones.
        if (delta > 0)
        {
            _landExpansionsToRemove.Clear();

            var dropping = new HashSet<GameObject>();
            var expIds = new List<string>(0);
            float maxSeconds = 0;
            var destroyed = false;
            // A goat budget shared by every purchased expansion in this pass. With three purchases
            // of 5 goats each, the first gets 5, the second 2 and the third none.
            int possibleGoats = 7;
            foreach (var kv in _availableExpansions)
            {
                var k = LandExpansionManager.BuildKey(kv.Key.x, kv.Key.y);
                expIds.Add(kv.Key.id);
                if (_landExpansionManager.IsPurchased(k))
                {
                    // A plain sign is destroyed, while a UI follow sign only has its particles
                    // stopped. Either way its animation is rewound and stopped.
                    if (kv.Value != null)
                    {
                        if (kv.Value.GetComponent<SVUIFollowTarget>() == null)
                        {
                            Destroy(kv.Value);
                        }
                        else
                        {
                            _particleManager.Stop(kv.Value);
                        }

                        var a = kv.Value.GetComponent<Animation>();
                        if (a != null)
                        {
                            foreach (AnimationState animState in a)
                            {
                                animState.normalizedTime = 0f;
                            }
                            a.Stop();
                        }
                    }

                    // create trail animation
                    float minSecondsBeforeCutting = 0;
                    float maxSecondsSpentCutting = 0;
                    if (!ReduceGoatsFrom.Contains(kv.Key.hero))
                    {
                        NumGoats = 5;
                    }
                    else
                    {
                        NumGoats = 2;
                    }
                    if (_largeDebris.ContainsKey(kv.Key))
                    {
                        // The first goat of each expansion is the leader. Each goat starts at a
                        // random point in a square one plot wide, centred on the expansion.
                        for (int goatCount = Mathf.Min(NumGoats, possibleGoats), goatIndex = 0;
                                goatIndex < goatCount;
                                goatIndex++)
                        {
                            var sizeOfLand = LandExpansionManager._cellsPerTile * SVObstructionManager.tileSize;
                            var x = kv.Key.position.x
                                        + Random.Range(-1 * sizeOfLand / 2f,
                                                        sizeOfLand / 2f);
                            var z = kv.Key.position.z
                                        + Random.Range(-1 * sizeOfLand / 2f,
                                                        sizeOfLand / 2f);
                            var goatPos = new Vector3(x, 0, z);

                            float timeBeforeCutting;
                            float timeSpentCutting;
                            SetupGoat(goatPos, goatIndex == 0,
                                out timeBeforeCutting, out timeSpentCutting);
                            possibleGoats--;

                            // Both values keep a running Mathf.Min over the goats, except that
                            // while a value is zero the next goat's value is taken instead.
                            // Example: before-times 3, 1, 4 give 1.
                            if (minSecondsBeforeCutting > 0f)
                            {
                                minSecondsBeforeCutting = Mathf.Min(
                                    minSecondsBeforeCutting, timeBeforeCutting);
                            }
                            else
                            {
                                minSecondsBeforeCutting = timeBeforeCutting;
                            }

                            if (maxSecondsSpentCutting > 0f)
                            {
                                maxSecondsSpentCutting = Mathf.Min(
                                    maxSecondsSpentCutting, timeSpentCutting);
                            }
                            else
                            {
                                maxSecondsSpentCutting = timeSpentCutting;
                            }
                        }

                        GameObject allDebris = _largeDebris[kv.Key];
                        // A random fraction of the cutting time sets when this debris goes. The
                        // scale uses the computed time as is, and the event and the move use it
                        // plus 0.5. Example: before 2, spent 4 and percentIn 0.25 give 3, then
                        // 3.5.
                        float percentIn = Random.Range(0f, 1f);
                        EventComponent ec = allDebris.GetComponent<EventComponent>();
                        if (ec != null)
                        {
                            FVAnimationEvent evt = FVAnimationEvent.CreateEvent(
                                "FVAnimationEvent_AnimationBegin",
                                minSecondsBeforeCutting
                                    + maxSecondsSpentCutting * percentIn
                                    + 0.5f);
                            ec.FireEvent(evt);
                        }

                        var finalPos = allDebris.transform.position;
                        finalPos.y = -3f;

                        var finalScale = allDebris.transform.localScale;
                        finalScale.y = 0.001f;

                        ZTween.Group g = ZTween.CreateGroup(true);
                        g.ScaleTo(
                            allDebris, finalScale, 0.7f,
                            ZTween.Ease.EaseInQuad,
                            minSecondsBeforeCutting
                                + maxSecondsSpentCutting * percentIn);
                        g.MoveTo(
                            allDebris, finalPos, 1.05f,
                            ZTween.Ease.EaseInQuad,
                            minSecondsBeforeCutting
                                + maxSecondsSpentCutting * percentIn
                                + 0.5f);

                        // Handed to KillDebris, which destroys the object once its local Y drops
                        // below -0.2; the expansion no longer owns large debris.
                        dropping.Add(allDebris);
                        _largeDebris.Remove(kv.Key);
                    }
                    // Overwritten for each purchased expansion, so the last one enumerated sets
                    // the delay before the uncovered notifications. The value is 0 when that
                    // expansion had no debris.
                    maxSeconds = minSecondsBeforeCutting
                                + maxSecondsSpentCutting * 0.5f;
                    destroyed = true;
                    _landExpansionsToRemove.Add(kv.Key);
                }
                // Runs for every tracked expansion, purchased or not.
                UpdateExpansionLockState(kv.Key);
            }

            if (destroyed)
            {
                // Balanced by the decrement at the end of UncoverLandExpansion; KillDebris keeps
                // its own count.
                BlockVisits++;
                rcHost.StartCoroutine(KillDebris(dropping));
                rcHost.StartCoroutine(UncoverLandExpansion(expIds, maxSeconds));
            }
            // avoid destroying a dictionary while iterating over it
            foreach (ProtoLandExpansion exp in _landExpansionsToRemove)
            {
                _availableExpansions.Remove(exp);
            }
        }
        else
        {
            List<ProtoLandExpansion> possibleExpansions = _landExpansionManager.GetPossibleExpansions();

            foreach (ProtoLandExpansion possibleExpansion in possibleExpansions)
            {
                if (!_availableExpansions.ContainsKey(possibleExpansion)
                    && (null != BuyableExpansionParticlePrefab))
                {
                    // Make the 3d particles
                    float culledX = (possibleExpansion.x + 0.5f)
                                    * LandExpansionManager._cellsPerTile
                                    * SVObstructionManager.tileSize;
                    float culledZ = (possibleExpansion.y + 0.5f)
                                    * LandExpansionManager._cellsPerTile
                                    * SVObstructionManager.tileSize;
                    var posOnMap = new Vector3(culledX, 0, culledZ);
                    GameObject availableExpansionSign;
                    availableExpansionSign = Instantiate(
                        BuyableExpansionParticlePrefab,
                        Vector3.zero,
                        Quaternion.identity) as GameObject;

                    var ft = availableExpansionSign.GetComponent<SVUIFollowTarget>();
                    if (ft == null)
                    {
                        availableExpansionSign.transform.parent = Anchor != null ? Anchor.transform : SVEntitiesManager.Instance.transform;
                        availableExpansionSign.transform.localScale = Vector3.one;
                        availableExpansionSign.transform.position = new Vector3(culledX, 0, culledZ);

                        // A matching custom location overrides the plot centre; with several
                        // matches the last one wins.
                        for (int i = 0; i < CustomSignLocations.Length; i++)
                        {
                            if (CustomSignLocations[i] != null && CustomSignLocations[i].LandExpansionId == possibleExpansion.id)
                            {
                                availableExpansionSign.transform.position = CustomSignLocations[i].transform.position;
                            }
                        }
                    }
                    else
                    {
                        // UI signs follow this object with an offset to the plot centre and are
                        // parented under the camera that renders their layer.
                        ft.Target = gameObject.transform;
                        ft.worldOffset = posOnMap - transform.position;
                        availableExpansionSign.transform.parent = NGUITools.FindCameraForLayer(
                            availableExpansionSign.layer).transform;
                    }
                    _availableExpansions[possibleExpansion] =
                        availableExpansionSign;
                }
                // Refreshed for every possible expansion, including ones already tracked.
                UpdateExpansionLockState(possibleExpansion);
            }
        }
    }

    /// <summary>
    /// Animates a tracked sign only while its expansion's level is unlocked, starting each state at
    /// a random normalized time so signs do not move in step. Otherwise it rewinds and stops the
    /// sign. Untracked expansions and null signs are ignored.
    /// </summary>
    private void UpdateExpansionLockState(ProtoLandExpansion expansion)
    {
        if (expansion == null
            || !_availableExpansions.ContainsKey(expansion)
            || _availableExpansions[expansion] == null)
        {
            return;
        }

        var anim = _availableExpansions[expansion]
            .GetComponent<Animation>();
        if (anim != null)
        {
            if (_landExpansionManager.IsLevelUnlocked(expansion))
            {
                foreach (AnimationState animState in anim)
                {
                    animState.normalizedTime = Random.Range(0f, 1f);
                }
                anim.Play();
            }
            else
            {
                foreach (AnimationState animState in anim)
                {
                    animState.normalizedTime = 0f;
                }
                anim.Stop();
            }
        }
    }

    private bool evaluateExpansionRecipe(ProtoLandExpansion expansion)
    {
        return _landExpansionManager.CanExpand(expansion);
    }
}
