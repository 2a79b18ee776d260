/*
 * Dialog showing a level and a hard-currency reward. Setup fills the title with the user name and
 * the level and reward labels. OnDialogClosing logs the reward as an economy inflow and sprays
 * currency icons from rewardIcon, using the amount stored by Setup.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class WelcomeWagonDialog : MonoBehaviour
{
	public UILabel titleLabel = null;
	public UILabel levelAmountLabel = null;
	public UILabel rewardAmountLabel = null;
	public GameObject rewardIcon = null;
	private int _rewardAmount;
	
	public void Setup(int level, int rewardAmount, string userName)
	{
		_rewardAmount = rewardAmount;
		
		titleLabel.text = ZLoc.T2("Dialogs", "WW_Title", new object[]{"username", userName});
		levelAmountLabel.text = WellezoConvert.ToStringInvariant(level);

		ItemManager itemManager = ItemManager.Instance;
        ProtoInventoryItem hardCurrencyItem = itemManager.GetItem((string)PelneVexDatabase.GetSetting("HardCostCurrency"));

		rewardAmountLabel.text = ZLoc.T2("Dialogs", "WW_KeysAmount", new object[]{"amount", WellezoConvert.ToStringInvariant(rewardAmount), "itemName", hardCurrencyItem.GetItemNameToken(rewardAmount)});
	}

	public void OnDialogClosing()
	{
		string hardCurrency = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
		StatManager.Instance.TrackEconomy(_rewardAmount, hardCurrency, "inflow", "merchant");
		// One icon is sprayed per 10 units, with a minimum of one: 25 gives 2, and 5 gives 1.
		SVUIManager.Instance.SprayUIDoobersForResource(hardCurrency, _rewardAmount, System.Math.Max(1, _rewardAmount / 10),
			rewardIcon.transform.position);
	}
}
