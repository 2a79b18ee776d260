/*
 * Promotes installing another game. On start it records a view and, for Facebook-authenticated
 * players, shows the donor install bonus. GoInstall closes the dialog and hands off to
 * SendToHarvestSwap, and destroying the dialog records a close.
 */
using UnityEngine;

public class SharedRewardXPromoDialog : MonoBehaviour
{
	public GameObject FBConnectedGroup;

	public SharedRewardSlot InstallBonusSlot;

	private string xpromoAppKey = "FVHS";

	public void Start()
	{
		StatManager.Instance.TrackCount("game_actions", "social_dailybonus", "XpromoDialog", "view_dialog", 1);
		if (SocialManager.IsFacebookAuthenticated)
		{
			FBConnectedGroup.SetActive(value: true);
			VilleReward installReward = null;
			installReward = VilleRewardManager.Instance.DonorInstallReward;
			// The bonus slot is hidden when there is no donor reward or its amount is zero or
			// less.
			if (installReward != null && installReward.GetAmount() > 0)
			{
				InstallBonusSlot.Setup(installReward, installReward.appKey);
			}
			else
			{
				InstallBonusSlot.gameObject.SetActive(value: false);
			}
		}
		else
		{
			FBConnectedGroup.SetActive(value: false);
		}
	}

	public void GoInstall()
	{
		StatManager.Instance.TrackCount("game_actions", "social_dailybonus", "XpromoDialog", "click", 1);
		StatManager.Instance.TrackCount("game_actions", "xpromo", "view", "click", 1);
		SVUIManager.Instance.CloseDialog(base.gameObject);
		if (SocialManager.IsFacebookAuthenticated)
		{
			// The install is registered only for a Facebook-authenticated player, but the hand-off
			// happens either way.
			VilleRewardManager.Instance.RegisterInstall(xpromoAppKey);
		}
		VilleRewardManager.Instance.SendToHarvestSwap(true);
	}

	private void OnDestroy()
	{
		StatManager.Instance.TrackCount("game_actions", "social_dailybonus", "XpromoDialog", "close_dialog", 1);
	}
}
