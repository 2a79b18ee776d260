/*
 * Turns a tap on a mill stage into entering mill-recipe drag mode, ignoring other gestures and
 * taps made while visiting.
 */
using UnityEngine;

public class MillStageTouchController : SVTouchBehavior
{
    private MillStage _millStage;

    public void Awake()
    {
        _millStage = this.GetComponent<MillStage>();
    }

    /// <remarks>
    /// MillSTagetouchController only cares about tap events.
    /// </remarks>
    public override bool OnTouch(SVGestureEvent gesture)
    {
        if (gesture == null) 
        {
            return false;
        }

        // Returns true only when the tap was consumed, which requires the stage to allow
        // interaction; other cases let the gesture pass on.
        if (gesture is SVTapEvent && !SVGameManager.VisitMode)
        {
            if (_millStage.Interact)
            {
                MillRecipeDragController.Instance.EnterInteractionMode(this.gameObject, _millStage.ProtoData);
                return true;
            }
        }

        return false;
    }
}
