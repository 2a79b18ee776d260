/*
 * On tap, opens dialogPrefab, or queues it when isQueued is set; returns true for taps and false
 * for other gestures.
 */
using UnityEngine;

public class TapOpenDialog : SVTouchBehavior
{
    public override bool OnTouch(SVGestureEvent gesture)
    {
        if (gesture is SVTapEvent)
        {
            SVUIManager.Instance.QueueOrOpenDialog(dialogPrefab,isQueued);
            return true;
        }
        return false;
    }

    public SVDialog dialogPrefab;
    public bool isQueued;
}
