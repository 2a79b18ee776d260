/*
 * Replaces a WaypointPathController's moving, stopping and idle clips, and optionally sets its
 * speed or stop time, based on the names of its current clips. Awake builds a name-keyed lookup
 * from the inspector array. ApplyOverride checks each of the three clips, gathers matches into a
 * WaypointPathConfig, and applies it only when something matched. WaypointPathConfig writes only
 * its set values onto the controller, passes the animation names, and has the controller recompute
 * derived values.
 */
using System;
using UnityEngine;

public class WaypointOverrideController : MonoBehaviour 
{
    /// <summary>
    /// UnitsPerSecond counts only when AnimClip is the moving clip, and PathStopSeconds only when
    /// it is the stopping clip; OverrideClip replaces it in any role.
    /// </summary>
    [Serializable]
    public struct AnimationMappedOverride {
        public AnimationClip AnimClip;
        public float UnitsPerSecond;
        public float PathStopSeconds;
        public AnimationClip OverrideClip;
    }
    public AnimationMappedOverride[] Overrides;

    SODictionary<AnimationMappedOverride> _overrideDictionary;

    void Awake()
    {
        _overrideDictionary = new SODictionary<AnimationMappedOverride>();
        Initialize();
    }

	void Initialize() 
    {
        // Entries without a source clip are skipped; a later entry with the same clip name
        // overwrites an earlier one.
        for (int i = 0; i < Overrides.Length; i++) {
            var entry = Overrides[i];
            if (entry.AnimClip != null) {
                _overrideDictionary[entry.AnimClip.name] = entry;
            }
        }
	}

    public void ApplyOverride(WaypointPathController controller) {

        bool anythingDone = false;
        WaypointPathConfig config;
        // Every optional setting and name starts null, meaning the controller keeps it unless a
        // match fills it.
        config = new WaypointPathConfig();

        // if moving and there is a config
        if (controller.MovingAnimation != null) {

            var animName = controller.MovingAnimation.name;

            AnimationMappedOverride aOverride;
            if (_overrideDictionary.TryGetValue(animName, out aOverride)) {

                // Zero or a negative value means no speed override.
                if (aOverride.UnitsPerSecond > 0f) {
                    config.WorldUnitsPerSecond = aOverride.UnitsPerSecond;
                    config.SetSpeedFromDistance = false; // make sure unit per second is used
                    anythingDone = true;
                } 

                var overrideAnimName = aOverride.OverrideClip;
                if (overrideAnimName != null) {
                    config.GoAnimation = overrideAnimName.name;
                    anythingDone = true;
                }
            }
        }

        if (controller.StoppingAnimation != null) {
            string animName = controller.StoppingAnimation.name;

            AnimationMappedOverride aOverride;
            if (_overrideDictionary.TryGetValue(animName, out aOverride)) {

                // Zero or a negative value leaves the stop time unchanged.
                if (aOverride.PathStopSeconds > 0) {
                    config.SecondsToPlayStopping = aOverride.PathStopSeconds;
                    anythingDone = true;
                }

                var overrideAnimName = aOverride.OverrideClip;

                if (overrideAnimName != null) {
                    config.StopAnimation = overrideAnimName.name;
                    anythingDone = true;
                }
            }
        }

        // do something about the idle animation
        if (controller.DoneAnimation != null) {
            string animName = controller.DoneAnimation.name;

            AnimationMappedOverride aOverride;
            if (_overrideDictionary.TryGetValue(animName, out aOverride)) {
                // For the idle clip only the replacement is used; speed and stop seconds are
                // ignored.
                var overrideAnim = aOverride.OverrideClip;
                if (overrideAnim != null) {
                    config.IdleAnimation = overrideAnim.name;
                    anythingDone = true;
                }
            }
        }

        // With no match the controller is left untouched; otherwise roles without a replacement
        // pass null names.
        if (anythingDone) {
            config.Apply(controller);
        }
    }

}

[Serializable] // just to show up on the inspector
public struct WaypointPathConfig
{
    public float? AccelerationTime;
    public float? DecelerationTime;
    public float? SecondsToPlayStopping;
    public bool? SetSpeedFromDistance;
    public float? SecondsToCompletePath;
    public float? WorldUnitsPerSecond;

    public string GoAnimation;
    public string StopAnimation;
    public string IdleAnimation;

    /// <summary>
    /// A null controller is ignored.
    /// </summary>
    public void Apply(WaypointPathController controller) {
        if (controller == null) {
            return;
        }
        if (AccelerationTime.HasValue) {
            controller._accelerationTime = AccelerationTime.Value;
        }
        if (DecelerationTime.HasValue) {
            controller._decelerationTime = DecelerationTime.Value;
        }
        if (SetSpeedFromDistance.HasValue) {
            controller._setSpeedFromDistance = SetSpeedFromDistance.Value;
        }
        if (SecondsToCompletePath.HasValue) {
            controller._secondsToCompletePath = SecondsToCompletePath.Value;
        }
        if (WorldUnitsPerSecond.HasValue) {
            controller._worldUnitsPerSecond = WorldUnitsPerSecond.Value;
        }
        // Setting a stop time also clears _matchDecelForStopping.
        if (SecondsToPlayStopping.HasValue) {
            controller._matchDecelForStopping = false;
            controller._secondsToPlayStopping = SecondsToPlayStopping.Value;
        }
        // Runs after all fields are written, passing the names even when null.
        controller.SetAnimationNames(GoAnimation, StopAnimation, IdleAnimation);
        controller.ResetDerivedVariables();
    }
}
