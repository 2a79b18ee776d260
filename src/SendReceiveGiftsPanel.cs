/*
 * Drives the speed-seed gifting dialog, in which the player either requests seeds from friends or
 * sends them, and shows how many friends were asked today. SetupRequestMode or SetupSendMode picks
 * the mode by setting the texts, the social-network arguments, the stat class and _requestType,
 * which every later step reads. SendInvites sends to the chosen friends and logs the click.
 * RequestCallback then reacts to the result with a toast and log entries, and on success refreshes
 * the progress bar through UpdateProgress.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;
using System;
using System.Collections.Generic;

public class SendReceiveGiftsPanel : MFSDialog
{
	public UISlider ProgressBar;
	public UILabel ProgressLabel;

	protected string _progressActionString;
	protected string _statClass;

	private const int maxProgressNum = 50;

	/// <summary>
	/// Primes the first-time friend list, sends to the friends returned by GetFriendsToSendTo, and
	/// records how many were chosen. The same list is returned to the caller, and it may be empty.
	/// </summary>
	protected override List<string> SendInvites()
	{
		FacebookGiftingManager.Instance.TryPrimeFirstTimeFriendList();
		List<string> friendsToSendTo = GetFriendsToSendTo();
		SendInvites(friendsToSendTo);
		StatManager.Instance.TrackSocialGifting(_statClass, "click_send", WellezoConvert.ToStringInvariant(friendsToSendTo.Count));
		return friendsToSendTo;
	}

	/// <summary>
	/// Reports the outcome of a send for the current _requestType. Only a successful send updates
	/// the progress bar. A failure shows a "none sent" toast and is logged, but only for the two
	/// speed-seed request types.
	/// </summary>
	protected void RequestCallback(bool success, List<Friend> friends)
	{
		if (success)
		{
			if (friends != null && friends.Count > 0)
			{
				if (_requestType == SocialManager.RequestType.RequestSpeedSeed)
				{
					FacebookGiftingManager.GiftRequestSentHandler("gift_request", friends.Count);
					ILocalizerToken localizerToken = ZLoc.TK("Dialogs", "ToasterSpeedSeed_Request", string.Empty, friends.Count);
					ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "ToasterSpeedSeedRequestSent", "count", friends.Count, "requests", localizerToken));
				}
				else if (_requestType == SocialManager.RequestType.SendSpeedSeed)
				{
					FacebookGiftingManager.GiftSentHandler("gift", friends.Count);
					ILocalizerToken localizerToken2 = ZLoc.TK("Dialogs", "ToasterSpeedSeed_Gift", string.Empty, friends.Count);
					ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "ToasterSpeedSeedGiftSent", "count", friends.Count, "gifts", localizerToken2));
					// Each friend who was sent a gift is recorded with Use3xSend, keyed by UserId.
					foreach (Friend friend in friends)
					{
						FacebookGiftingManager.Instance.Use3xSend(friend.UserId);
					}
				}
			}
			else
			{
				// The network reported success but returned no friends. This is logged with
				// sampling, and the progress bar is still refreshed.
				SVDebugLog.SplunkLogDynamicSampled("SendGiftsPanel.RequestCallback success=true (friends=null || friends.Count<=0)", string.Empty, string.Empty, SVDebugLog.SplunkSampleId.SendGiftsPanel_RequestCallback_Friends);
			}
			UpdateProgress();
		}
		else if (_requestType == SocialManager.RequestType.RequestSpeedSeed)
		{
			ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "ToasterSpeedSeedRequestNoneSent"));
			SVDebugLog.SplunkLogDynamicSampled("SendGiftsPanel.RequestCallback success=false _requestType=SocialManager.RequestType.RequestSpeedSeed", string.Empty, string.Empty, SVDebugLog.SplunkSampleId.SendGiftsPanel_RequestCallback_Request);
		}
		else if (_requestType == SocialManager.RequestType.SendSpeedSeed)
		{
			ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "ToasterSpeedSeedGiftNoneSent"));
			SVDebugLog.SplunkLogDynamicSampled("SendGiftsPanel.RequestCallback success=false _requestType=SocialManager.RequestType.SendSpeedSeed", string.Empty, string.Empty, SVDebugLog.SplunkSampleId.SendGiftsPanel_RequestCallback_Send);
		}
	}

	/// <summary>
	/// Counts the friends asked today for the current _requestType and caps the count at 50. For
	/// example, 12 requests gives the label "12/50 &lt;action&gt;" and a bar value of 0.24. 63
	/// requests is clamped to "50/50" with a full bar of 1.0.
	/// </summary>
	protected void UpdateProgress()
	{
		int requestedCount = Math.Min(SocialManager.Instance.GetRequestedFriendCount(SVTime.DayStartSeconds(), SVTime.DayEndSeconds(), _requestType), maxProgressNum);
		ProgressLabel.text = requestedCount + "/" + maxProgressNum + " " + _progressActionString;
		ProgressBar.value = (float)requestedCount / maxProgressNum;
	}

	/// <summary>
	/// Switches the dialog to asking friends for speed seeds. _requestType and
	/// _progressActionString must be set before UpdateProgress, because the count and the label
	/// both read them. Passing refresh = false skips reloading the list, which lets a caller batch
	/// its own refresh.
	/// </summary>
	protected void SetupRequestMode(bool refresh = true)
	{
		_progressActionString = ZLoc.T("Dialogs", "FriendsGifting_progress_requested");
		Title.text = ZLoc.T("Dialogs", "MFS_SpeedSeedRequest_Title");
		Desc.text = ZLoc.T("Dialogs", "MFS_SpeedSeedRequest_Desc");
		base._fbTitle = ZLoc.T("Dialogs", "MFS_FB_SpeedSeedRequest_Title");
		base._fbMsg = ZLoc.T("Dialogs", "MFS_FB_SpeedSeedRequest_Msg");
		_fbArgs["type"] = "gift_request";
		_fbArgs["source"] = "mobile";
		_statClass = "gift_request";
		_requestType = SocialManager.RequestType.RequestSpeedSeed;
		SetupTracking("gifting", "gift_request", "sunshine");
		UpdateProgress();
		if (refresh)
		{
			Refresh();
		}
	}

	/// <summary>
	/// Mirrors SetupRequestMode for sending speed seeds. It sets the send texts, the "gift"
	/// argument type, the gift_send stat class and the SendSpeedSeed type, in the same order and
	/// for the same reason.
	/// </summary>
	protected void SetupSendMode(bool refresh = true)
	{
		_progressActionString = ZLoc.T("Dialogs", "FriendsGifting_progress_sent");
		Title.text = ZLoc.T("Dialogs", "FriendsGifting_title");
		Desc.text = ZLoc.T("Dialogs", "FriendsGifting_desc");
		base._fbTitle = ZLoc.T("Dialogs", "MFS_FB_SpeedSeedSend_Title");
		base._fbMsg = ZLoc.T("Dialogs", "MFS_FB_SpeedSeedSend_Msg");
		_fbArgs["type"] = "gift";
		_fbArgs["source"] = "mobile";
		_statClass = "gift_send";
		_requestType = SocialManager.RequestType.SendSpeedSeed;
		SetupTracking("gifting", "gift_sent", "sunshine");
		UpdateProgress();
		if (refresh)
		{
			Refresh();
		}
	}

	/// <summary>
	/// Opens the speed-seed intro dialog from the guide button.
	/// </summary>
	protected void OnGuideClick()
	{
		SVUIManager.Instance.OpenCustomDialog<SpeedSeedIntroDialog>();
	}
}
