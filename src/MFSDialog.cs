/*
 * Drives a friend-picker dialog that lists social friends, lets the player tick them, and sends a
 * request to the ticked ones through WellezoMiSocial. Start either refreshes at once or waits for
 * friend-data notifications. Refresh rebuilds the list through GetFriendsToShow and SetupFriends,
 * while PerformFetch and PopulateCell serve the streaming scroll panel page by page. Selection
 * lives in _state plus _defaultState, which the toggle, select-all and send paths all share. After
 * a send, FBRequestSuccessCallback stamps request times for the friends recorded in
 * _pendingFbInvites, tracks stats and refreshes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZLocalization;
using StreamingScrollPanelListExtension;

public class MFSDialog : MonoBehaviour, ISVStreamingScrollPanel
{
    /// <summary>
    /// Cap on how many friends SetupFriends keeps after shuffling or sorting; later pages are cut
    /// from this trimmed list.
    /// </summary>
    public const int MAX_FRIENDS_DISPLAY_FB = 50;
    public static bool showDebugInfo = false;
    public GameObject FriendCellPrefab;
    public UILabel NoFriendMsg;
    public UIButton SendButton;
    public UILabel SendButtonLabel;
    public UIButton SelectButton;
    public UIInput SearchBar;
    public SVButtonCallDelegate SearchButton;
    public UILabel Title;
    public UILabel Desc;
    public SVStreamingScrollPanelDataManager StreamingScrollPanelDataManager;
    public GameObject SpinnerPrefab;
    public GameObject SpinnerAnchor;
    /// <summary>
    /// Invoked with true and the affected friends after a successful send, or with false and null
    /// on error.
    /// </summary>
    public System.Action<bool, List<Friend>> OnRequestSent;
    /// <summary>
    /// Copied onto each cell in PopulateCell.
    /// </summary>
    public bool EnableFriendContextMenu = true;
    public bool StatCancelOnDestroy = true; // set this to false if you don't want to stat cancel

    protected GameObject _spinner;

    /// <summary>
    /// Friends included in the last send, keyed by UserId; FBRequestSuccessCallback matches
    /// returned ids against these keys and clears the map afterwards.
    /// </summary>
    protected Dictionary<string, Friend> _pendingFbInvites;
    /// <summary>
    /// Selection used for any friend with no entry in _state; SetAllCellsSelected sets it and
    /// empties _state, so a select-all needs no per-friend entries.
    /// </summary>
    protected bool _defaultState;
    /// <summary>
    /// Explicit per-friend checkbox choices keyed by UserId, overriding _defaultState. Example:
    /// with default true, one untick stores only that friend as false and everyone else stays
    /// selected.
    /// </summary>
    protected Dictionary<string, bool> _state;

    protected string _fbTitle = string.Empty;
    protected string _fbMsg = string.Empty;
    protected bool _allSelected;
    protected bool _anySelected;
    protected string _searchString = string.Empty;
    /// <summary>
    /// Passed to cooldown checks, request-time stamps and the cancel stat, and chooses the branch
    /// taken in FBRequestSuccessCallback.
    /// </summary>
    protected SocialManager.RequestType _requestType;
    protected Dictionary<string, string> _fbArgs;

    /// <summary>
    /// When null, SetupFriends shuffles the list instead of sorting it.
    /// </summary>
    protected MFSCustomSorting.CustomSortDelegate _customSortFunction;

    // Tracking object variables.
    protected string _source = "unknown";
    protected string _sourceArgName = String.Empty;
    protected string _sourceArgValue = String.Empty;

    /// <summary>
    /// Drag panel position captured on the first Refresh, used to scroll back to the start on later
    /// refreshes.
    /// </summary>
    private Vector3 _startingDragPanelPosition;
    private bool _firstPopulate = true;

    /// <summary>
    /// The setter keeps the select tab's IsActive as the inverse of this flag, which OnSelectClick
    /// reads to decide whether to select or clear.
    /// </summary>
    protected bool AllSelected
    {
        set
        {
            _allSelected = value;
            if (SelectButton != null)
            {
                SelectButton.GetComponent<SVTab>().IsActive = !_allSelected;
            }
        }
        get
        {
            return _allSelected;
        }
    }

    /// <summary>
    /// The setter enables Send only when the button has a Collider component; otherwise the flag
    /// changes but the button is left alone.
    /// </summary>
    protected bool AnySelected
    {
        set
        {
            _anySelected = value;
            if (SendButton != null &&
                SendButton.GetComponent<Collider>() != null)
            {
                SendButton.isEnabled = _anySelected;
            }
        }
        get
        {
            return _anySelected;
        }
    }

    protected enum FriendType
    {
        All,
        AppUser,
        NonAppUser
    };

    /// <summary>
    /// Chooses which SocialManager dictionary GetFriendsToShow reads; anything other than AppUser
    /// or NonAppUser reads SocialFriends.
    /// </summary>
    protected FriendType friendType = FriendType.All;

    /// <summary>
    /// When false, PopulateCell skips the label naming another game the friend plays.
    /// </summary>
    protected bool _showFriendPlaysGame = true;
    /// <summary>
    /// True until the first PerformFetch, which selects every friend by default.
    /// </summary>
    protected bool _firstFetch = true;

    /// <summary>
    /// These values feed TrackRequestSent as source, argument name and argument value for each
    /// request that goes out.
    /// </summary>
    public void SetupTracking(string source, string argName = "", string argValue = "")
    {
        _source = source;
        _sourceArgName = argName;
        _sourceArgValue = argValue;
    }

    /// <summary>
    /// Creates selection state before anything can toggle cells, starts the spinner, and disables
    /// Send and Select until a list exists.
    /// </summary>
    protected virtual void Start()
    {
        _state = new Dictionary<string, bool>();
        _pendingFbInvites = new Dictionary<string, Friend>();
        SearchButton.OnActivateMethod = (SVButtonCallDelegate d) => { OnInput(); };
        SendButtonLabel.text = ZLoc.T("Dialogs", "MFS_Invite_Friends");

        if (SpinnerPrefab != null)
        {
            _spinner = NGUITools.AddChild(SpinnerAnchor, SpinnerPrefab) as GameObject;
            if (_spinner != null)
            {
                if (_spinner.GetComponent<FadeGroup>() == null)
                {
                    _spinner.AddComponent<FadeGroup>();
                }
                _spinner.SetActive(true);
            }
        }
        SendButton.isEnabled = false;
        SelectButton.isEnabled = false;
        NoFriendMsg.gameObject.SetActive(false);

        // If Facebook friends are still loading, friend blobs are being fetched, or invitable
        // friends haven't arrived, wait for a data notification instead of building an incomplete
        // list.
        if ((WellezoMiSocial.isLoadingFriends.ContainsKey((int)ZDKSNID.Facebook) && WellezoMiSocial.isLoadingFriends[(int)ZDKSNID.Facebook])
            || SocialManager.IsRetrievingFriendBlobs
            || SocialManager.Instance == null
            || !SocialManager.Instance.ReceivedInvitableFriends
            )
        {
            TormeVexNotifications.FriendsDataUpdated += OnFriendsDataUpdated;
            TormeVexNotifications.InvitableFriendsDataUpdated += OnFriendsDataUpdated;
        }
        else
        {
            Refresh();
        }
    }

    /// <summary>
    /// Unsubscribing is harmless even if Start never subscribed. A cancel stat is counted only when
    /// no send happened and StatCancelOnDestroy allows it.
    /// </summary>
    private void OnDestroy()
    {
        TormeVexNotifications.FriendsDataUpdated -= OnFriendsDataUpdated;
        TormeVexNotifications.InvitableFriendsDataUpdated -= OnFriendsDataUpdated;

        if ( StatManager.Instance != null
        && StatCancelOnDestroy
        && !_didSend
        )
        {
            StatManager.Instance.TrackCount( "game_actions", "mfs", _requestType.ToString( ), "cancel", 1 );
        }
    }

    private void OnFriendsDataUpdated()
    {
        OnFriendsDataUpdated(false);
    }
    /// <summary>
    /// Stays subscribed until every readiness condition checked in Start holds, then unsubscribes
    /// so later updates don't rebuild the list, and refreshes once.
    /// </summary>
    private void OnFriendsDataUpdated(bool error)
    {
        if (error)
        {
            NoFriendMsg.gameObject.SetActive(true);
            SendButton.isEnabled = false;
            SelectButton.isEnabled = false;
        }
        else if (!(WellezoMiSocial.isLoadingFriends.ContainsKey((int)ZDKSNID.Facebook) &&
                   WellezoMiSocial.isLoadingFriends[(int)ZDKSNID.Facebook]) &&
                 !SocialManager.IsRetrievingFriendBlobs &&
                 SocialManager.Instance != null &&
                 SocialManager.Instance.ReceivedInvitableFriends)
        {
            TormeVexNotifications.FriendsDataUpdated -= OnFriendsDataUpdated;
            TormeVexNotifications.InvitableFriendsDataUpdated -= OnFriendsDataUpdated;
            Refresh();
        }
    }

    // Updated on input
    protected List<Friend> _friendsToShow;

    /// <summary>
    /// Rebuilds only when the search text actually changed, so repeated search clicks with the same
    /// text keep the current list and scroll position.
    /// </summary>
    private void OnInput()
    {
        if (_searchString != SearchBar.value)
        {
            _searchString = SearchBar.value;
            Refresh();
        }
    }

    private void OnInviteClick()
    {
        SendInvites();
    }

    /// <summary>
    /// Records the one change, then recomputes both flags over the whole shown list, using
    /// _defaultState for untouched friends. With an empty list selectAll stays true and selectAny
    /// false.
    /// </summary>
    private void OnToggleOneFriend(bool isChecked, FriendCell cell)
    {
        Friend f = cell.Friend;
        if (f != null && f.UserId != null)
        {
            _state[f.UserId] = isChecked;
        }
        bool selectAny = false, selectAll = true;
        foreach (Friend friend in _friendsToShow)
        {
            bool friendSelected;
            if (!_state.TryGetValue(friend.UserId, out friendSelected))
            {
                friendSelected = _defaultState;
            }
            selectAny |= friendSelected;
            selectAll &= friendSelected;
        }
        AnySelected = selectAny;
        AllSelected = selectAll;
    }

    /// <summary>
    /// While not all friends are selected the tab is active, so a click selects everyone; once all
    /// are selected, a click clears everyone.
    /// </summary>
    private void OnSelectClick()
    {
        bool select = SelectButton.GetComponent<SVTab>().IsActive;
        SetAllCellsSelected(select);
        AllSelected = select;
        AnySelected = select;
    }

    private void ClearPanel()
    {
        StreamingScrollPanelDataManager.StreamingPanel.Clear(false);
        AnySelected = false;
        AllSelected = false;
    }

    /// <summary>
    /// Unity's overloaded == makes a destroyed component compare equal to null, which catches
    /// callbacks arriving after the dialog is gone. Otherwise it hides the spinner, empties the
    /// panel and both flags, rebuilds the list, then scrolls back to the starting position.
    /// </summary>
    protected void Refresh()
    {
        // we may have gotten deleted in the mean time, so just early out
        if (this == null)
        {
            return;
        }

        if (_spinner != null)
        {
            _spinner.GetComponent<FadeGroup>().Alpha = 0.0f;
        }
        ClearPanel();
        SetupFriends();
        if (_firstPopulate)
        {
            _startingDragPanelPosition = StreamingScrollPanelDataManager.StreamingPanel.DragPanel.transform.localPosition;
            _firstPopulate = false;
        }
        else
        {
            // Moves by the difference to the first recorded position. Example: start y 0, now y
            // 120, so it moves by -120 and lands back at 0.
            StreamingScrollPanelDataManager.StreamingPanel.DragPanel.MoveRelative(_startingDragPanelPosition - StreamingScrollPanelDataManager.StreamingPanel.DragPanel.transform.localPosition);
        }
    }

    /// <summary>
    /// Skips the player's own entry, requires a case-insensitive name match while searching, skips
    /// friends still in cooldown only when not searching, and keeps only those whose SnId equals
    /// the invariant string of 1. While searching, cooldown friends stay in the list and
    /// PopulateCell shows them without a checkbox.
    /// </summary>
    protected virtual List<Friend> GetFriendsToShow()
    {
        List<Friend> friendsToShow = new List<Friend>(0);
        Dictionary<string, Friend> friendsDict;

        if (friendType == FriendType.AppUser)
        {
            friendsDict = SocialManager.Instance.AppUserFriends;
        }
        else if (friendType == FriendType.NonAppUser)
        {
            friendsDict = SocialManager.Instance.InvitableUserFriends;
        }
        else
        {
            friendsDict = SocialManager.Instance.SocialFriends;
        }

        foreach (Friend f in friendsDict.Values)
        {
            if (f.PlayerID == WellezoConvert.ToStringInvariant(SVGameManager.PlayerID))
            {
                // skip yourself
                continue;
            }

            if (_searchString != string.Empty &&
                f.Name.IndexOf(_searchString, StringComparison.OrdinalIgnoreCase) < 0)
            {
                // we were searching, but the friend's name did not match.
                continue;
            }

            if (_searchString == string.Empty &&
                !SocialManager.Instance.IsFriendRequestOutdated(f.ZID, _requestType))
            {
                // not currently searching
                // the friend already received the request, skip.
                continue;
            }

            if (f.SnId == WellezoConvert.ToStringInvariant(1))
            {
                friendsToShow.Add(f);
            }
        }
        return friendsToShow;
    }

    /// <summary>
    /// An empty result hides Select and shows the no-friend message. Otherwise the list is shuffled
    /// or custom-sorted before trimming to MAX_FRIENDS_DISPLAY_FB, so that order decides which
    /// friends survive the cap, and the data manager is reset to refetch.
    /// </summary>
    private void SetupFriends()
    {
        _friendsToShow = GetFriendsToShow();

        if (_friendsToShow.Count == 0)
        {
            NoFriendMsg.gameObject.SetActive(true);
            SendButton.isEnabled = false;
            SelectButton.gameObject.SetActive(false);
        }
        else
        {
            NoFriendMsg.gameObject.SetActive(false);
            SelectButton.gameObject.SetActive(true);
            SelectButton.isEnabled = true;
            if (_customSortFunction == null)
            {
                Shuffle(_friendsToShow);
            }
            else
            {
                _customSortFunction(ref _friendsToShow);
            }
            _friendsToShow = _friendsToShow.GetRangeSafe(0, MAX_FRIENDS_DISPLAY_FB);
            StreamingScrollPanelDataManager.Reset(true);
        }
    }

    /// <summary>
    /// Hands the panel the slice of _friendsToShow at fetchOffset, of up to fetchLimit entries,
    /// boxed to object as the callback expects. Nothing is passed back when the list or the
    /// callback is null.
    /// </summary>
    public void PerformFetch(int fetchOffset, int fetchLimit, SVStreamingScrollPanelDataManager.FetchDataCallback callback)
    {
        if (_friendsToShow != null && callback != null)
        {
            // The first fetch selects everyone by default, which turns Send on. Later refreshes keep
            // whatever selection the player has made.
            if (_firstFetch)
            {
                SetAllCellsSelected(true);
                AllSelected = true;
                AnySelected = true;
                _firstFetch = false;
            }

            var data = _friendsToShow.GetRangeSafe(fetchOffset, fetchLimit);
            callback(fetchOffset, fetchLimit, new List<object>(from f in data select (object)f));
        }
    }

    //Randomize
    public static void Shuffle(List<Friend> list)
    {
        // In-place Fisher-Yates shuffle: walking n down from Count-1, each slot swaps with a
        // random index in 0..n. Example with 3 items: n=2 swaps with one of 0..2, then n=1 swaps
        // with one of 0..1.
        System.Random rng = new System.Random();
        int n = list.Count;
        while (n > 1) {
            n--;
            int k = rng.Next(n + 1);
            Friend value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    /// <summary>
    /// Friends still in cooldown get an unchecked, hidden checkbox and a cooldown label. Others
    /// show their stored or default selection and an optional plays-game label, which the debug
    /// figures replace when showDebugInfo is on.
    /// </summary>
    public void PopulateCell(GameObject cellGameObject, object data)
    {
        Friend friend = (Friend)data;
        FriendCell cell = cellGameObject.GetComponent<FriendCell>();
        if (cell != null && friend != null)
        {
            cell.Setup(friend, FriendCell.State.MFS, 0, !string.IsNullOrEmpty(friend.PlayerID));
            if (!SocialManager.Instance.IsFriendRequestOutdated(friend.ZID, _requestType))
            {
                cell.MFSCheckBox.value = false;
                cell.MFSCheckBox.gameObject.SetActive(false);
                cell.MFSStatusLabel.text = ZLoc.T("Dialogs", "MFS_Friend_InCoolDown");
            }
            else
            {
                bool friendSelected;
                if (!_state.TryGetValue(friend.UserId, out friendSelected))
                {
                    friendSelected = _defaultState;
                }
                cell.MFSCheckBox.value = friendSelected;
                int playsAppCode = friend.GetPlaysAppToShow();

                if (playsAppCode != -1 && _showFriendPlaysGame)
                {
                    string gameName = ZLoc.T("Dialogs", "Game_" + (WellezoApps.AppCode)playsAppCode);
                    cell.MFSStatusLabel.text = ZLoc.T2("Dialogs", "Game_FriendPlays",
                                                        "game", gameName);
                }

                if (MFSDialog.showDebugInfo)
                {
                    cell.MFSStatusLabel.text = string.Format("{0} {1} {2}",
                                                             friend.installLiklihood, friend.churnLiklihood, friend.lastPlayTimeStamp);
                }
            }
            cell.SetupForwardEvents(StreamingScrollPanelDataManager.StreamingPanel.ScrollableHitZone);
            cell.EnableContextMenu = EnableFriendContextMenu;
            // Assigned rather than added, so repopulating a cell replaces its handler instead of
            // stacking another.
            cell.OnToggleCheckbox = new FriendCell.ToggleCheckBoxHandler(OnToggleOneFriend);
        }
    }

    /// <summary>
    /// Returns the UserIds of selected, non-self friends that match the current search, and records
    /// each one in _pendingFbInvites for the success callback.
    /// </summary>
    protected List<string> GetFriendsToSendTo()
    {
        List<string> snUids = new List<string>(0);
        foreach (Friend friend in _friendsToShow)
        {
            bool friendSelected;
            if (!_state.TryGetValue(friend.UserId, out friendSelected))
            {
                friendSelected = _defaultState;
            }
            if (!friendSelected)
            {
                // skip non selected friend.
                continue;
            }
            if (friend.PlayerID == WellezoConvert.ToStringInvariant(SVGameManager.PlayerID))
            {
                // skip yourself
                continue;
            }
            if (_searchString != string.Empty &&
                friend.Name.IndexOf(_searchString, StringComparison.OrdinalIgnoreCase) < 0)
            {
                // we were searching, but the friend's name did not match.
                continue;
            }
            
            if (!string.IsNullOrEmpty(friend.UserId))
            {
                snUids.Add(friend.UserId);
            }
            _pendingFbInvites[friend.UserId] = friend;
            
        }
        return snUids;
    }

    /// <summary>
    /// Collects the selected ids and sends them; the list is returned even when it is empty and
    /// nothing was sent.
    /// </summary>
    protected virtual List<string> SendInvites()
    {
        List<string> snUids = GetFriendsToSendTo();
        SendInvites(snUids);

        return snUids;
    }

    /// <summary>
    /// Set once a request goes out; OnDestroy skips the cancel stat when it is true.
    /// </summary>
    protected bool _didSend = false;

    protected void SendInvites(List<string> snUids)
    {
        // An empty selection sends nothing and leaves _didSend unchanged.
        if (snUids.Count > 0)
        {
            _didSend = true;
            WellezoMiSocial.SendRequestToFriendsWithSnuids(snUids, ZDKSNID.Facebook, _fbTitle, _fbMsg, _fbArgs, FBRequestSuccessCallback, FBRequestErrorCallback);
        }
    }

    /// <summary>
    /// Ignores results that arrive after the dialog is destroyed. For SendSpeedSeed, every numeric
    /// returned id is tracked and every pending friend gets a request time. Otherwise, only
    /// returned ids found in _pendingFbInvites are stamped and tracked, using the snuid for
    /// NonAppUser lists and elsewhere the friend's ZID, falling back to the snuid.
    /// </summary>
    protected void FBRequestSuccessCallback(List<string> snuids)
    {
        if (this == null)
        {
            return;
        }

        List<Friend> friendsAffected = new List<Friend>(0);
        if (_requestType == SocialManager.RequestType.SendSpeedSeed)
        {
            // we requested gifts, can track individually
            foreach (string snuid in snuids)
            {
                long facebookIDInt = 0;
                // Only ids that parse as long are tracked here; others are skipped rather than
                // passed through digit extraction.
                bool validInt = long.TryParse(snuid, out facebookIDInt);
                if (validInt)
                {
                    TrackRequestSent(snuid, _source, _sourceArgName, _sourceArgValue);
                }
            }
            // update last sent time for all pending invitations
            foreach (Friend friend in _pendingFbInvites.Values)
            {
                SocialManager.Instance.SetFriendRequestTime(friend.ZID, _requestType);
                friendsAffected.Add(friend);
            }
        }
        else
        {
            // we requested send more, can update inviation time for each request
            // invitations, track individually
            foreach (string snuid in snuids)
            {
                
                Friend friend;
                if (_pendingFbInvites.TryGetValue(snuid, out friend))
                {
                    string zid = snuid; // Zombie invite, so the id is already a ZID
                    if (friendType != FriendType.NonAppUser) // Not Zombie 50, use zid
                    {
                        zid = friend.ZID ?? snuid; // a friend who doesn't play has only the Facebook id
                    }

                    if (_requestType == SocialManager.RequestType.SendSpeedSeed) // Facebook gifting logic
                    {
                        if (FacebookGiftingManager.Instance.Is3xAvailable(snuid))
                        {
                            _sourceArgValue = "3x_sunshine";
                        }
                        else
                        {
                            _sourceArgValue = "sunshine";
                        }
                    }

					TrackRequestSent(zid, _source, _sourceArgName, _sourceArgValue);
					SocialManager.Instance.SetFriendRequestTime(zid, _requestType);
                    friendsAffected.Add(friend);
                }
            }
        }
        // Pending invites are cleared whatever matched, so the next send starts fresh.
        _pendingFbInvites.Clear();

        // Refreshing lets GetFriendsToShow reapply the cooldown check to the friends just stamped.
        if (friendsAffected.Count > 0)
        {
            Refresh();
        }
        
        if (OnRequestSent != null)
        {
            OnRequestSent(true, friendsAffected);
        }
        
    }

    /// <summary>
    /// Reports failure with a null list; the selection and the shown list are left as they were.
    /// </summary>
    protected void FBRequestErrorCallback()
    {
        if (OnRequestSent != null)
        {
            OnRequestSent(false, null);
        }
    }

    /// <summary>
    /// Tracks one request, with the destination converted to a long. On a format failure it keeps
    /// only the digits, stopping once more than 18 are gathered, and retries with that string when
    /// it differs. Example: "fb_123" becomes "123" and is tracked. An id with no digits gives "",
    /// which fails again but equals itself, so the recursion stops. Other exceptions, such as
    /// overflow, are swallowed.
    /// </summary>
    protected static void TrackRequestSent(string destinationId, string source, string sourceArgName, string sourceArgValue)
    {
        try
        {
            long now = SVTime.CurrentUnix();
            List<long> toInvite = new List<long>(0);
            toInvite.Add(Convert.ToInt64(destinationId));
            StatManager.Instance.TrackMessage(toInvite, "request", "ok", source, sourceArgName, sourceArgValue,
                                              WellezoConvert.ToStringInvariant(now));
        }
        catch (System.FormatException)
        {
            // we didn't get a pure integer id
            string extractedNumber = String.Empty;
            string allowedNumbers = "0123456789";
            foreach (char token in destinationId)
            {
                if (allowedNumbers.Contains(token))
                {
                    extractedNumber += token;
                }
                if (extractedNumber.Length > 18)
                {
                    // we off to the races
                    break;
                }
            }
            if (extractedNumber != destinationId)
            {
                TrackRequestSent(extractedNumber, source, sourceArgName, sourceArgValue);
            }
        }
        catch (System.Exception)
        {
            // no known exceptions at time of writing. Don't break the normal flow due to a tracking issue.
        }
    }

    private void SelectAll()
    {
        SetAllCellsSelected(true);
    }
    
    private void UnSelectAll()
    {
        SetAllCellsSelected(false);
    }

    /// <summary>
    /// Sets the default for every friend, drops individual overrides, and updates only the cells
    /// currently visible; off-screen cells pick up the new default when PopulateCell fills them.
    /// Does nothing before the first list is built.
    /// </summary>
    private void SetAllCellsSelected(bool select)
    {
        if (_friendsToShow == null)
        {
            return;
        }
        _defaultState = select;
        _state.Clear();
        List<GameObject> cellObjects = StreamingScrollPanelDataManager.StreamingPanel.GetVisibleCells();

        foreach (GameObject gameObject in cellObjects)
        {
            FriendCell cell = gameObject.GetComponent<FriendCell>();
            if (cell != null)
            {
                cell.MFSCheckBox.value = select;
            }
        }
    }
}
