/*
 * Shows a bonus reward for a cross-game install, in either a donor or a recipient version. Setup
 * must run first; it fills the slot and the subtitle from the sender app. Collect then either
 * redeems a donor reward through VilleRewardManager, with wait and error panels, or adds a
 * recipient reward straight to currency and closes.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class SharedRewardIntallBonusDialog : MonoBehaviour
{
	private VilleReward _bonusReward;

	public SharedRewardSlot BonusSlot;

	public GameObject DonorGroup;

	public GameObject RecipientGroup;

	public GameObject RewardGroup;

	public GameObject WaitGroup;

	public GameObject ErrorGroup;

	public UILabel DonorSubtitle;

	public UILabel RecipientSubtitle;

	private bool _isDonor;

	public void Setup(VilleReward reward, bool isDonor)
	{
		StatManager.Instance.TrackCount("game_actions", "social_dailybonus", "BonusRewardDialog", "view_dialog", 1);
		_isDonor = isDonor;
		_bonusReward = reward;
		RewardGroup.SetActive(value: true);
		WaitGroup.SetActive(value: false);
		ErrorGroup.SetActive(value: false);
		DonorGroup.SetActive(isDonor);
		RecipientGroup.SetActive(!isDonor);
		BonusSlot.Setup(reward, reward.senderAppKey);
		if (isDonor)
		{
			DonorSubtitle.text = ZLoc.T2("Dialogs", "VilleReward_Install_Donor_SubTitle", "gameName", VilleRewardManager.GetAppName(reward.senderAppKey));
		}
		else
		{
			RecipientSubtitle.text = ZLoc.T2("Dialogs", "VilleReward_Install_Recipient_SubTitle", "gameName", VilleRewardManager.GetAppName(reward.senderAppKey));
		}
	}

	public void Collect()
	{
		if (_isDonor)
		{
			RewardGroup.SetActive(value: false);
			WaitGroup.SetActive(value: true);
			// The dialog closes only after a successful redeem. On failure it stays open on the
			// error panel.
			VilleRewardManager.Instance.RedeemInstallReward(_bonusReward, delegate(bool success)
			{
				if (success)
				{
					SVUIManager.Instance.CloseDialog(base.gameObject);
				}
				else
				{
					WaitGroup.SetActive(value: false);
					ErrorGroup.SetActive(value: true);
				}
			});
		}
		else
		{
			InventoryHelper.Currency.Add(_bonusReward.ItemId, _bonusReward.GetAmount(), "Ville_Reward_Install_Recip_Incentive");
			SVUIManager.Instance.CloseDialog(base.gameObject);
		}
		// This stat is sent right away in both branches, before the donor redeem has replied.
		StatManager.Instance.TrackCount("game_actions", "social_dailybonus", "BonusRewardDialog", "click", _bonusReward.ItemId, _bonusReward.GetAmount());
	}
}
