/*
 * Spawns and clears animated peeps at spawn locations that PeepSpawner objects register with this
 * manager. Spawning starts when entity loading completes, when the app resumes from pause, or when
 * visit mode switches back. Each time, the peep count comes from database settings, capped by
 * device capability. A coroutine then places one peep per frame at weighted-random locations. A
 * three-value state keeps a spawn in progress from being cleared or restarted. Peeps are cleared
 * on pause and when visit mode starts changing. Each peep's type follows the guaranteed adventure
 * count, then the celebrity count, then a random choice among the enabled types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class PeepManager : MonoBehaviour 
{
    /// <summary>
    /// Caps on the peep count, chosen in GetPeepCount from device capability flags.
    /// </summary>
    private const int MaxPeepsToRenderAtMax = 50;
    private const int MaxPeepsToRenderAtMid = 30;
    private const int MaxPeepsToRenderAtLow = 15;

    private const string PeepsAvailableSettingsId = "PeepsAvailable";
    private const string CelebritiesAvailableSettingsId = "CelebrityPeepsAvailable";
    private const string AdventuresAvailableSettingsId = "AdventurePeepsAvailable";
    private const string TotalPeepsSettingsId = "TotalPeepCount";
    private const string GuaranteedCelebritiesSettingsId = "GuaranteedCelebrityPeeps";
    private const string GuaranteedAdventuresSettingsId = "GuaranteedAdventurePeeps"; 

    public static PeepManager Instance;
    [Flags]
    public enum PeepGender
    {  
        /// <summary>
        /// The flag values are bit masks; a spawner's integer mask matches a definition when the
        /// two share any bit, so a gender value of 3 accepts both.
        /// </summary>
        Male = 0x01 << 1,
        Female = 0x01 << 0,
    }
    [Flags]
    public enum PeepAge
    {
        Adult = 0x01 << 0,
        Child = 0x01 << 1,
    }
    [Flags]
    public enum PeepType
    {
        Regular = 0x01 << 0,
        Celebrity = 0x01 << 1,
        Adventure = 0x01 << 2,
    }
    [Flags]
    public enum PeepPosition
    {
        Standing         = 0x01 << 0,
        SittingUpright   = 0x01 << 1,
        SittingRecline   = 0x01 << 2,
        SittingWater     = 0x01 << 3,
        LayingProne      = 0x01 << 4,
        LayingWater      = 0x01 << 5,
    }
    [Flags]
    public enum PeepProp
    {
        /// <summary>
        /// None is a real bit rather than zero, so it can take part in the bitwise matching.
        /// </summary>
        None = 0x01 << 0,
        Binoculars = 0x01 << 1,
        BinocularsSurfboard = 0x01 << 2,
        Book = 0x01 << 3,
        Drink = 0x01 << 4,
        DrinkInnertube = 0x01 << 5,
        DrinkSurfboard = 0x01 << 6,
        Innertube = 0x01 << 7,
        Spyglass = 0x01 << 8,
        Towel = 0x01 << 9,

        Sandpile = 0x01 << 10,
        Dance = 0x01 << 11,
        Camera = 0x01 << 12,
        Themed = 0x01 << 13,
        Smitten = 0x01 << 14,
        Picnic = 0x01 << 15,
        Windsurf = 0x01 << 16

    }
    public List<PeepDefinition> All_Peeps;
    public List<PeepAnimationDefinition> All_Animations;

    [HideInInspector]
    public long PeepLoadStartTimeMS;
    [HideInInspector]
    public long PeepLoadEndTimeMS;

    private List<PeepSpawner> _allSpawnLocations = new List<PeepSpawner>();
    
    private List<PeepSpawner> _peepLocations = new List<PeepSpawner>();
    /// <summary>
    /// Clear means no spawn is running or finished; Adding means the spawn coroutine is running;
    /// Added means spawning has finished.
    /// </summary>
    private PeepState _state;
    
    /// <summary>
    /// Bit mask of the peep types allowed to spawn; PeepTypesSetup only ORs bits into it.
    /// </summary>
    private int _peepTypesNeeded = (int)PeepType.Regular;
    /// <summary>
    /// −1 means the type was never enabled; a positive value is the number of that type still to be
    /// forced before random choice applies.
    /// </summary>
    private int _celebrityGuaranteedCount = -1;
    private int _adventureGuaranteedCount = -1;

    private enum PeepState
    {
        Clear,
        Adding,
        Added,
    }

    public bool arePeepsAvailable
    {
        get
        {
            bool peepsAvailable = true;
            // Peeps are available only when the setting's expression evaluates to true, with false
            // passed as the default.
            var peepsAvailableExp = (ProtoExpression)PelneVexDatabase.GetSetting(PeepManager.PeepsAvailableSettingsId);

            return peepsAvailableExp.EvaluateOrDefault(false) == peepsAvailable;
        }
    }
    public PeepManager() 
    {
        // if this object is derived from PeepManager, do not register instance here (local manager registers properly).
        if (this.GetType() == typeof(PeepManager))
        {
            // Registered in the constructor, so the instance exists before Awake runs on any
            // object.
            PeepManager.Instance = this;
        }
    }

    public void Awake() 
    {
        // Every spawn path beyond this one checks for the Clear state first, so a spawn already
        // running or finished is not started again.
        SVEntityChunkManager.LoadAddedEntitiesComplete += OnEntitiesLoaded;

        // Clear the peeps when changing in and out visit mode
        SVGameManager.VisitModeChanging += OnVisitModeChanging;
        SVGameManager.VisitModeChanged += OnVisitModeChanged;
    }

    public void OnApplicationPause(bool paused) 
    {
        if (paused)
        {
            // ClearPeeps refuses while spawning is in progress, so a pause during the coroutine
            // leaves the peeps in place.
            ClearPeeps();
        }
        else
        {
            // Respawn peeps if application is resumed
            if (_state == PeepState.Clear)
            {
                // Reading the settings again here picks up any change to which peep types are
                // enabled.
                PeepTypesSetup();
                int peepCount = GetPeepCount();
                if (peepCount > 0)
                {
                    PeepLoadStartTimeMS = SVTime.CurrentUnixMS();
                    CheckAndSpawnPeepsAtLocations(peepCount);
                }
            }
        }
    }

    public void OnDestroy() 
    {
        SVEntityChunkManager.LoadAddedEntitiesComplete -= OnEntitiesLoaded;
        SVGameManager.VisitModeChanging -= OnVisitModeChanging;
        SVGameManager.VisitModeChanged -= OnVisitModeChanged;
    }

    public void RegisterSpawnLocation(PeepSpawner spawner) 
    {
        // Duplicate registrations are ignored, because the spawner registers from both Awake and
        // OnEnable.
        if (spawner != null && _allSpawnLocations.IndexOf(spawner) < 0)
        {
            _allSpawnLocations.Add(spawner);
        }
    }

    public void RemoveSpawnLocation(PeepSpawner spawner) 
    {
        if (spawner != null)
        {
            _allSpawnLocations.Remove(spawner);
            // This only forgets the location; the peep object itself is destroyed by RemovePeep,
            // which PeepSpawner calls before this.
            if (_peepLocations.IndexOf(spawner) >= 0)
            {
                _peepLocations.Remove(spawner);
            }
        }
    }

    public int GetPeepTypesNeeded()
    {
        // Re-reads the availability settings on each call, which also resets the guaranteed counts
        // of enabled types.
        PeepTypesSetup();

        return this._peepTypesNeeded;
    }

    void OnEntitiesLoaded()
    {
        // This event will only fire once, so no need to keep the listener
        SVEntityChunkManager.LoadAddedEntitiesComplete -= OnEntitiesLoaded;

        // Now spawn peeps
        if (_state == PeepState.Clear)
        {
            PeepTypesSetup();
            int peepCount = GetPeepCount();
            if (peepCount > 0)
            {
                PeepLoadStartTimeMS = SVTime.CurrentUnixMS();
                SVTimers.SetMilestone("Peep Loading Started");

                CheckAndSpawnPeepsAtLocations(peepCount);
            }
        }
    }

    void OnVisitModeChanging(bool visitMode)
    {
        ClearPeeps();
    }

    void OnVisitModeChanged(bool visitMode)
    {
        // Spawn peeps after changing from visit mode back to owner mode
        if (_state == PeepState.Clear)
        {
            PeepTypesSetup();
            int peepCount = GetPeepCount();
            if (peepCount > 0)
            {
                PeepLoadStartTimeMS = SVTime.CurrentUnixMS();
                CheckAndSpawnPeepsAtLocations(peepCount);
            }
        }
    }

    bool ClearPeeps()
    {
        // Returns without changing anything while the spawn coroutine runs, so a spawn in progress
        // is never torn down halfway.
        if(_state == PeepState.Adding) { return false; }
		
        // State goes back to Clear even when no peeps existed, so the spawn paths can run
        // afterwards.
        _state = PeepState.Clear;
        bool clearedPeeps = false;
        try
        {
            int i;
            int peepCount = this._peepLocations.Count;
            if (peepCount > 0)
            {
                for (i = 0; i < peepCount; i++)
                {
                    PeepSpawner location = this._peepLocations[i];
                    location.DestroyPeep();
                }
                this._peepLocations.Clear();
                clearedPeeps = true;
            }
        }
        catch (Exception e)
        {
            // An exception is logged and false is returned; the location list is then left as it
            // was at the point of failure.
            SVDebugLog.SplunkLogSampled("PeepManager: ClearPeeps exception: " + e.Message);
        }
        return clearedPeeps;
    }

    int GetPeepCount()
    {
        int count = 0;
        if(arePeepsAvailable)
        {
			ProtoExpression totalPeepsExp = (ProtoExpression)PelneVexDatabase.GetSetting(PeepManager.TotalPeepsSettingsId);
			// Example: 40 total on a device with low-quality shaders gives min(40, 15) = 15; with
			// only lower FPS, 30; with neither, 40.
			int totalPeeps = totalPeepsExp.EvaluateOrDefault(0);

			int maxPeeps = MaxPeepsToRenderAtMax;
			// Low-quality shaders is checked first, so it wins when both capabilities are enabled.
			if (DeviceRatingController.IsDefconEnabled(DeviceCapability.LOW_QUALITY_SHADERS))
			{
				maxPeeps = MaxPeepsToRenderAtLow;
			}
			else if (DeviceRatingController.IsDefconEnabled(DeviceCapability.LOWER_FPS))
			{
				maxPeeps = MaxPeepsToRenderAtMid;
			}
            count = Mathf.Min(totalPeeps, maxPeeps);
        }
        return count;
    }

    void PeepTypesSetup()
    {
        ProtoExpression celebAvailExp = (ProtoExpression)PelneVexDatabase.GetSetting(PeepManager.CelebritiesAvailableSettingsId);
        if (celebAvailExp.EvaluateOrDefault(false))
        {
            this._peepTypesNeeded |= (int)PeepType.Celebrity;

            celebAvailExp = (ProtoExpression)PelneVexDatabase.GetSetting(PeepManager.GuaranteedCelebritiesSettingsId);
            // The guaranteed count is overwritten on each call, so each new spawn pass restarts
            // the guarantee.
            this._celebrityGuaranteedCount = celebAvailExp.EvaluateOrDefault(0);
        }

        ProtoExpression adventureAvailExp = (ProtoExpression)PelneVexDatabase.GetSetting(PeepManager.AdventuresAvailableSettingsId);
        if (adventureAvailExp.EvaluateOrDefault(false))
        {
            this._peepTypesNeeded |= (int)PeepType.Adventure;

            adventureAvailExp = (ProtoExpression)PelneVexDatabase.GetSetting(PeepManager.GuaranteedAdventuresSettingsId);
            this._adventureGuaranteedCount = adventureAvailExp.EvaluateOrDefault(0);
        }
    }

    void CheckAndSpawnPeepsAtLocations(int peepCount)
    {
        // Clear peeps if any still exist
        if (ClearPeeps())
        {
            SVDebugLog.SplunkLogSampled("PeepManager: Clearing peeps before spawning!");
        }

        this._state = PeepState.Adding;
        StartCoroutine(SpawnPeepsAtLocations(peepCount));
    }

    IEnumerator SpawnPeepsAtLocations(int peepCount)
    {
        // Create a list of all spawn locations for us to remove/add from
        List<PeepSpawner> spawnLocations = new List<PeepSpawner>(_allSpawnLocations);

        int spawnLocationCount = spawnLocations.Count;
        if (spawnLocationCount > 0)
        {
            // Determine the max weight of all possible spawn locations
            float weightTotal = 0;
            // NOTE: This is optimal for 'small' lists of locations, otherwise we could use an iterator
            for (int i = 0; i < spawnLocationCount; ++i)
            {
                // CanSpawnPeep also builds the spawner's cached definition list, which
                // GetPeepDefinition needs later; only usable locations add weight.
                if (_allSpawnLocations[i].CanSpawnPeep())
                {
                    weightTotal += _allSpawnLocations[i].Weight;
                }
                else
                {
                    // Remove spawn location 
                    spawnLocations.Remove(_allSpawnLocations[i]);
                }
            }

            // Update spawn location count since we removed any that couldn't be used
            spawnLocationCount = spawnLocations.Count;

            // Make sure peepCount doesn't exceed total peep locations
            // Note that if resources are low the actual number created may be less than peepCount
            if (spawnLocationCount < peepCount)
            {
                // At most one peep per usable location, since each chosen location is removed from
                // the list.
                peepCount = spawnLocationCount;
            }

            // Loop for the max number of peeps that we want to spawn
            for (int i = 0; i < peepCount; ++i)
            {
                float currentTotal = 0;
                // Cumulative-weight pick: for weights 2, 5 and 3 the total is 10, and a draw of
                // 6.1 passes 2 and then reaches 7 at the second location.
                float randomValue = UnityEngine.Random.Range(0, weightTotal);

                spawnLocationCount = spawnLocations.Count;

                for (int j = 0; j < spawnLocationCount; ++j)
                {
                    // Cache the weight of the location we find
                    PeepSpawner foundLocation = spawnLocations[j];
                    currentTotal += (float)foundLocation.Weight;

                    // Check to see if this location needs a peep spawned based on the weight we find
                    if ((currentTotal >= randomValue)
                        && SpawnPeep(foundLocation))
                    {
                        // Use up the weight since we use the current location first
                        weightTotal -= (float)foundLocation.Weight;

                        // Need to handle best results in case we can't create requested amount of peeps
                        // Therefore always add peep to spawn in a location and when completed clean up 
                        // any location that do not have any peeps
                        spawnLocations.RemoveAt(j);

                        // Need to exit for loop since we added a peep.
                        break;
                    }
                }
                // Spreads spawning over frames, one peep attempt per frame.
                yield return null;
            }

            // The state becomes Added only when there are spawn locations. With none, it goes
            // back to Clear.
            this.PeepLoadEndTimeMS = SVTime.CurrentUnixMS();
            SVTimers.SetMilestone("Peep Loading Ended");

            this._state = PeepState.Added;
        }
        else
        {
            this._state = PeepState.Clear;
        }
    }

    PeepType DeterminePeepTypeToSpawn()
    {
        PeepType peepType = PeepType.Regular;
        // Guaranteed adventure peeps come first, then guaranteed celebrities; only when both
        // counts are zero or −1 is the type random.
        if (this._adventureGuaranteedCount > 0)
        {
            peepType = PeepType.Adventure;
        }
        else if (this._celebrityGuaranteedCount > 0)
        {
            peepType = PeepType.Celebrity;
        }
        else
        {
            // One slot for Regular plus one per enabled type; with both enabled the range is 0 to
            // 2, giving Regular, Celebrity or Adventure with equal odds.
            int randomMaxValue = 1;
            if (_adventureGuaranteedCount != -1)
            {
                ++randomMaxValue;
            }
            if (_celebrityGuaranteedCount != -1)
            {
                ++randomMaxValue;
            }
            // If only adventure is enabled, the range is 0 to 1, so a result of 1 picks
            // Adventure.
            switch (UnityEngine.Random.Range(0, randomMaxValue))
            {
                case 0:
                    peepType = PeepType.Regular;
                    break;
                case 1:
                    // Slot 1 is Celebrity whenever celebrities are enabled, and falls to Adventure
                    // only when they are not.
                    peepType = (_celebrityGuaranteedCount != -1) ? PeepType.Celebrity : PeepType.Adventure;
                    break;
                case 2:
                    peepType = PeepType.Adventure;
                    break;
            }
        }

        return peepType;
    }

    bool SpawnPeep(PeepSpawner spawner)
    {
        if (spawner != null)
        {
            PeepType peepType = this.DeterminePeepTypeToSpawn();
            PeepDefinition pd = spawner.GetPeepDefinition(peepType);
            if (pd != null)
            {
                AnimationClip ac = spawner.GetPeepAnimation(pd);
                if (ac != null)
                {
                    CreatePeep(spawner, pd, ac);
                    // Only a successful spawn uses up a guarantee, and only while the count is
                    // still positive.
                    if (peepType == PeepType.Adventure && this._adventureGuaranteedCount > 0)
                    {
                        --this._adventureGuaranteedCount;
                    }
                    else if (peepType == PeepType.Celebrity && this._celebrityGuaranteedCount > 0)
                    {
                        --this._celebrityGuaranteedCount;
                    }
                    return true;
                }
            }
        }

        return false;
    }

    void CreatePeep(PeepSpawner spawner, PeepDefinition peepDef, AnimationClip peepAnim)
    {
        // Created at the origin and then parented, with a zeroed local position and rotation, so
        // the peep sits exactly on the spawner's anchor.
        GameObject go = SVEntitiesManager.CreateEntity(peepDef.Peep_Prefab, new Vector3(), 1f);
        go.transform.parent = spawner.Peep_Position.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;

        AnimationPlayer ap = go.GetComponent<AnimationPlayer>();
        // The chosen clip is played by name through the peep's AnimationPlayer.
        ap.Play(peepAnim.name);

        // Recording the spawner lets ClearPeeps and RemovePeep destroy this peep later.
        spawner.Peep = go;
        this._peepLocations.Add(spawner);
    }

    public void RemovePeep(PeepSpawner spawner)
    {
        // Only a spawner listed as holding a peep has its peep destroyed here.
        if (_peepLocations.Count > 0 && _peepLocations.IndexOf(spawner) > -1)
        {
            _peepLocations.Remove(spawner);
            spawner.DestroyPeep();
        }
    }
}
