/*
 * Moves the target along a path through the WaypointPathControllerTrigger on the same object, and
 * attaches props while the path runs. _isWaypointing is set on entry and cleared by the completion
 * callback, and IsPlaying reports it, so the controller advances once the path finishes. Props are
 * freed on both entry and exit.
 */
using UnityEngine;
using System.Collections.Generic;

public class FarmWaypointState : FarmState
{
    //Props
    public FarmAnimState.Prop[] _props;
    public List<FarmAnimState.FarmAnimProp> animProps = new List<FarmAnimState.FarmAnimProp>(4);
    private bool _isWaypointing = false;

    private void Awake()
    {
        foreach (var prop in _props)
        {
            // Resolves each prop's animation names once, up front, into prop.AnimNames.
            FarmAnimState.GetAnimNames(this.gameObject, prop.Anims, "Props.Anims", ref prop.AnimNames);
        }
    }

    public override bool OnEnter(FarmStateParams animParams, GameObject controller, GameObject target)
    {
        var canPlay = base.OnEnter(animParams, controller, target);
        if (canPlay == false)
        {
            return false;
        }

        var pathController = this.GetComponent<WaypointPathControllerTrigger>();
        // The callback is registered before pathing begins, so completion of this path is caught.
        pathController.Setup(target, this.OnWaypointComplete);
        _isWaypointing = true;

        pathController.BeginPathing();

        // Clears props left from an earlier entry before creating new ones.
        FreeProps();

        foreach (var prop in _props)
        {
            // Create can return null; those props are skipped.
            var farmProp = FarmAnimState.FarmAnimProp.Create(prop, target);
            if (farmProp != null)
            {
                animProps.Add(farmProp);
            }
        }

        return true;
    }

    public override void OnExit(FarmStateParams animParams, GameObject controller, GameObject target)
    {
        var pathController = this.GetComponent<WaypointPathControllerTrigger>();
        if (pathController != null)
        {
            pathController.EndPathing();
        }

        FreeProps();

        base.OnExit(animParams, controller, target);
    }

    private void FreeProps()
    {
        foreach (var pair in animProps)
        {
            pair.Destroy();
        }
        animProps.Clear();
    }

    public void OnWaypointComplete()
    {
        _isWaypointing = false;
        var pathController = this.GetComponent<WaypointPathControllerTrigger>();
        // The callback unsubscribes itself, so the next entry's Setup starts from a clean
        // subscription.
        pathController.OnPathingComplete -= OnWaypointComplete;
    }

    public override bool IsPlaying(FarmStateParams animParams, GameObject controller, GameObject target)
    {
        return _isWaypointing;
    }
}
