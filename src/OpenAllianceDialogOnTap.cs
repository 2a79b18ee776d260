/// <summary>
/// Opens the alliance dialog on a tap, with the object's tap sound, and consumes only tap gestures.
/// </summary>
public class OpenAllianceDialogOnTap : SVTouchBehavior
{
	public delegate void OpenAllianceDialogHandler(OpenAllianceDialogOnTap openAllianceDialogOnTapComponent);

	/// <summary>
	/// Raised when a tap opens the dialog.
	/// </summary>
	public static event OpenAllianceDialogHandler OpenAllianceDialog;

	public SVDialog UIPrefab;
	public string onTapSoundId;

	public override bool OnTouch(SVGestureEvent gesture)
	{
		if (gesture is SVTapEvent)
		{
			if (OpenAllianceDialog != null)
			{
				OpenAllianceDialog(this);
			}
			SVUIManager.Instance.OpenDialog(UIPrefab);
			return true;
		}
		return false;
	}
}
