/*
 * Runs a two-tab friend dialog for sending or requesting a social gift item, identified by
 * _socialGiftId. Start wires the tab and send callbacks, then InitializeTabs selects a starting
 * tab. OnTabSelected calls the matching Setup*Mode method, which sets the texts, _fbArgs and
 * _requestType. After a send, RequestCallback shows a toast named after the gift item, raises the
 * static OnGiftSent event for sent gifts, and records the click. SendSocialRequestType can also
 * push a Facebook request to friends on that network.
 */
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZLocalization;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SendSocialGiftsPanel : SocialGiftMFSDialog
{
	/// <summary>
	/// Signature of the OnGiftSent event: the gift type id and how many friends received it.
	/// </summary>
	public delegate void GiftSentEvent(string giftType, int numSent);

	public MFSTab SendTab;

	public MFSTab RequestTab;

	/// <summary>
	/// When true, InitializeTabs opens on the request tab instead of the send tab.
	/// </summary>
	public bool defaultToRequestTab;

	/// <summary>
	/// Replaces the default stat phylum "gifting" when it is non-empty.
	/// </summary>
	public string statPhylumOverride;

	/// <summary>
	/// When true, a successful send also sends a Facebook request to the matching friends.
	/// </summary>
	public bool SendFacebookNotifOnSuccess;

	protected Dictionary<string, string> _fbArgs;

	/// <summary>
	/// Static, so subscribers hear about gifts sent from any panel instance.
	/// </summary>
	public static event GiftSentEvent OnGiftSent;

	/// <summary>
	/// Raises OnGiftSent only when there are subscribers, so calling it with no listeners does
	/// nothing.
	/// </summary>
	public static void GiftSentHandler(string giftType, int numSent)
	{
		if (SendSocialGiftsPanel.OnGiftSent != null)
		{
			SendSocialGiftsPanel.OnGiftSent(giftType, numSent);
		}
	}

	/// <summary>
	/// The callbacks and the sort function are assigned before base.Start. The tab is chosen only
	/// afterwards, so the first Setup*Mode and Refresh run after base initialisation.
	/// </summary>
	protected override void Start()
	{
		_customSortFunction = MFSCustomSorting.SortForSpeedSeed;
		OnRequestSent = RequestCallback;
		SendTab.OnActive = OnTabSelected;
		RequestTab.OnActive = OnTabSelected;
		StatManager.Instance.TrackCount("hud_clicks", "social", getStatPhylum(), getStatClass(), "view", 1);
		base.Start();
		InitializeTabs();
	}

	protected virtual void InitializeTabs()
	{
		if (defaultToRequestTab)
		{
			OnTabSelected(RequestTab);
		}
		else
		{
			OnTabSelected(SendTab);
		}
	}

	/// <summary>
	/// Returns the Facebook authentication state. Subclasses can override it to add conditions.
	/// </summary>
	protected virtual bool CanSendFacebookNotifs()
	{
		return SocialManager.IsFacebookAuthenticated;
	}

	/// <summary>
	/// The item name token is built with the friend count (0 when friends is null) so the gift's
	/// name can match the number. Any success refreshes the gift/request state, even with no
	/// friends. The click is recorded on every outcome, with the count as a string.
	/// </summary>
	protected virtual void RequestCallback(bool success, List<Friend> friends)
	{
		ProtoInventoryItem dataByTypeAndId = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_socialGiftId);
		ILocalizerToken itemNameToken = dataByTypeAndId.GetItemNameToken((friends != null) ? friends.Count : 0);
		if (success)
		{
			if (friends != null && friends.Count > 0)
			{
				if (_requestType == SocialGiftManager.RequestType.RequestGift)
				{
					ILocalizerToken localizerToken = ZLoc.TK("Dialogs", "ToasterSocial_Request", string.Empty, friends.Count);
					ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "ToasterSocialRequestSent", "count", friends.Count, "requests", localizerToken, "itemName", itemNameToken));
				}
				else if (_requestType == SocialGiftManager.RequestType.SendGift)
				{
					ILocalizerToken localizerToken2 = ZLoc.TK("Dialogs", "ToasterSocial_Gift", string.Empty, friends.Count);
					ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "ToasterSocialGiftSent", "count", friends.Count, "gifts", localizerToken2, "itemName", itemNameToken));
					GiftSentHandler(_socialGiftId, friends.Count);
				}
			}
			RefreshSocialPlayerGiftsRequests();
		}
		else if (_requestType == SocialGiftManager.RequestType.RequestGift)
		{
			ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "ToasterSocialRequestNoneSent", "itemName", itemNameToken));
		}
		else if (_requestType == SocialGiftManager.RequestType.SendGift)
		{
			ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "ToasterSocialGiftNoneSent", "itemName", itemNameToken));
		}
		StatManager.Instance.TrackCount("hud_clicks", "social", getStatPhylum(), getStatClass(), "click_send", string.Empty + ((friends != null) ? friends.Count : 0), 1);
	}

	private string getStatPhylum()
	{
		return (!string.IsNullOrEmpty(statPhylumOverride)) ? statPhylumOverride : "gifting";
	}

	/// <summary>
	/// Maps _requestType to a stat class. Any other value gives null.
	/// </summary>
	private string getStatClass()
	{
		switch (_requestType)
		{
		case SocialGiftManager.RequestType.SendGift:
			return "gift_send";
		case SocialGiftManager.RequestType.RequestGift:
			return "gift_request";
		default:
			return null;
		}
	}

	/// <summary>
	/// The regular in-game send always goes first. The Facebook request follows only when
	/// SendFacebookNotifOnSuccess is set and Facebook is authenticated. Only friends whose SnId is
	/// the string "1" are included, and their UserIds are sent. Both callbacks are empty, so the
	/// result of this request is ignored.
	/// </summary>
	protected override void SendSocialRequestType(List<Friend> friends, List<string> friendPids)
	{
		base.SendSocialRequestType(friends, friendPids);
		if (!SendFacebookNotifOnSuccess || !SocialManager.IsFacebookAuthenticated)
		{
			return;
		}
		List<string> list = new List<string>();
		foreach (Friend friend in friends)
		{
			if (friend.SnId == WellezoConvert.ToStringInvariant(1))
			{
				list.Add(friend.UserId);
			}
		}
		if (list.Count > 0)
		{
			WellezoMiSocial.SendRequestToFriendsWithSnuids(list, ZDKSNID.Facebook, _title, _msg, _fbArgs, delegate
			{
			}, delegate
			{
			});
		}
	}

	/// <summary>
	/// Exactly one tab is left active. Only the send and request tabs trigger mode setup and view
	/// tracking. Any other tab only changes the active flags.
	/// </summary>
	protected virtual void OnTabSelected(MFSTab tab)
	{
		SendTab.IsActive = false;
		RequestTab.IsActive = false;
		tab.IsActive = true;
		if (tab == SendTab)
		{
			SetupSendMode();
			StatManager.Instance.TrackCount("hud_clicks", "social", getStatPhylum(), "gift_send", "view", 1);
			StatManager.Instance.TrackSocialGifting(_requestType, "view");
		}
		else if (tab == RequestTab)
		{
			SetupRequestMode();
			StatManager.Instance.TrackCount("hud_clicks", "social", getStatPhylum(), "gift_request", "view", 1);
			StatManager.Instance.TrackSocialGifting(_requestType, "view");
		}
	}

	protected virtual void SetupRequestMode(bool refresh = true)
	{
		_progressActionString = ZLoc.T("Dialogs", "FriendsGifting_progress_requested");
		Title.text = ZLoc.T("Dialogs", "MFS_SpeedSeedRequest_Title");
		Desc.text = ZLoc.T("Dialogs", "MFS_SpeedSeedRequest_Desc");
		_title = ZLoc.T("Dialogs", "MFS_FB_SpeedSeedRequest_Title");
		_msg = ZLoc.T("Dialogs", "MFS_FB_SpeedSeedRequest_Msg");
		// A new dictionary is built on each mode switch rather than changing the one built for the
		// other mode.
		_fbArgs = new System.Collections.Generic.Dictionary<string, string>();
		_fbArgs["type"] = "gift_request";
		_fbArgs["source"] = "mobile";
		_requestType = SocialGiftManager.RequestType.RequestGift;
		SetupTracking("gifting", "gift_request", _socialGiftId);
		UpdateProgress();
		if (refresh)
		{
			Refresh();
		}
	}

	protected virtual void SetupSendMode(bool refresh = true)
	{
		_progressActionString = ZLoc.T("Dialogs", "FriendsGifting_progress_sent");
		Title.text = ZLoc.T("Dialogs", "FriendsGifting_title");
		Desc.text = ZLoc.T("Dialogs", "FriendsGifting_desc");
		_title = ZLoc.T("Dialogs", "MFS_FB_SpeedSeedSend_Title");
		_msg = ZLoc.T("Dialogs", "MFS_FB_SpeedSeedSend_Msg");
		_fbArgs = new System.Collections.Generic.Dictionary<string, string>();
		_fbArgs["type"] = "gift";
		_fbArgs["source"] = "mobile";
		_requestType = SocialGiftManager.RequestType.SendGift;
		SetupTracking("gifting", "gift_sent", _socialGiftId);
		UpdateProgress();
		if (refresh)
		{
			Refresh();
		}
	}
}
