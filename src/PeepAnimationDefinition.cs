/*
 * Serializable pairing of one animation clip with the position and prop flags used to match it to
 * spawners and peep definitions.
 */
using System;
using UnityEngine;

[Serializable]
public class PeepAnimationDefinition
{
    public AnimationClip Peep_Animation;
    public PeepManager.PeepPosition Peep_Position;
    public PeepManager.PeepProp Peep_Prop;
}
