using UnityEngine;

/// <summary>
/// A button that spends premium currency: the first tap only arms it (the confirm look shows),
/// the second tap performs the action. Reset disarms it.
/// </summary>
public class GemSpendButtonConfirmDelegate : SVButtonCallDelegate
{
	/// <summary>
	/// Shown while the button waits for the confirming tap.
	/// </summary>
	public GameObject ConfirmGroup;

	/// <summary>
	/// Shown while the button is not armed.
	/// </summary>
	public GameObject NormalGroup;

	private bool _armed;

	/// <summary>
	/// True after the first tap, until the second tap or Reset.
	/// </summary>
	public bool IsArmed
	{
		get { return _armed; }
	}

	/// <summary>
	/// Back to the unarmed look: the next tap arms again.
	/// </summary>
	public void Reset()
	{
		SetArmed(false);
	}

	protected override void PerformAction()
	{
		if (!_armed)
		{
			SetArmed(true);
			return;
		}
		SetArmed(false);
		base.PerformAction();
	}

	private void SetArmed(bool armed)
	{
		_armed = armed;
		if (ConfirmGroup != null)
		{
			ConfirmGroup.SetActive(armed);
		}
		if (NormalGroup != null)
		{
			NormalGroup.SetActive(!armed);
		}
	}
}
