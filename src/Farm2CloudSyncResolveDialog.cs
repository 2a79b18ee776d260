/*
 * Lets the player choose between local and cloud save progress. DisplayLocalVsRemoteOptions fills
 * both columns through PopulateDetails, sets titles by whether cancelling is allowed, and hooks
 * the buttons. A choice first goes through a confirm step: ShowLocalRemoteConfirm when cancel is
 * allowed, ShowLessProgressConfirm otherwise. Only a confirmed choice closes the dialog and
 * reports it. ShowConfirm opens CautionDialog and sets _isShowingCaution while it is up, which
 * stops the dialog-open handler from pulling this dialog in front of it.
 */
using System;
using UnityEngine;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class Farm2CloudSyncResolveDialog : MonoBehaviour, IHardwareBackButtonHandler
{
	public enum Choice
	{
		KeepLocal,
		KeepRemote,
		Cancel
	}
	
	public SVLocLabel TitleText;
	public SVLocLabel HelpText;
	
	public SVLocLabel LocalTitle;
	public SVLocLabel LocalLastPlayed;
	public UILabel LocalLevel;
	public UILabel LocalXP;
	public UISlider LocalXPMeter;
	public UILabel LocalCoins;
	public UILabel LocalKeys;
	public SVButtonCallDelegate ChooseLocalButton;
	public Animation ChooseLocalButtonAnim;
	public GameObject ChooseLocalButtonGlow;
	
	public SVLocLabel RemoteTitle;
	public SVLocLabel RemoteLastPlayed;
	public UILabel RemoteLevel;
	public UILabel RemoteXP;
	public UISlider RemoteXPMeter;
	public UILabel RemoteCoins;
	public UILabel RemoteKeys;
	public SVButtonCallDelegate ChooseRemoteButton;
	public Animation ChooseRemoteButtonAnim;
	public GameObject ChooseRemoteButtonGlow;
	
	public SVButtonCallDelegate NeedMoreInfoButton;
	public GameObject CloseButton;
	public SVButtonCallDelegate CancelButton;
	public SVLocLabel CancelText;

	public UISprite FacebookIcon;
	public UISprite GoogleIcon;
	public UISprite GameCenterIcon;
	
	public SVDialog CautionDialog;
	/// <summary>
	/// True from opening the caution dialog until its Closed event fires.
	/// </summary>
	private bool _isShowingCaution = false;
	private void Close()
	{
		GetComponent<SVDialog>().CloseDialog(false, false);
	}
	
	private void Start()
	{
		// Added in Start and removed in OnDestroy, so the static event stops calling a destroyed
		// dialog.
		TormeVexNotifications.UIOpenDialog += TormeVexNotifications_UIOpenDialog;
	}

	private void OnDestroy()
	{
		TormeVexNotifications.UIOpenDialog -= TormeVexNotifications_UIOpenDialog;
	}

	private void TormeVexNotifications_UIOpenDialog(string dialogId)
	{
		// Only bring this dialog to the front if we aren't currently showing our caution dialog.
		// Occasionally this dialog can end up behind the caution dialog if we don't do this check.
		if (!_isShowingCaution)
		{
			SVUIManager.Instance.MoveDialogToFront(gameObject.GetComponent<SVDialog>());
		}
	}

	public void OnHardwareBackButtonPressed(ref BackButtonFlags flags)
	{
		// The hardware back button can't dismiss this dialog; only its own buttons end it.
		flags.BackButtonEnabled = false;
	}
	
	public void DisplayLocalVsRemoteOptions(
		Farm2CloudSync.CloudSyncInfo localInfo,
		Farm2CloudSync.CloudSyncInfo remoteInfo,
		bool canCancel,
		Action<Choice> choiceMadeCallback,
		ZDKSNID snid = ZDKSNID.Anonymous)
	{
		if (choiceMadeCallback == null)
			throw new ArgumentException("choiceMadeCallback must not be null!");

		// Below level 4, with a missing level counted as 0, counts as a new user; in the
		// non-cancel path this picks the welcome-back title and shows the help text.
		bool isNewUser = (localInfo.Level ?? 0) < 4;

		// Shared by the button handlers and the close delegate; the close delegate reports Cancel
		// only while this is still false.
		bool madeChoice = false;

		string platformName = string.Empty;
		// With cancel allowed, the texts name the social network from snid; an snid with no match
		// leaves platformName empty.
		if (canCancel)
		{
			if (snid == ZDKSNID.Facebook)
			{
				platformName = ZLoc.T("Dialogs", "SocialNetwork_Facebook");
			}
			else if (snid == ZDKSNID.GameCenter)
			{
				platformName = ZLoc.T("Dialogs", "SocialNetwork_GameCenter");
			}
			else if (snid == ZDKSNID.Google || snid == ZDKSNID.GoogleGames)
			{
				platformName = ZLoc.T("Dialogs", "SocialNetwork_GooglePlus");
			}

			if (FacebookIcon != null)
			{
				FacebookIcon.gameObject.SetActive(snid == ZDKSNID.Facebook);
			}
			
			if (GoogleIcon != null)
			{
				GoogleIcon.gameObject.SetActive(snid == ZDKSNID.Google);
				// The second call keeps the icon shown for Google and also shows it for
				// GoogleGames.
				GoogleIcon.gameObject.SetActive(GoogleIcon.gameObject.activeSelf || snid == ZDKSNID.GoogleGames);
			}
			
			if (GameCenterIcon != null)
			{
				GameCenterIcon.gameObject.SetActive(snid == ZDKSNID.GameCenter);
			}

			string key = "platform";
			if (RemoteTitle != null)
			{
				RemoteTitle.Localize(key, platformName);
			}

			if (CancelText != null)
			{
				CancelText.Localize(key, platformName);
			}

			if (TitleText != null)
			{
				TitleText.Localize(key, platformName);
			}

			if (HelpText != null)
			{
				HelpText.Localize(key, platformName);
			}
		}
		else
		{
			if (TitleText != null)
			{
				TitleText.LocKey = isNewUser ? "CloudSyncResolve_WelcomeBackTitle" : "CloudSyncResolve_Title";
				TitleText.Localize();
			}
			
			if (HelpText != null)
			{
				HelpText.gameObject.SetActive(isNewUser);
			}
		}

		// Each column is compared with the other, so the side with more XP gets the highlight.
		PopulateDetails(localInfo, remoteInfo, LocalLastPlayed, LocalLevel, LocalXP, LocalXPMeter, LocalCoins, LocalKeys, ChooseLocalButtonAnim, ChooseLocalButtonGlow);
		PopulateDetails(remoteInfo, localInfo, RemoteLastPlayed, RemoteLevel, RemoteXP, RemoteXPMeter, RemoteCoins, RemoteKeys, ChooseRemoteButtonAnim, ChooseRemoteButtonGlow);

		// A click only opens the confirm step; madeChoice is set, the dialog closed and the
		// callback run only when the confirm gives true, so declining leaves this dialog open for
		// another pick.
		ChooseLocalButton.Clicked += (SVButtonCallDelegate a) =>
		{
			Action<bool> onConfirmed = delegate(bool confirmed)
			{
				if (confirmed)
				{
					madeChoice = true;

					Close();
					choiceMadeCallback(Choice.KeepLocal);
				}
			};

			if (canCancel)
			{
				ShowLocalRemoteConfirm(Choice.KeepLocal, platformName, onConfirmed);
			}
			else
			{
				ShowLessProgressConfirm(localInfo, remoteInfo, onConfirmed);
			}
		};
		
		ChooseRemoteButton.Clicked += (SVButtonCallDelegate a) =>
		{
			Action<bool> onConfirmed = delegate(bool confirmed)
			{
				if (confirmed)
				{
					madeChoice = true;

					Close();
					choiceMadeCallback(Choice.KeepRemote);
				}
			};

			if (canCancel)
			{
				ShowLocalRemoteConfirm(Choice.KeepRemote, platformName, onConfirmed);
			}
			else
			{
				// Arguments swap here: remote is the state kept and local the one discarded.
				ShowLessProgressConfirm(remoteInfo, localInfo, onConfirmed);
			}
		};
		
		NeedMoreInfoButton.Clicked += (SVButtonCallDelegate a) =>
		{
			GameSettingsDialog.ShowPlayerSupportPage(true);
		};
		
		if (CancelButton != null)
		{
			CancelButton.gameObject.SetActive(canCancel);
			if (canCancel)
			{
				CancelButton.Clicked += (SVButtonCallDelegate a) =>
				{
					madeChoice = true;
					Close();
					choiceMadeCallback(Choice.Cancel);
				};
			}
		}
		
		if (CloseButton != null)
		{
			CloseButton.SetActive(canCancel);
			if (canCancel)
			{
				var dialog = GetComponent<SVDialog>();
				if (dialog != null)
				{
					// Closing through the dialog's own close path reports Cancel unless a choice
					// or cancel was already recorded.
					dialog.CloseDelegate = delegate
					{
						if (!madeChoice)
						{
							choiceMadeCallback(Choice.Cancel);
						}
					};
				}
			}
		}
	}

	private void ShowLocalRemoteConfirm(Choice choice, string platformName, Action<bool> callback)
	{
		// With no caution dialog prefab the choice is confirmed at once.
		if (CautionDialog == null)
		{
			callback(true);
			return;
		}

		const string redButton = "CloudSyncResolve_Confirm_CancelFlow_YesButton";
		const string greenButton = "CloudSyncResolve_Confirm_CancelFlow_NoButton";
		const string title = "CloudSyncResolve_Confirm_CancelFlow_Title";

		string message = null;
		if (choice == Choice.KeepLocal)
		{
			message = "CloudSyncResolve_Confirm_CancelFlow_ChooseLocal";
		}
		else
		{
			message = "CloudSyncResolve_Confirm_CancelFlow_ChooseRemote";
		}

		ShowConfirm(title, message, redButton, greenButton, callback, platformName);
	}

	private void ShowLessProgressConfirm(Farm2CloudSync.CloudSyncInfo keepInfo, Farm2CloudSync.CloudSyncInfo discardInfo, Action<bool> callback)
	{
		if (CautionDialog == null)
		{
			callback(true);
			return;
		}
		// determine if we should show the caution dialog:
		// if the keep choice state has less XP and no higher level than the discard choice state
		string message = null;
		string redButton = null;
		string title = null;
		string greenButton = null;

		// Warns only when the kept state has less XP and a level no higher. Keeping 500 XP at
		// level 5 against 800 XP at level 5 warns; keeping 500 XP at level 6 against 800 at level
		// 5 does not. A missing level on either side makes the level test false, so no warning is
		// shown.
		if ((keepInfo.XP ?? 0) < (discardInfo.XP ?? 0) && keepInfo.Level <= discardInfo.Level)
		{
			title = "CloudSyncResolve_Confirm_Title";
			greenButton = "CloudSyncResolve_Confirm_NoButton";
			// if the player is newer than level 4, then they are a new user
			if ((keepInfo.Level ?? 0) < 4)
			{
				message = "CloudSyncResolve_Confirm_NewGame";
				redButton = "CloudSyncResolve_Confirm_YesButton_NewGame";
			}
			else
			{
				message = "CloudSyncResolve_Confirm_LessProgress";
				redButton = "CloudSyncResolve_Confirm_YesButton_LessProgressGame";
			}
		}

		// message stays null when no warning applies, and the choice is confirmed without asking.
		if (message != null)
		{
			ShowConfirm(title, message, redButton, greenButton, callback);
		}
		else
		{
			callback(true);
		}
	}

	private void ShowConfirm(string titleLocKey, string messageLocKey, 
		string confirmButtonLocKey, string declineButtonLocKey, 
		Action<bool>callback, string platformName = null)
	{
		if (messageLocKey != null)
		{
			_isShowingCaution = true;
			Farm2CloudSyncCautionDialog cautionDialog = SVUIManager.Instance.OpenDialog(CautionDialog).GetComponent<Farm2CloudSyncCautionDialog>();
			cautionDialog.TitleText.LocKey = titleLocKey;
			cautionDialog.TitleText.Localize();
			cautionDialog.HelpText.LocKey = messageLocKey;
			// Only the cancel-flow messages get the platform name in their "platform" placeholder.
			if (platformName != null)
			{
				cautionDialog.HelpText.Localize("platform", platformName);
			}
			else
			{
				cautionDialog.HelpText.Localize();
			}
			cautionDialog.RedButtonText.LocKey = confirmButtonLocKey;
			cautionDialog.RedButtonText.Localize();
			cautionDialog.GreenButtonText.LocKey = declineButtonLocKey;
			cautionDialog.GreenButtonText.Localize();
			
			// The callback runs when the caution dialog closes and gets its Choice as the confirm
			// result.
			cautionDialog.Closed += delegate
			{
				_isShowingCaution = false;
				callback(cautionDialog.Choice);
			};
		}
		else
		{
			callback(true);
		}
	}

	private void PopulateDetails(
		Farm2CloudSync.CloudSyncInfo info, Farm2CloudSync.CloudSyncInfo other,
		SVLocLabel lLastPlayed, UILabel lLevel,
		UILabel lXP, UISlider sXPMeter, 
		UILabel lCoins, UILabel lKeys, Animation buttonAnim, GameObject buttonGlow)
	{
		long xpWithinLevel, xpBetweenLevels, otherXpWithinLevel, otherXpBetweenLevels;
		GetCurrentAndNextProtoLevel(info.XP ?? 0, out xpWithinLevel, out xpBetweenLevels);
		GetCurrentAndNextProtoLevel(other.XP ?? 0, out otherXpWithinLevel, out otherXpBetweenLevels);

		// A missing last-played time counts as now, and the age is clamped to at least 1 second,
		// so the formatted age is never zero or negative.
		long lastPlayed = info.LastPlayed ?? SVTime.CurrentUnix();
		long lastPlayedSecondsAgo = Math.Max(1, SVTime.CurrentUnix() - lastPlayed);
		lLastPlayed.Localize("lastPlayed", SVTime.SecondsAsFormattedString((int)(lastPlayedSecondsAgo), 2, "dhms%"));

		lLevel.text = (info.Level ?? 1).ToStringInvariant();

		// With no next level, xpBetweenLevels is 0, so the text shows only XP within the level and
		// the meter is empty; 250 of 1000 shows "250/1000" and a meter of 0.25.
		var xpText = (xpBetweenLevels != 0) ? string.Format("{0}/{1}", xpWithinLevel, xpBetweenLevels) : xpWithinLevel.ToStringInvariant();
		lXP.text = ColorizeDiff(info.XP ?? 0, other.XP ?? 0, xpText);
		sXPMeter.value = (xpBetweenLevels != 0) ? ((float)xpWithinLevel / (float)xpBetweenLevels) : 0f;

		lCoins.text = (info.Coins ?? 0).ToStringInvariant();
		lKeys.text = (info.Keys ?? 0).ToStringInvariant();

		// Only strictly more XP marks the better side; equal XP highlights neither.
		bool isBetter = (info.XP ?? 0) > (other.XP ?? 0);
		if (isBetter && buttonAnim != null)
		{
			buttonAnim.Play();
		}

		if (buttonGlow != null)
		{
			buttonGlow.SetActive(isBetter);
		}
	}
	
	private void GetCurrentAndNextProtoLevel(long xpAmount, out long xpWithinLevel, out long xpBetweenLevels)
	{
		ProtoLevel curLevel = null;
		ProtoLevel nextLevel = null;
		
		// Keeps the last level whose requirement is met and stops at the first that isn't, so
		// levels must come in ascending xpRequirement. With requirements 0, 100 and 300, 150 XP
		// gives 50 within a 200 span. If no level is met, both outputs are 0.
		var levels = PelneVexDatabase.GetDataByType<ProtoLevel>().Values;
		foreach (var level in levels)
		{
			if (level.xpRequirement <= xpAmount)
				curLevel = level;
			else
			{
				nextLevel = level;
				break;
			}
		}
		
		xpWithinLevel = curLevel != null ? (xpAmount - curLevel.xpRequirement) : 0;
		xpBetweenLevels = (curLevel != null && nextLevel != null) ? (nextLevel.xpRequirement - curLevel.xpRequirement) : 0;
	}

	private string ColorizeDiff(long v1, long v2, object shownValue)
	{
		var diff = v1 - v2;
		// Only a positive lead gets the green NGUI color tag; equal or lower values show as plain
		// text.
		return diff > 0 ? "[00AF00]" + shownValue : shownValue.ToStringInvariant();
	}
}
