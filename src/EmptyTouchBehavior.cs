/// <summary>
/// Returns true for tap gestures and false for every other gesture.
/// </summary>
public class EmptyTouchBehavior : SVTouchBehavior
{
    public override bool OnTouch(SVGestureEvent gesture)
    {
        return (gesture is SVTapEvent);
    }
}
