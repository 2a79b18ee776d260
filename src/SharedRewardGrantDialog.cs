/*
 * Shows the result of granting a cross-game reward. Setup stores the reward and a close callback.
 * Start then waits on FetchInstallData and shows one of three panels: the install panel if the
 * partner app is known and not installed, the shared reward panel otherwise, or the error panel if
 * the fetch fails. Only the "FVHS" app key gets the two-button layout with a send action. The
 * button handlers record stats, register the install in the install flow and close dialogs, and
 * OnDialogClosing runs the stored callback.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class SharedRewardGrantDialog : MonoBehaviour
{
	public UILabel Title;

	public UILabel SubTitle;

	public GameObject WaitGroup;

	public GameObject InstallRewardGroup;

	public SharedRewardSlot SharedReward1;

	public SharedRewardSlot SharedReward2;

	public SharedRewardSlot SharedReward3;

	public GameObject InstallOneButtonGroup;

	public GameObject InstallTwoButtonGroup;

	public UILabel InstallButtonTwoLabel;

	public GameObject SharedRewardGroup;

	public SharedRewardSlot SharedReward4;

	public GameObject RewardOneButtonGroup;

	public GameObject RewardTwoButtonGroup;

	public UILabel RewardButtonTwoLabel;

	public GameObject ErrorGroup;

	private VilleReward _reward;

	private bool _isInstallFlow;

	private bool _canRedirect;

	private Action _callback;

	private void Start()
	{
		StatManager.Instance.TrackCount("game_actions", "social_dailybonus", "XgameWinDialog", "view_dialog", 1);
		SharedRewardGroup.SetActive(value: false);
		InstallRewardGroup.SetActive(value: false);
		ErrorGroup.SetActive(value: false);
		WaitGroup.SetActive(value: true);
		// If Setup has not run before Start, the dialog stays on the wait panel, because no fetch
		// is started.
		if (_reward == null)
		{
			return;
		}
		VilleRewardManager.Instance.FetchInstallData(delegate(bool success)
		{
			WaitGroup.SetActive(value: false);
			if (success)
			{
				Title.text = ZLoc.T2("Dialogs", "VilleRewards_RewardGranted_Title", "gameName", VilleRewardManager.GetAppName(_reward.appKey));
				SubTitle.text = ZLoc.T2("Dialogs", "VilleRewards_RewardGranted_NotInstalled_SubTitle_" + _reward.appKey);
				Dictionary<string, bool> installStatusForApp = VilleRewardManager.Instance.InstallStatusForApp;
				// When the status map is null, the titles are set but every panel stays hidden.
				if (installStatusForApp != null)
				{
					if ("FVHS" == _reward.appKey)
					{
						_canRedirect = true;
					}
					// An app key that is missing from the map, or mapped to true, goes to the
					// shared reward panel.
					if (installStatusForApp.ContainsKey(_reward.appKey) && !installStatusForApp[_reward.appKey])
					{
						InstallRewardGroup.SetActive(value: true);
						_isInstallFlow = true;
						SharedReward1.Setup(_reward, _reward.appKey);
						bool showAmount = true;
						VilleReward donorInstallReward = VilleRewardManager.Instance.DonorInstallReward;
						// A donor reward with a positive amount fills the second slot. Otherwise
						// both paired slots are hidden and slot 3 shows the reward alone.
						if (donorInstallReward != null && donorInstallReward.GetAmount() > 0)
						{
							SharedReward2.Setup(donorInstallReward, donorInstallReward.appKey, showAmount);
						}
						else
						{
							SharedReward1.gameObject.SetActive(value: false);
							SharedReward2.gameObject.SetActive(value: false);
							SharedReward3.gameObject.SetActive(value: true);
							SharedReward3.Setup(_reward, _reward.appKey);
						}
						InstallTwoButtonGroup.SetActive(value: false);
						InstallOneButtonGroup.SetActive(value: false);
						if (_canRedirect)
						{
							InstallTwoButtonGroup.SetActive(value: true);
							// The second button's text depends on whether CanSendToHS returns
							// true.
							InstallButtonTwoLabel.text = GetSendButtonText();
						}
						else
						{
							InstallOneButtonGroup.SetActive(value: true);
						}
					}
					else
					{
						SharedRewardGroup.SetActive(value: true);
						_isInstallFlow = false;
						SharedReward4.Setup(_reward, _reward.appKey);
						RewardTwoButtonGroup.SetActive(value: false);
						RewardOneButtonGroup.SetActive(value: false);
						if (_canRedirect)
						{
							RewardTwoButtonGroup.SetActive(value: true);
							RewardButtonTwoLabel.text = GetSendButtonText();
						}
						else
						{
							RewardOneButtonGroup.SetActive(value: true);
						}
					}
				}
			}
			else
			{
				Title.text = ZLoc.T("Dialogs", "VilleRewards_RewardGranted_Error_Title");
				if (ErrorGroup != null)
				{
					ErrorGroup.SetActive(value: true);
				}
			}
		});
	}

	private string GetSendButtonText()
	{
		if (VilleRewardManager.Instance.CanSendToHS())
		{
			return ZLoc.T("Dialogs", "VilleRewards_RewardGranted_Installed_ButtonTwo");
		}
		return ZLoc.T("Dialogs", "VilleRewards_RewardGranted_NotInstalled_ButtonTwo");
	}

	public void Setup(VilleReward reward, Action callback)
	{
		_callback = callback;
		_reward = reward;
	}

	public void OnGrantButtonClicked()
	{
		StatManager.Instance.TrackCount("game_actions", "social_dailybonus", "XgameWinDialog", "claim", 1);
		// RegisterInstall runs only for the install panel, which Start records in _isInstallFlow.
		if (_isInstallFlow)
		{
			VilleRewardManager.Instance.RegisterInstall(_reward.appKey);
		}
		SVUIManager.Instance.CloseDialog(base.gameObject);
	}

	public void OnGrantAndSendButtonClicked()
	{
		StatManager.Instance.TrackCount("game_actions", "social_dailybonus", "XgameWinDialog", _isInstallFlow ? "install_now" : "play_now", 1);
		if (_isInstallFlow)
		{
			VilleRewardManager.Instance.RegisterInstall(_reward.appKey);
		}
		// Closes every open dialog, not just this one, before handing off to SendToHarvestSwap.
		SVUIManager.Instance.CloseAllDialogs();
		VilleRewardManager.Instance.SendToHarvestSwap(true);
	}

	public void OnDialogClosing()
	{
		if (_callback != null)
		{
			_callback();
		}
	}
}
