/*
 * Extends the gift dialog with a third "3X" request tab aimed at lapsed friends, handled by a
 * controller chosen from the "tt_invites_onoff" experiment. _is3XMode is the shared switch:
 * OnTabSelected sets it, and GetFriendsToShow, ToggleNoFriends and SendSocialRequestType branch on
 * it. In 3X mode the friend list and the send go through _panelController. Otherwise the inherited
 * behaviour applies, except that request mode lists only friends who are not lapsed. Friends count
 * as lapsed by whole days since they were last seen, against a database setting.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;
using StreamingScrollPanelListExtension;
using System.Collections.Generic;

public class SendSocialGiftsPanel3X : SendSocialGiftsPanel
{
	public MFSTab RequestTab3X;

	public UnityEngine.GameObject badge3X;

	private const string hasBeenSeenKey = "SendGiftsPanel3XHasBeenSeen";

	private Dictionary<string, Friend> _pendingFbInvites;

	private bool _is3XMode;

	private GiftsPanel3XController _panelController;

	/// <summary>
	/// Persisted as an inventory flag: any nonzero value reads as true, and setting it writes 1 or
	/// 0.
	/// </summary>
	public static bool hasBeenSeen
	{
		get
		{
			return InventoryHelper.GetFlag("SendGiftsPanel3XHasBeenSeen") != 0;
		}
		private set
		{
			InventoryHelper.SetFlag("SendGiftsPanel3XHasBeenSeen", value ? 1 : 0);
		}
	}

	/// <summary>
	/// True only for the variants "Variant2" and "Variant3".
	/// </summary>
	public static bool experimentIsActive
	{
		get
		{
			return EosManager.Instance.GetExperimentVariant("tt_invites_onoff") == "Variant2" || EosManager.Instance.GetExperimentVariant("tt_invites_onoff") == "Variant3";
		}
	}

	/// <summary>
	/// "Variant3" gets the Facebook-invites controller. Every other variant, including no
	/// experiment, gets the reacts controller. _is3XMode is set before base.Start, so until
	/// InitializeTabs picks a tab, the overrides that read it behave as in 3X mode. The animation
	/// plays once per player, because the flag is saved right after.
	/// </summary>
	protected override void Start()
	{
		string experimentVariant = EosManager.Instance.GetExperimentVariant("tt_invites_onoff");
		if (experimentVariant == "Variant3")
		{
			_panelController = new SGiftsPanel3XFBInvitesController(this);
		}
		else
		{
			_panelController = new SGiftsPanel3XReactsController(this);
		}
		_panelController.Init();
		RequestTab3X.OnActive = OnTabSelected;
		_is3XMode = true;
		base.Start();
		if (!hasBeenSeen)
		{
			UnityEngine.Animation component = GetComponent<UnityEngine.Animation>();
			if (component != null)
			{
				component.Play();
			}
			hasBeenSeen = true;
		}
	}

	/// <summary>
	/// Opens the 3X tab when any lapsed friend exists, and the plain request tab otherwise.
	/// defaultToRequestTab is not consulted, and the send tab is never the starting tab.
	/// </summary>
	protected override void InitializeTabs()
	{
		List<Friend> friendsToShowByLapsed = GetFriendsToShowByLapsed(true);
		if (friendsToShowByLapsed.Count > 0)
		{
			OnTabSelected(RequestTab3X);
		}
		else
		{
			OnTabSelected(RequestTab);
		}
	}

	/// <summary>
	/// Same toasts and refresh as the base callback, but without the click_send stat. That stat is
	/// recorded in SendSocialRequestType instead.
	/// </summary>
	protected override void RequestCallback(bool success, List<Friend> friends)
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
	}

	/// <summary>
	/// _is3XMode and the badge are set before the friends are populated and the mode is set up,
	/// because the list and the no-friends view read the flag. The send tab calls
	/// base.GetFriendsToShow explicitly, bypassing this class's override. The request tab lists
	/// friends who are not lapsed, and the 3X tab lists lapsed friends.
	/// </summary>
	protected override void OnTabSelected(MFSTab tab)
	{
		RequestTab3X.IsActive = false;
		SendTab.IsActive = false;
		RequestTab.IsActive = false;
		tab.IsActive = true;
		if (tab == SendTab)
		{
			_is3XMode = false;
			badge3X.SetActive(false);
			PopulateEligibleFriends(base.GetFriendsToShow(true));
			SetupSendMode();
			StatManager.Instance.TrackSocialGifting(_requestType, "view");
		}
		else if (tab == RequestTab)
		{
			_is3XMode = false;
			badge3X.SetActive(false);
			PopulateEligibleFriends(GetFriendsToShowByLapsed(false, true));
			SetupRequestMode();
			StatManager.Instance.TrackSocialGifting(_requestType, "view", _is3XMode);
		}
		else if (tab == RequestTab3X)
		{
			_is3XMode = true;
			badge3X.SetActive(true);
			PopulateEligibleFriends(GetFriendsToShowByLapsed(true, true));
			SetupRequest3xMode();
			StatManager.Instance.TrackSocialGifting(_requestType, "view", _is3XMode);
		}
	}

	/// <summary>
	/// Like the inherited request setup, but tracked as "gift_request_1x".
	/// </summary>
	protected override void SetupRequestMode(bool refresh = true)
	{
		_progressActionString = ZLoc.T("Dialogs", "FriendsGifting_progress_requested");
		Title.text = ZLoc.T("Dialogs", "MFS_SpeedSeedRequest_Title");
		Desc.text = ZLoc.T("Dialogs", "MFS_SpeedSeedRequest_Desc");
		_title = ZLoc.T("Dialogs", "MFS_FB_SpeedSeedRequest_Title");
		_msg = ZLoc.T("Dialogs", "MFS_FB_SpeedSeedRequest_Msg");
		_requestType = SocialGiftManager.RequestType.RequestGift;
		SetupTracking("gifting", "gift_request_1x", _socialGiftId);
		UpdateProgress();
		if (refresh)
		{
			Refresh();
		}
	}

	/// <summary>
	/// The controller gets its own request setup before the progress and the list refresh, so
	/// Refresh sees the state the controller prepared.
	/// </summary>
	private void SetupRequest3xMode(bool refresh = true)
	{
		_progressActionString = ZLoc.T("Dialogs", "FriendsGifting_progress_requested");
		Title.text = ZLoc.T("Dialogs", "MFS_SpeedSeedRequest_Title");
		Desc.text = ZLoc.T("Dialogs", "FriendsGifting_Get3x");
		_title = ZLoc.T("Dialogs", "MFS_FB_SpeedSeedRequest_Title");
		_msg = ZLoc.T("Dialogs", "MFS_FB_SpeedSeedRequest_Msg");
		_requestType = SocialGiftManager.RequestType.RequestGift;
		SetupTracking("gifting", "gift_request_3x", _socialGiftId);
		_panelController.SetupRequestMode();
		UpdateProgress();
		if (refresh)
		{
			Refresh();
		}
	}

	/// <summary>
	/// The no-friends view is told the current mode before the base decides whether to show it.
	/// </summary>
	protected override void ToggleNoFriends(bool hasNoFriends)
	{
		NoFriendsViewController component = NoFriendsContainer.GetComponent<NoFriendsViewController>();
		if (component != null)
		{
			component.set3xMode(_is3XMode);
		}
		base.ToggleNoFriends(hasNoFriends);
	}

	/// <summary>
	/// In 3X mode the controller's candidates are filtered in order. The player themself is
	/// dropped, as are entries with neither a PlayerID nor a UserId. A non-empty search keeps only
	/// names containing it, ignoring case. With the invites controller and no search, friends whose
	/// speed-seed request is not yet outdated are hidden. At most the first 50 are kept, so 70
	/// matches yield 50.
	/// </summary>
	protected override List<Friend> GetFriendsToShow(bool ignoreCanSend = false)
	{
		if (_is3XMode)
		{
			List<Friend> list = new List<Friend>(0);
			List<Friend> friendsToSend = _panelController.GetFriendsToSend();
			foreach (Friend item in friendsToSend)
			{
				if (item.PlayerID == WellezoConvert.ToStringInvariant(SVGameManager.PlayerID))
				{
					continue;
				}
				if (item.PlayerID == null && item.UserId == null)
				{
					continue;
				}
				if (_searchString != string.Empty && item.Name.IndexOf(_searchString, System.StringComparison.OrdinalIgnoreCase) < 0)
				{
					continue;
				}
				if (_searchString == string.Empty && _panelController is SGiftsPanel3XFBInvitesController && !SocialManager.Instance.IsFriendRequestOutdated(item.UserId, SocialManager.RequestType.RequestSpeedSeed))
				{
					continue;
				}
				list.Add(item);
			}
			return list.GetRangeSafe(0, 50);
		}
		if (_requestType == SocialGiftManager.RequestType.RequestGift)
		{
			return GetFriendsToShowByLapsed(false, ignoreCanSend);
		}
		return base.GetFriendsToShow(ignoreCanSend);
	}

	/// <summary>
	/// Reads candidates from base.GetFriendsToShow, not the override, because the override calls
	/// back into this method. Candidates are sorted by TotalSpent, highest first. Entries without a
	/// PlayerID and duplicates are skipped. Whole days since the friend was last seen decide the
	/// split. With a setting of 7, 7 days 3 hours counts as lapsed, while 6 days 23 hours counts as
	/// active. Null candidates give an empty list.
	/// </summary>
	public List<Friend> GetFriendsToShowByLapsed(bool lapsedFriends = false, bool ignoreCanSend = false)
	{
		int lapsedDays = (int)PelneVexDatabase.GetSetting("SendGiftsDaysLapsedSetting");
		List<Friend> list = new List<Friend>();
		SVDateTime.UpdateNow();
		System.DateTime dateTime = SVDateTime.Now.ToUniversalTime();
		List<Friend> candidates = base.GetFriendsToShow(ignoreCanSend);
		if (candidates != null)
		{
			candidates = System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderByDescending(candidates, (Friend f) => f.TotalSpent));
			foreach (Friend item in candidates)
			{
				if (item.PlayerID != null && !list.Contains(item))
				{
					System.TimeSpan timeSpan = dateTime.Subtract(SocialManager.GetLastPlayedSeen(item));
					if (lapsedFriends)
					{
						if (timeSpan.Days >= lapsedDays)
						{
							list.Add(item);
						}
					}
					else if (timeSpan.Days < lapsedDays)
					{
						list.Add(item);
					}
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Outside 3X mode it records the click and uses the inherited send. In 3X mode it selects from
	/// _friendsToShow the friends whose state is on, falling back to _defaultState when a friend
	/// has no entry. State is keyed by PlayerID, or by UserId when PlayerID is empty. The player
	/// themself and names that fail the search are excluded. The controller sends, and its result
	/// becomes _didSend.
	/// </summary>
	protected override void SendSocialRequestType()
	{
		if (!_is3XMode)
		{
			StatManager.Instance.TrackSocialGifting(_requestType, "click_send");
			base.SendSocialRequestType();
			return;
		}
		StatManager.Instance.TrackSocialGifting(_requestType, "click_send", _is3XMode);
		List<Friend> list = new System.Collections.Generic.List<Friend>(0);
		foreach (Friend item in _friendsToShow)
		{
			bool value;
			string friendId = item.PlayerID;
			if (string.IsNullOrEmpty(friendId))
			{
				friendId = item.UserId;
			}
			if (!_state.TryGetValue(friendId, out value))
			{
				value = _defaultState;
			}
			if (value && !(item.PlayerID == WellezoConvert.ToStringInvariant(SVGameManager.PlayerID)) && (!(_searchString != string.Empty) || item.Name.IndexOf(_searchString, System.StringComparison.OrdinalIgnoreCase) >= 0))
			{
				list.Add(item);
			}
		}
		_didSend = _panelController.SendSocialRequestType(_socialGiftId, list, _title, _msg);
	}
}
