/*
 * Describes one spawnable peep: its prefab and its flag values for type, gender, age and prop. It
 * also lazily builds the list of animations from PeepManager that share at least one prop flag
 * with it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PeepDefinition
{
    public GameObject Peep_Prefab;
    public PeepManager.PeepType Peep_Type;
    public PeepManager.PeepGender Peep_Gender;
    public PeepManager.PeepAge Peep_Age;
    public PeepManager.PeepProp Peep_Prop;
    private List<PeepAnimationDefinition> _possibleAnimations = new List<PeepAnimationDefinition>();

    public List<PeepAnimationDefinition> PossibleAnimations
    {
        get
        {
            // An empty list counts as not yet built, so a definition with no matching animations
            // rescans the manager's list on every access.
            if (this._possibleAnimations.Count == 0)
            {
                this.FindPossibleAnimations();
            }
            return this._possibleAnimations;
        }
    }

    public void FindPossibleAnimations()
    {
        // Replaced with a new list, so a list returned by an earlier access is not changed;
        // without a manager the result stays empty.
        this._possibleAnimations = new List<PeepAnimationDefinition>();
        if (PeepManager.Instance != null)
        {
            foreach (PeepAnimationDefinition pad in PeepManager.Instance.All_Animations)
            {
                // Matches on any shared prop bit; since None is its own nonzero bit, a None
                // animation matches only definitions whose prop flags include None.
                if ((pad.Peep_Prop & this.Peep_Prop) != 0)
                {
                    this._possibleAnimations.Add(pad);
                }
            }
        }
    }
}
