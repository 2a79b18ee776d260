/// <summary>
/// Opens the assigned dialog prefab on a tap and consumes only taps.
/// </summary>
public class OpenDialogOnTap : SVTouchBehavior
{
	public SVDialog UIPrefab;

	public override bool OnTouch(SVGestureEvent gesture)
	{
		if (gesture is SVTapEvent)
		{
			SVUIManager.Instance.OpenDialog(UIPrefab);
			return true;
		}
		return false;
	}
}
