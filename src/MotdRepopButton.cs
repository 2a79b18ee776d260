/// <summary>
/// A HUD button that opens a message of the day again after its dialog was closed.
/// </summary>
public class MotdRepopButton : ViewModelBase
{
	public MotdCardType motdCardType;

	/// <summary>
	/// The message to open; the first of the card type when empty.
	/// </summary>
	public string motdId;

	public virtual void OnClick()
	{
		MotdMainDialog.OpenCustomMotd(motdCardType, false, false, false, null, string.IsNullOrEmpty(motdId) ? null : motdId);
	}
}
