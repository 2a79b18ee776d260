/*
 * A countdown dialog with a premium skip button. Each frame it reprices the skip from the time
 * left and updates the timer and button texts, and it closes itself once the end time passes.
 * Paying, after confirmation, removes the currency, closes the dialog and runs the skip action
 * passed to Setup.
 */
using UnityEngine;

public class LargeFastFinishDialog : MonoBehaviour 
{
	public UILabel timerLabel;
	public UILabel fastFinishButtonLabel;
	public SVButtonCallDelegate fastFinishButton;
	
	/// <summary>
	/// Used as the price only until the first Update recomputes it from the time left.
	/// </summary>
	private int buyThroughCost = 99;
	
	private long _endTime;
	private long _duration;
	private System.Action _skipAction;
	
	public void Setup(long endTime, long duration, System.Action skipAction)
	{
		_endTime = endTime;
		_duration = duration;
		_skipAction = skipAction;
	}
	
	private void Awake()
	{
		// The handler is added here and removed in OnDestroy, so it is registered once for the
		// dialog's lifetime.
		fastFinishButton.OnActivateMethod +=OnSkipButtonClicked;
	}
	
	private void OnDestroy()
	{
		fastFinishButton.OnActivateMethod -= OnSkipButtonClicked;
	}
	
	private void Update()
	{
		// Before Setup, _endTime is 0, so the first Update closes the dialog; Setup must run
		// before that frame.
		if (SVTime.CurrentUnix() < _endTime)
		{
			buyThroughCost = SVFastFinish.GetFastFinishCost((int)SVTime.SecondsUntil(_endTime));
            timerLabel.text = SVTime.SecondsAsFormattedString((int)SVTime.SecondsUntil(_endTime), 2, "dhms%");
			fastFinishButtonLabel.text = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2("Dialogs", "PikesBarge_HurryBack", new object[]{"amount", buyThroughCost});
		}
		else
		{
			GetComponent<SVDialog>().CloseDialog(false, false);
		}
	}
	
	private void OnSkipButtonClicked(SVButtonCallDelegate sender)
	{
		SVPlayer player = SVPlayer.Instance;
		SVInventory inventory = player != null ? player.GetInventory("currency") : null;
		string costCurrency = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
		// The skip is charged at the price shown by the last Update.
		if (inventory.GetCount(costCurrency) >= buyThroughCost)
		{
			InventoryHelper.ConfirmCurrencyDeduction(costCurrency, buyThroughCost, inventory, "PikesBargeSkipWait", delegate
			{
				// The currency is removed only in the confirmation callback. The skip action runs
				// after the dialog is closed.
				inventory.Remove(costCurrency, buyThroughCost, "PikesBargeSkipWait");
				SVUIManager.Instance.CloseDialog(gameObject);
				if (_skipAction != null)
				{
					_skipAction();
				}
			});
		}
		else
		{
			TormeVexNotifications.RaiseNeedMorePremiumCurrency("pike", string.Empty, buyThroughCost);
		}
	}
}
