/*
 * Lists friends and guild members that a gift or request can go to, lets the player tick them, and
 * sends one bulk request to the ticked ones. Start subscribes to friend-data, guild and bulk-send
 * events and calls RefreshGuildInfo, which leads to RefreshSocialPlayerGiftsRequests and then
 * Refresh. Refresh clears the panel and, once friends are loaded and no bulk send is running,
 * builds _friendsToShow, which the streaming panel reads through PerformFetch and PopulateCell.
 * Ticks live in _state as per-id overrides of _defaultState, and UpdateSelected folds them into
 * AnySelected and AllSelected, which drive the Send and Select buttons. Most methods read
 * _parentController.DestinationLabel, so a SocialGiftDialog parent is expected.
 */
using UnityEngine;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;

using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZLocalization;

using StreamingScrollPanelListExtension;

// MFS = Multiple Friend Selection
public class SocialGiftMFSDialog : UIBinderBase, ISVStreamingScrollPanel
{
	/// <summary>
	/// Name of the bound property: HandlePropertyChanged compares incoming property names to it,
	/// and OnBind reads the gift id through it.
	/// </summary>
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string bindSocialGiftId;
	public static bool showDebugInfo = false;
	
	/// <summary>
	/// Gift id used by the bulk send; while it is null or empty, no request goes out.
	/// </summary>
	protected string _socialGiftId = null;			// Burnable
	/// <summary>
	/// When non-empty, it takes the place of the bound value, both in OnBind and in Start.
	/// </summary>
	public string SocialGiftIdOverride;
	public GameObject FriendCellPrefab;				// Burnable
	public GameObject NoFriendsContainer;			// Burnable
	public GameObject[] HasFriendsGroups;			// Burnable
	public UIButton SendButton;						// Burnable
	public UILabel SendButtonLabel;					// Burnable
	public UIButton SelectButton;					// Burnable
	public UIInput SearchBar;						// Burnable
	public SVButtonCallDelegate SearchButton;		// Burnable
	public UILabel Title;							// Burnable
	public UILabel Desc;							// Burnable
	public SVStreamingScrollPanelDataManager StreamingScrollPanelDataManager;
	public UILabel ProgressLabel;					// Burnable
	public UISlider ProgressBar;					// Burnable
	public GameObject SpinnerPrefab;				// Burnable
	public GameObject SpinnerAnchor;				// Burnable
	public bool EnableFriendContextMenu = true;		// Defaults true, only disabled by certain task reward recipients
	public bool StatCancelOnDestroy = true;			// Should be disabled typically only for debug dialog
	public bool AddGuildMembers = true;				// Whether to pull guild member info before prepping UI
	/// <summary>
	/// Drag panel position captured on the first populate; later refreshes move the panel back to
	/// it.
	/// </summary>
	protected Vector3 _startingDragPanelPosition;

	protected GameObject _spinner = null;

	/// <summary>
	/// Friends handed to a bulk send, keyed by PlayerID.
	/// </summary>
	protected Dictionary<string, Friend> _pendingInvites;
	protected bool _defaultState;
	/// <summary>
	/// Per-row ticks, keyed by PlayerID, or by UserId when that is empty; an id without an entry
	/// falls back to _defaultState. Select all or none clears this and only changes the default.
	/// </summary>
	protected Dictionary<string, bool> _state;

	protected string _searchString = string.Empty;
	protected string _progressActionString;

	/// <summary>
	/// Setting it also flips the Select tab, which is active while not every row is ticked;
	/// OnSelectClick reads the tab to choose between select-all and unselect-all.
	/// </summary>
	protected bool AllSelected
	{
		get
		{
			return _allSelected;
		}
		set
		{
			_allSelected = value;
			if (SelectButton != null)
			{
				SelectButton.GetComponent<SVTab>().IsActive = !_allSelected;
			}
		}
	}
	protected bool _allSelected;

	/// <summary>
	/// Setting it refreshes the Send button, which needs at least one tick.
	/// </summary>
	protected bool AnySelected
	{
		get
		{
			return _anySelected;
		}
		set
		{
			_anySelected = value;
			TryUpdateSendButton();
		}
	}
	protected bool _anySelected;

	protected SocialGiftManager.RequestType _requestType;
	/// <summary>
	/// Falls back to EVENT when no parent dialog was found, while other members read
	/// _parentController directly.
	/// </summary>
	public SocialGiftManager.DestinationType ParentDestination
		{ get {return _parentController != null ? _parentController.DestinationLabel : SocialGiftManager.DestinationType.EVENT; } }
	protected string _socialItemId;
	protected bool _didSend = false;
	protected bool _isSending = false;

	protected SocialGiftDialog _parentController;

	protected string _source = "unknown";
	protected string _sourceArgName = string.Empty;
	protected string _sourceArgValue = string.Empty;
	protected string _title = string.Empty;
	protected string _msg = string.Empty;
	protected bool _firstPopulate = true;
	protected bool _firstFetch = true;

	/// <summary>
	/// Called from the bulk-send callback with whether any send succeeded and with the friends who
	/// now fail CanSendToPID.
	/// </summary>
	public Action<bool, List<Friend>> OnRequestSent;

	/// <summary>
	/// When set, it replaces the default shuffle in GetFriendsToShow and receives the list by ref.
	/// </summary>
	protected MFSCustomSorting.CustomSortDelegate _customSortFunction = null;
	/// <summary>
	/// Current rows, built by SetupFriends; PerformFetch slices it, and UpdateSelected and
	/// SendSocialRequestType walk it.
	/// </summary>
	protected List<Friend> _friendsToShow;

	/// <summary>
	/// The stored values are passed on by the instance overload of TrackRequestSent.
	/// </summary>
	public void SetupTracking(string source, string argName = "", string argValue = "")
	{
		_source = source;
		_sourceArgName = argName;
		_sourceArgValue = argValue;
	}

	protected override void HandlePropertyChanged(System.Object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		// Rebinds only when the changed property is the bound gift id property.
		if (e != null && e.PropertyName == bindSocialGiftId)
		{
			OnBind();
		}
	}

	protected override void OnBind()
	{
		if (SocialGiftIdOverride.IsNullOrEmpty())
		{
			_socialGiftId = this.GetPropertyValue<String>(bindSocialGiftId, -1);
		}
		else
		{
			_socialGiftId = SocialGiftIdOverride;
		}
	}

	protected override void Start()
	{
		_state = new Dictionary<string, bool>();
		_pendingInvites = new Dictionary<string, Friend>();

		// Found once, here; until Start has run it is null, which is why OnEnable checks it.
		_parentController = NGUITools.FindInParents<SocialGiftDialog>(gameObject);

		if (SocialGiftIdOverride.IsNotNullOrEmpty())
		{
			_socialGiftId = SocialGiftIdOverride;
		}

		// The search runs only when the search button is pressed, through OnInput.
		SearchButton.OnActivateMethod = (d => OnInput());

		if (SpinnerPrefab != null)
		{
			_spinner = NGUITools.AddChild(SpinnerAnchor, SpinnerPrefab);
			if (_spinner != null)
			{
				// Refresh and UpdateBusy set the spinner's FadeGroup alpha without a check, so the
				// component is added when the prefab lacks it.
				if (_spinner.GetComponent<FadeGroup>() == null)
				{
					_spinner.AddComponent<FadeGroup>();
				}
				_spinner.SetActive(true);
			}
		}

		// Starts in the has-friends layout; the empty layout appears only after SetupFriends finds
		// nobody or friend loading reports an error.
		ToggleNoFriends(false);

		// Lets the dialog react when a bulk send finishes; the handler is removed in OnDestroy.
		SocialGiftManager.BulkSendComplete += SocialGiftManager_BulkSendComplete;

		// Either wait for the async friend online status update, or just call this after friends are fully done updating.
		if (!SocialCenterCacheManager.Instance.AreFriendsLoaded())
		{
			TormeVexNotifications.FriendsDataUpdated += OnFriendsDataUpdated;
			// Both paths end in RefreshGuildInfo; OnFriendsDataUpdated unsubscribes itself once
			// the all-friends load has finished.
			GraphManager.FriendManager.OnFullyInitialized += RefreshGuildInfo;
		}
		else
		{
			RefreshGuildInfo();
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		// The parent check skips the first enable, which comes before Start; Start then does the
		// first refresh itself.
		if (_parentController != null && SocialCenterCacheManager.Instance.AreFriendsLoaded())
		{
			RefreshGuildInfo();
		}
	}

	protected override void OnDestroy()
	{
		// Every handler is removed whether or not it was added, since removing an absent handler
		// from a C# event does nothing.
		SocialGiftManager.BulkSendComplete -= SocialGiftManager_BulkSendComplete;
		TormeVexNotifications.FriendsDataUpdated -= OnFriendsDataUpdated;
		GraphManager.FriendManager.OnFullyInitialized -= RefreshGuildInfo;

		// A cancel is counted only if no send was started; _didSend is set in the bulk-send
		// overload.
		if (StatCancelOnDestroy && !_didSend)
		{
			StatManager.Instance.TrackCount("game_actions", "mfs", _requestType.ToStringInvariant(), "cancel");
		}
	}

	private void SocialGiftManager_BulkSendComplete(SocialGiftManager.RequestType req, SocialGiftManager.DestinationType dest)
	{
		// The static event fires for every request type and destination, so only a matching pair
		// updates this dialog.
		if (req == _requestType && _parentController != null && _parentController.DestinationLabel == dest)
		{
			UpdateBusy();
		}
	}

	private void RefreshGuildInfo()
	{
		// With a guild, it waits for the member list to refresh so GetFriendsToShow sees current
		// members; the refresh result is not checked.
		if (AllianceManager.CurrentAlliance != null && AddGuildMembers)
		{
			AllianceManager.CurrentAlliance.RefreshMembers(
				(result) =>
				{
					this.RefreshSocialPlayerGiftsRequests();
				}
			);
		}
		else
		{
			RefreshSocialPlayerGiftsRequests();
		}
	}

	protected void PopulateEligibleFriends(List<Friend> allFriendsToShow)
	{
		// One PlayerID per friend, in input order; UpdateProgress passes this list to the cooldown
		// count.
		eligibleFriends = new List<string>();

		foreach (Friend friend in allFriendsToShow)
		{
			eligibleFriends.Add(friend.PlayerID);
		}
	}

	protected void RefreshSocialPlayerGiftsRequests()
	{
		UpdateProgress();
		Refresh();
		TryUpdateSendButton();
	}

	protected void UpdateProgress()
	{
		int numInCoolDown = SocialGiftManager.Instance.GetNumberOfPlayersInCooldown(_parentController.DestinationLabel, _requestType, SocialGiftManager.FeatureTime, eligibleFriends);
		// Capped at 50, so the label never reads past 50/50 and the bar stays within 0 to 1. For
		// example, 20 in cooldown shows 20/50 and a bar of 0.4, and 62 shows 50/50 and 1.0.
		numInCoolDown = Math.Min(numInCoolDown, 50);

		ProgressLabel.text = numInCoolDown + "/" + 50 + " " + _progressActionString;
		ProgressBar.value = numInCoolDown / 50f;
	}

	protected List<string> eligibleFriends;

	private void OnFriendsDataUpdated(bool error)
	{
		// An error shows the empty layout and keeps the subscription, so a later update can still
		// refresh.
		if (error)
		{
			ToggleNoFriends(true);
			return;
		}

		// Goes on only when the loading flag for the all-friends selector exists and is false;
		// updates that arrive while loading continues are ignored.
		if (WellezoMiSocial.isLoadingFriends.ContainsKey((int)FriendsSelectorOptions.SELECTOR_ALL_FRIENDS) && !WellezoMiSocial.isLoadingFriends[(int)FriendsSelectorOptions.SELECTOR_ALL_FRIENDS])
		{
			TormeVexNotifications.FriendsDataUpdated -= OnFriendsDataUpdated;
			RefreshGuildInfo();
		}
	}

	private void OnInput()
	{
		// Rebuilds only when the text has changed since the last search.
		if (_searchString != SearchBar.value)
		{
			_searchString = SearchBar.value;
			Refresh();
		}
	}

	private void OnInviteClick()
	{
		StatManager.Instance.TrackSocialGifting(_requestType, "click_send");
		SendSocialRequestType();
	}

	private void OnToggleOneFriend(bool isChecked, FriendCell cell)
	{
		Friend friend = cell.Friend;

		if (friend != null)
		{
			// The key falls back to UserId when PlayerID is empty, the same rule PopulateCell and
			// UpdateSelected use.
			string uid = friend.PlayerID;
			if (string.IsNullOrEmpty(uid))
			{
				uid = friend.UserId;
			}

			_state[uid] = isChecked;
		}
		// Recomputed from every shown row, not just this cell.
		UpdateSelected();
	}

	/// <summary>
	/// Whether any and whether all of the rows shown are ticked (each row's own tick, else the
	/// default), which turns Send on or off.
	/// </summary>
	private void UpdateSelected()
	{
		bool anySelected = false;
		bool allSelected = true;

		foreach (Friend visibleFriend in _friendsToShow)
		{
			bool selected = false;
			string pid = visibleFriend.PlayerID;
			if (string.IsNullOrEmpty(pid))
			{
				pid = visibleFriend.UserId;
			}

			// Rows that fail CanSendToPID count as unticked without reading _state. For example,
			// three rows with one in cooldown and two on the default of true give AnySelected true
			// and AllSelected false.
			if (CanSendToPID(pid) && !_state.TryGetValue(pid, out selected))
			{
				selected = _defaultState;
			}

			anySelected |= selected;
			allSelected &= selected;
		}

		AnySelected = anySelected;
		AllSelected = allSelected;
	}

	private void OnSelectClick()
	{
		// An active tab means not all rows were ticked, so the click selects all; otherwise it
		// unselects all.
		bool selectAll = SelectButton.GetComponent<SVTab>().IsActive;
		bool success = SetAllCellsSelected(selectAll);
		
		// SetAllCellsSelected returns true only when selecting with at least one visible enabled
		// checkbox, so unselect-all sets both flags false.
		AllSelected = success;
		AnySelected = success;
	}

	protected virtual void TryUpdateSendButton()
	{
		bool isBusy = IsBusy();
		// Send is enabled only when something is ticked and no bulk send for this request type and
		// destination is running.
		ToggleSendButton(_anySelected && !isBusy);
		
		if (isBusy)
		{
			SendButtonLabel.text = ZLoc.T("Dialogs", "MFS_Invite_Friends_Busy");
		}
		else
		{
			SendButtonLabel.text =	ZLoc.T("Dialogs", "MFS_Invite_Friends");
		}
	}

	protected virtual void ToggleSendButton(bool isOn)
	{
		// Without a button or a collider on it, the button is left as it is.
		if(SendButton == null || SendButton.GetComponent<Collider>() == null)
			return;

		SendButton.isEnabled = isOn;
	}

	private void ClearPanel()
	{
		// Clearing the rows also clears both selection flags, which disables Send until rows are
		// fetched again.
		StreamingScrollPanelDataManager.StreamingPanel.Clear(false);
		AnySelected = false;
		AllSelected = false;
	}

	public bool CanSendToPID(string pid, long now = -1)
	{
		// A negative value means the current FeatureTime; loops pass one value so every row is
		// judged at the same instant.
		if (now < 0)
		{
			now = SocialGiftManager.FeatureTime;
		}
		return SocialGiftManager.Instance.CanSendSocialEntityToPlayer(_parentController.DestinationLabel, _requestType, pid, now);
	}

	private bool IsBusy()
	{
		return SocialGiftManager.Instance.IsBulkSendInProgress(_requestType, _parentController.DestinationLabel);
	}

	public void UpdateBusy()
	{
		// While busy, the list stays empty behind the spinner; once the send ends, the whole list
		// is rebuilt.
		if (IsBusy())
		{
			if (_spinner != null)
			{
				_spinner.GetComponent<FadeGroup>().Alpha = 1.0f;
			}
			
			ClearPanel();
			TryUpdateSendButton();
		}
		else
		{
			RefreshSocialPlayerGiftsRequests();
		}
	}

	public void Refresh()
	{
		// Unity's overloaded equality makes this true for a destroyed component, so late callbacks
		// such as the guild refresh stop here.
		if (this == null)
			return;

		// The spinner is shown first and stays up when the method returns early because a send is
		// running or friends are not loaded.
		if(_spinner != null)
		{
			_spinner.GetComponent<FadeGroup>().Alpha = 1.0f;
		}

		ClearPanel();

		if (IsBusy())
			return;

		if (!SocialCenterCacheManager.Instance.AreFriendsLoaded())
			return; // Wait for OnFriendsDataUpdated

		if(_spinner != null)
		{
			_spinner.GetComponent<FadeGroup>().Alpha = 0.0f;
		}

		SetupFriends();

		if (_firstPopulate)
		{
			_startingDragPanelPosition = StreamingScrollPanelDataManager.StreamingPanel.DragPanel.transform.localPosition;
			_firstPopulate = false;
		}
		else
		{
			// Moves by the difference, so the panel lands back on the position captured at the
			// first populate.
			StreamingScrollPanelDataManager.StreamingPanel.DragPanel.MoveRelative(_startingDragPanelPosition - StreamingScrollPanelDataManager.StreamingPanel.DragPanel.transform.localPosition);
		}
	}

	protected virtual List<Friend> GetFriendsToShow(bool ignoreCanSend = false)
	{
		var finalFriends = new List<Friend>(0);

		var zFriends = GraphManager.Instance.GetFriendsAsFriends();

		if(zFriends != null && zFriends.Count > 0)
		{
			long featureTime = SocialGiftManager.FeatureTime;
			foreach(var friend in zFriends)
			{
				// Skips the player and any friend without a PlayerID.
				if (friend.PlayerID == SVGameManager.PlayerID.ToStringInvariant() || friend.PlayerID == null)
					continue;

				// With a search string, a friend stays only if the name or the farm name contains
				// it, ignoring case.
				if (_searchString != string.Empty && friend.Name.IndexOf(_searchString, StringComparison.OrdinalIgnoreCase) < 0 && friend.FarmName.IndexOf(_searchString, StringComparison.OrdinalIgnoreCase) < 0)
					continue;

				// Rows in cooldown are dropped only when there is no search; a search also shows
				// them, and PopulateCell then hides their checkbox.
				if (_searchString == string.Empty)
				{
					// With ignoreCanSend, cooldown is not checked.
					bool friendQualifies = ignoreCanSend || CanSendToPID(friend.PlayerID, featureTime);
					if (!friendQualifies)
						continue;
				}

				if (friend != null)
				{
					finalFriends.Add(friend);
				}
			}
		}

		// Also add clan friends if applicable
		if (AllianceManager.CurrentAlliance != null && AddGuildMembers)
		{
			long now = SocialGiftManager.FeatureTime;
			foreach (var member in AllianceManager.CurrentAlliance.Members)
			{
				if(member.FriendInfo == null || member.FriendInfo.PlayerID == null)
					continue;

				if (member.FriendInfo.PlayerID == SVGameManager.PlayerID.ToStringInvariant() || member.FriendInfo.PlayerID == null)
					continue;

				// Members are matched on name only, and a member without a name passes any search.
				if (_searchString != string.Empty && member.FriendInfo.Name != null && member.FriendInfo.Name.IndexOf(_searchString, StringComparison.OrdinalIgnoreCase) < 0)
					continue;

				if (_searchString == string.Empty)
				{
					// Members are checked by member.Id, not by FriendInfo.PlayerID.
					bool friendQualifies = ignoreCanSend || CanSendToPID(member.Id, now);
					if (!friendQualifies)
						continue;
				}

				// Always display real friends instead of clan members if they overlap
				if(!finalFriends.Contains(member.FriendInfo))
				{
					finalFriends.Add(member.FriendInfo);
				}
			}
		}

		if(_customSortFunction == null)
		{
			// By default we shuffle the users to avoid bias from the sorting of the original list.
			Shuffle(finalFriends);
		}
		else
		{
			// The custom sort function has to do its own equivalent shuffle if we want one.
			_customSortFunction(ref finalFriends);
		}
		// GetRangeSafe is called from offset 0 with MaxSimultaneousSends as the count after the
		// shuffle or sort, so the order decides who falls in that window.
		return finalFriends.GetRangeSafe(0, SocialGiftManager.MaxSimultaneousSends);
	}

	private void SetupFriends()
	{
		_friendsToShow = GetFriendsToShow();
		
		// An empty result shows the empty layout and leaves the panel cleared.
		if (_friendsToShow.Count == 0)
		{
			ToggleNoFriends(true);
			return;
		}
		
		ToggleNoFriends(false);
		StreamingScrollPanelDataManager.Reset(true);
	}

	protected virtual void ToggleNoFriends(bool hasNoFriends)
	{
		if (HasFriendsGroups != null)
		{
			foreach(GameObject cont in HasFriendsGroups)
			{
				if (cont != null)
				{
					cont.SetActive(!hasNoFriends);
				}
			}
		}

		// NoFriendsContainer and SelectButton are used without null checks, unlike the group
		// array.
		NoFriendsContainer.SetActive(hasNoFriends);
		SelectButton.isEnabled = !hasNoFriends;
		SelectButton.gameObject.SetActive(!hasNoFriends);
	}

	public void PerformFetch(int fetchOffset, int fetchLimit, SVStreamingScrollPanelDataManager.FetchDataCallback callback)
	{
		// Fetches are ignored while a bulk send runs, before _friendsToShow exists, or when there
		// is no callback.
		if (_friendsToShow != null && callback != null && !IsBusy())
		{
			// The first fetch selects every row by default. Later fetches keep whatever the player
			// has changed; Send goes on with the rows ticked.
			if (_firstFetch)
			{
				SetAllCellsSelected(true);
				_firstFetch = false;
			}

			// The slice is boxed as objects for the panel, and the selection flags are recomputed
			// afterward.
			var fetchFriends = _friendsToShow.GetRangeSafe(fetchOffset, fetchLimit);
			callback(fetchOffset, fetchLimit, new List<object>(fetchFriends.Cast<object>()));
			UpdateSelected();
		}
	}

	// Fisher-Yates shuffle algo
	public static void Shuffle(List<Friend> list)
	{
		// Walks n down from Count and swaps index n with a random index in 0..n. For three items,
		// n=2 swaps with k in 0..2, then n=1 swaps with k in 0..1; lists of zero or one item are
		// left unchanged.
		System.Random rand = new System.Random();
		int n = list.Count;
		while (n > 1)
		{
			n--;
			int k = rand.Next(n + 1);
			Friend friend = list[k];
			list[k] = list[n];
			list[n] = friend;
		}
	}

	public void PopulateCell(GameObject cellGameObject, System.Object data)
	{
		Friend friend = (Friend)data;

		string pid = friend.PlayerID;
		if (string.IsNullOrEmpty(pid))
		{
			pid = friend.UserId;
		}

		var cell = cellGameObject.GetComponent<FriendCell>();
		long now = SocialGiftManager.FeatureTime;

		if (cell != null && friend != null)
		{
			// The last argument is whether the friend has a PlayerID.
			cell.Setup(friend, FriendCell.State.MFS, 0, !string.IsNullOrEmpty(friend.PlayerID));

			// Rows in cooldown lose their checkbox and show a status text; SetAllCellsSelected
			// then skips them because their checkbox is inactive.
			if (!CanSendToPID(pid, now))
			{
				cell.MFSCheckBox.value = false;
				cell.MFSCheckBox.gameObject.SetActive(false);
				cell.MFSStatusLabel.text = ZLoc.T("Dialogs", "MFS_Friend_InCoolDown");
			}
			else
			{
				bool selected;
				string uid = friend.PlayerID;
				if (string.IsNullOrEmpty(uid))
				{
					uid = friend.UserId;
				}

				// Without an override the default decides, so rows that scroll into view after
				// select-all or unselect-all follow it.
				if (!_state.TryGetValue(uid, out selected))
				{
					selected = _defaultState;
				}

				cell.MFSCheckBox.value = selected;
			}

			// Forwards drag events to the drag panel
			cell.SetupForwardEvents(StreamingScrollPanelDataManager.StreamingPanel.ScrollableHitZone);
			cell.EnableContextMenu = EnableFriendContextMenu;
			// Ticks come back through OnToggleOneFriend, which records them in _state.
			cell.OnToggleCheckbox = OnToggleOneFriend;
		}
	}

	protected virtual void SendSocialRequestType()
	{
		// Collects the ticked rows that pass the search and can be sent to now, then hands them to
		// the overload.
		var friends = new List<Friend>(0);
		var friendPids = new List<string>(0);

		foreach (var friend in _friendsToShow)
		{
			bool selected;
			if (!_state.TryGetValue(friend.PlayerID, out selected))
			{
				selected = _defaultState;
			}

			if (selected)
			{
				if (friend.PlayerID == SVGameManager.PlayerID.ToStringInvariant())
					continue;

				// The search is applied again: a row is dropped when its name is set and lacks the
				// text, and its farm name is null or also lacks it.
				if (_searchString != string.Empty && friend.Name != null && friend.Name.IndexOf(_searchString, StringComparison.OrdinalIgnoreCase) < 0
					&& (friend.FarmName == null || friend.FarmName.IndexOf(_searchString, StringComparison.OrdinalIgnoreCase) < 0))
					continue;

				// Checked against SVTime.CurrentUnix here, whereas the list was built with
				// FeatureTime.
				if (!friend.PlayerID.IsNullOrEmpty() && CanSendToPID(friend.PlayerID, SVTime.CurrentUnix()))
				{
					friends.Add(friend);
					friendPids.Add(friend.PlayerID);
					_pendingInvites[friend.PlayerID] = friend;
				}
			}
		}

		SendSocialRequestType(friends, friendPids);
	}

	// Overridable so we can send a custom bulk request in children
	protected virtual void SendSocialRequestType(List<Friend> friends, List<string> friendPids)
	{
		// Nothing is sent, and OnRequestSent is not called, when nobody qualified or no gift id is
		// set.
		if (friendPids.Count > 0 && !string.IsNullOrEmpty(_socialGiftId))
		{
			// Marks the dialog as used, so OnDestroy does not count a cancel.
			_didSend = true;

			SocialGiftManager.Instance.BulkSendSocialEntitiesToFriends(friendPids, _socialGiftId, 1, _requestType, _parentController.DestinationLabel, null, 
				(numSucceeded) => {
					SVDebugLog.SplunkLogDynamicSampled("SocialGiftManager sent " + numSucceeded + " of " + friendPids.Count + " successfully", "SocialMFSSend", _parentController.DestinationLabel + ": " + _socialItemId, SVDebugLog.SplunkSampleId.SocialGifting_Logs);

					// Runs backwards so RemoveAt does not shift entries not yet visited. Friends
					// who can still be sent to are dropped; for example, of three sent, two now in
					// cooldown leaves a list of those two.
					for (int i = friends.Count - 1; i >= 0; --i)
					{
						if (CanSendToPID(friends[i].PlayerID))
						{
							friends.RemoveAt(i);
						}
					}

					OnRequestSent(numSucceeded > 0, friends);

					UpdateBusy();
				});

			// Called right after the send starts, so the spinner shows and the list clears while
			// it runs.
			UpdateBusy();
		}
	}

	public void TrackRequestSent(string destinationId)
	{
		TrackRequestSent(destinationId, _source, _sourceArgName, _sourceArgValue);
	}

	protected static void TrackRequestSent(string destinationId, string source, string sourceArgName, string sourceArgValue)
	{
		// destinationId is read with Convert.ToInt64, so it must be whole-number text; a null
		// string becomes 0, and other text throws.
		long now = SVTime.CurrentUnix();

		// Treat a collection of one as a valid collection, not null.
		var recipients = new List<long>(0);
		recipients.Add(Convert.ToInt64(destinationId));

		StatManager.Instance.TrackMessage(
			recipients, 
			"request",
			"ok",
			source,
			sourceArgName,
			sourceArgValue,
			now.ToStringInvariant()
		);
	}

	private void SelectAll()
	{
		SetAllCellsSelected(true);
	}

	private void UnSelectAll()
	{
		SetAllCellsSelected(false);
	}

	private bool SetAllCellsSelected(bool select)
	{
		// Sets the default for every row and drops all overrides, then ticks or unticks visible
		// cells whose checkbox is active. Returns true only when selecting with at least one such
		// cell, and false before _friendsToShow is built.
		if (_friendsToShow == null)
			return false;
		
		_defaultState = select;
		_state.Clear();

		var cells = StreamingScrollPanelDataManager.StreamingPanel.GetVisibleCells();
		bool success = false;

		foreach (var cellGameObject in cells)
		{
			var cell = cellGameObject.GetComponent<FriendCell>();
			if (cell != null && cell.MFSCheckBox.gameObject.activeSelf)
			{
				cell.MFSCheckBox.value = select;
				success |= select;
			}
		}

		return success;
	}
}
