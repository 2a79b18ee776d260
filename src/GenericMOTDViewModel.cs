/// <summary>
/// The view model of a message of the day: its data and the sign board showing it; it sets up
/// when it starts, and its close button closes the sign board (or itself when shown alone).
/// </summary>
public class GenericMOTDViewModel : ViewModelBase, IMotdData
{
	public ProtoMotd MotdData { get; set; }

	public MotdMainDialog MotdMainDialog { get; set; }

	public virtual void Start()
	{
		Initialize(null, null);
	}

	public virtual void OnCloseClick()
	{
		if (MotdMainDialog != null)
		{
			SVUIManager.Instance.CloseDialog(MotdMainDialog.gameObject, false);
		}
		else
		{
			SVUIManager.Instance.CloseDialog(gameObject, false);
		}
	}
}
