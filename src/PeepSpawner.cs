/*
 * Marks one place in the scene where a peep may appear, filtered by bit masks for type, gender,
 * age, position and prop. The spawner registers with PeepManager in Awake and OnEnable.
 * Registration needs every mask to be nonzero, the player level to be high enough, and the
 * optional settings expression to allow it. It unregisters, and destroys any peep it holds, in
 * OnDisable and OnDestroy. During spawning, CanSpawnPeep builds and caches the definitions that
 * fit the masks. GetPeepDefinition and GetPeepAnimation then pick randomly from those, keeping
 * only animations whose position flags match this spot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PeepSpawner : MonoBehaviour
{
    /// <summary>
    /// Rounded to an integer Weight in Awake; for example, 2.6 becomes 3.
    /// </summary>
    public float Location_Weight;

    public GameObject Peep_Position;

    public string Available_Settings_Expression;
    public int Available_Level;

    /// <summary>
    /// Integer bit masks matched against the PeepManager flag enums; a mask of 0 blocks
    /// registration.
    /// </summary>
    public int PeepTypeValue;
    public int PeepGenderValue;
    public int PeepAgeValue;
    public int PeepPositionValue;
    public int PeepPropValue;

    GameObject _peep;

    /// <summary>
    /// Filled by FindPossiblePeepDefinitions and reused while it holds any entries.
    /// </summary>
    List<PeepDefinition> _possiblePeepDefintions;

    public int Weight
    {
        get;
        private set;
    }

    public GameObject Peep
    {
        get { return this._peep; }
        set { this._peep = value; }
    }

    public void Awake()
    {
        // Weight is set before registering so the manager's weighted pick sees the rounded value.
        this.Weight = Mathf.RoundToInt(Location_Weight);
        this.RegisterSpawnLocation();
    }

    public void OnEnable()
    {
        RegisterSpawnLocation();
    }

    public void OnDisable()
    {
        if (this._peep != null)
        {
            // RemovePeep destroys the peep only if the manager lists this spawner; the location is
            // then unregistered either way.
            PeepManager.Instance.RemovePeep(this);
        }

        PeepManager.Instance.RemoveSpawnLocation(this);
    }

    public void OnDestroy()
    {
        if (this._peep != null)
        {
            PeepManager.Instance.RemovePeep(this);
        }

        PeepManager.Instance.RemoveSpawnLocation(this);
    }

    public void DestroyPeep()
    {
        if (this._peep != null)
        {
            // The field is cleared so a second call does nothing.
            UnityEngine.Object.Destroy(this._peep);
            this._peep = null;
        }
    }

    public PeepDefinition GetPeepDefinition(PeepManager.PeepType peepType)
    {
        PeepDefinition peepDef = null;
        
        // Needs the cached list built first by CanSpawnPeep; the pick is uniform over the cached
        // definitions.
        if (_possiblePeepDefintions.Count > 0)
        {
            int location = UnityEngine.Random.Range(0, _possiblePeepDefintions.Count);
            peepDef = _possiblePeepDefintions[location];
        }

        return peepDef;
    }

    public AnimationClip GetPeepAnimation(PeepDefinition peep)
    {
        AnimationClip clip = null;
        // Only definitions in this spawner's cached list are considered; any other yields null.
        if (_possiblePeepDefintions.IndexOf(peep) > -1)
        {
            List<PeepAnimationDefinition> animations = peep.PossibleAnimations;
            List<PeepAnimationDefinition> matchingAnimations = new List<PeepAnimationDefinition>();

            // Narrow the animations to those that match the peep position value for this location
            foreach (PeepAnimationDefinition anim in animations)
            {
                // Keeps animations that share at least one position bit with this location's mask.
                if ((anim.Peep_Position & (PeepManager.PeepPosition)this.PeepPositionValue) != 0)
                {
                    matchingAnimations.Add(anim);
                }
            }

            if (matchingAnimations.Count > 0)
            {
                int location = UnityEngine.Random.Range(0, matchingAnimations.Count);
                clip = matchingAnimations[location].Peep_Animation;
            }
        }
        
        return clip;
    }

    bool ValidateInput()
    {
        // A zero mask could never match any definition in the bitwise checks.
        if (this.PeepTypeValue == 0 || this.PeepGenderValue == 0 || this.PeepAgeValue == 0 || this.PeepPositionValue == 0 || this.PeepPropValue == 0)
        {
            return false;
        }

        return true;
    }

    public bool CanSpawnPeep()
    {
        bool canSpawn = true;
        
        // Without a manager there is nothing to check against, so the result stays true.
        if (PeepManager.Instance != null)
        {
            if (!this.FindPossiblePeepDefinitions())
            {
                canSpawn = false;
            }
            else if (!this.HasPossiblePeepAnimation())
            {
                canSpawn = false;
            }
        }
        
        return canSpawn;
    }

    bool HasPossiblePeepAnimation()
    {
        bool hasPossibleAnimation = false;

        if (this._possiblePeepDefintions.Count > 0)
        {
            foreach (PeepDefinition def in _possiblePeepDefintions)
            {
                // The returned clip converts to true when it exists, so this finds a definition
                // with at least one animation whose position matches this location.
                if (def.PossibleAnimations.Count > 0 && this.GetPeepAnimation(def))
                {
                    hasPossibleAnimation = true;
                    break;
                }
            }
        }

        return hasPossibleAnimation;
    }

    bool FindPossiblePeepDefinitions()
    {
        // An existing non-empty list is reused, so a change to the manager's enabled types does
        // not affect it until the list is empty.
        bool optionsExist = (this._possiblePeepDefintions != null) && (this._possiblePeepDefintions.Count > 0);
        if (!optionsExist && PeepManager.Instance != null)
        {
            // Example: the manager allows Regular|Celebrity (3) and this spawner has 6
            // (Celebrity|Adventure), so only Celebrity (2) remains.
            int peepTypes = PeepManager.Instance.GetPeepTypesNeeded() & this.PeepTypeValue;

            this._possiblePeepDefintions = new List<PeepDefinition>();
            foreach (PeepDefinition pd in PeepManager.Instance.All_Peeps)
            {
                // A definition qualifies only if it shares a bit with each of the four masks.
                bool peepChecks =   ((int)(pd.Peep_Type & (PeepManager.PeepType)peepTypes) != 0) 
                                 && ((int)(pd.Peep_Gender & (PeepManager.PeepGender)this.PeepGenderValue) != 0)
                                 && ((int)(pd.Peep_Age & (PeepManager.PeepAge)this.PeepAgeValue) != 0)
                                 && ((int)(pd.Peep_Prop & (PeepManager.PeepProp)this.PeepPropValue) != 0);
                if (peepChecks)
                {
                    this._possiblePeepDefintions.Add(pd);
                    optionsExist = true;
                }
            }
        }

        return optionsExist;
    }

    void RegisterSpawnLocation()
    {
        if (ValidateInput())
        {
            // A level of 0 means no level gate; a negative level passes neither branch, so the
            // spawner never registers.
            if (this.Available_Level == 0 || (this.Available_Level > 0 && SVLevelManager.Instance.Level >= this.Available_Level))
            {
                ProtoExpression Expression = (ProtoExpression)PelneVexDatabase.GetSetting(Available_Settings_Expression);
                // A missing expression counts as available.
                var available = (Expression != null) ? Expression.EvaluateOrDefault(false) : true;
                if (available)
                {
                    PeepManager peepMan = PeepManager.Instance;
                    if (peepMan != null)
                    {
                        peepMan.RegisterSpawnLocation(this);
                    }
                }
            }
        }
    }
}
