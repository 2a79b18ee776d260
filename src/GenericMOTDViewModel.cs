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

	/// <summary>
	/// The card's limited time in seconds: its expression when it has one, else the plain number;
	/// 0 without a card.
	/// </summary>
	public long getTimeLeft
	{
		get
		{
			if (MotdData == null)
			{
				return 0;
			}
			return MotdData.limitedTimeSecondsExpression.EvaluateOrDefault((long)MotdData.limitedTimeSeconds);
		}
	}

	public virtual void OnCloseClick()
	{
		CloseMainDialog();
	}

	/// <summary>
	/// Closes the sign board showing this card, or the card itself when it is shown alone.
	/// </summary>
	public void CloseMainDialog()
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
