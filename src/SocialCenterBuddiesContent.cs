/*
 * Drives the buddies tab of the social center, exposing the friend list, its sort type and the
 * invite options as bindable properties. Initialize restores the last sort type from
 * SocialCenterCacheManager and subscribes to tab-change and friends-list events, which OnDestroy
 * removes again; Start initializes only if no parent already did. The friend list itself lives in
 * the cache manager: this class reads it, asks the manager to re-sort it as the sort button
 * cycles, and refreshes all bindings when the manager reports an update.
 */
using UnityEngine;
using Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZLocalization;

// ------
// the content-area for the Social Center's buddies dialog
// ------

public class SocialCenterBuddiesContent : ViewModelBase
{

	/// <summary>
	/// Hides the base member of the same name and is excluded from serialization; it is set only
	/// when Initialize receives a SocialCenterDialog parent.
	/// </summary>
	[System.NonSerialized]
	new public SocialCenterDialog dialog;
	
	// sorting flags
	SocialCenterCacheManager.FriendSortType _currentSort;

	// localization defines
	private const string NOFRIENDS_LOC_KEY_FB	= "SocialCenter_NoFriendsFB";
	private const string NOFRIENDS_LOC_KEY_NO_FB	= "SocialCenter_NoFriendsNoFB";
	
	#region Setup & initialization ===============================================================
	// ------
	// setup and default initialization
	// ------
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);

		// A parent of another type yields null through the as cast, while a null parent leaves the
		// field unchanged.
		if (parent != null)
		{
			dialog = parent as SocialCenterDialog;
		}

		// restore the last sort type
		_currentSort = SocialCenterCacheManager.Instance.LastSortType;
		
		// subscribe to dialog tab change event
		SocialCenterDialog.SocialCenterDialogTabChange += OnMainDialogTabChange;

		SocialCenterCacheManager.OnFriendsListUpdated += SocialCenterCacheManager_OnFriendsListUpdated;
	}

	/// <summary>
	/// When no parent has initialized this content, Initialize runs here without a parent, so
	/// dialog stays unset.
	/// </summary>
	void Start() {
		if (!IsInitialized)
		{
			Initialize(null);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		SocialCenterCacheManager.OnFriendsListUpdated -= SocialCenterCacheManager_OnFriendsListUpdated;
		
		// remove dialog tab change event
		SocialCenterDialog.SocialCenterDialogTabChange -= OnMainDialogTabChange;
	}
	
	
	// ******************************************
	// Event when changing tab on main dialog
	// ******************************************
	private void OnMainDialogTabChange(string previousTab)
	{
		// The argument is the tab being left, so friends are marked as seen once the user moves
		// away from the buddies tab.
		if(previousTab == "beach_buddies" && SocialManager.Instance != null)
		{
			SocialCenterCacheManager.Instance.MarkAppFriendsAsSeen();
		}
	}
	#endregion
	
	#region Dialog computation functions =========================================================

	// ******************************************
	// force refresh on friends list updated
	// ******************************************
	private void SocialCenterCacheManager_OnFriendsListUpdated()
	{
		NotifyAllPropertiesChanged();
	}
	
	// ******************************************
	// update sort order based on passed flag
	// ******************************************
	void UpdateSorting(SocialCenterCacheManager.FriendSortType newSort, bool force = false)
	{
		// if new sort type does not match current one, resort
		if (newSort != _currentSort || force)
		{
			// make sure to save to cache as well
			SocialCenterCacheManager.Instance.SortAppFriends(newSort);
			
			// update last sorting type
			_currentSort = newSort;
		}
	}
 	#endregion
	
	#region Button calls ==========================================================================
	// ******************************************
	// bring up screen to find more friends
	// ******************************************	

	public void InviteFriends()
	{
		// Three routes in priority order: the invites v2 experiment, which records a timestamp as
		// a tuning value before its dialog opens; the graph service invite dialog when the service
		// is reachable; otherwise the install-invite message dialog.
		if (Invitesv2Manager.Instance.Invitesv2ExperimentIsOn)
		{
			TuningManager.Instance.SetTuningTimestamp("LastInvitesV2Interaction", SVTime.CurrentUnix());
			Invitesv2_InviteFriendsDialogViewModel inviteFriendsDialog = SVUIManager.Instance.OpenCustomDialog<Invitesv2_InviteFriendsDialogViewModel>();
			inviteFriendsDialog.Initialize(this);
		}
		else if(GraphManager.Instance != null && GraphManager.CheckGraphServiceAvailable())
		{
			SocialCenterInviteFriendsViewModel viewModel = SVUIManager.Instance.OpenCustomDialog<SocialCenterInviteFriendsViewModel>();
			if (viewModel != null)
			{
				viewModel.Initialize(this, null);
			}
		}
		else
		{
			ShowFBInviteMFS();
		}
	}

	public void ShowFBInviteMFS() {
		MFSMainDialog.ShowInstallInviteMFS("invite", "social_center", string.Empty, "Invite", SocialManager.RequestType.Invite);
	}
	
	// ******************************************
	// flip through sorting types
	// ******************************************	
	public void ChangeSortType()
	{
		// Cycles ResortRating, Level, HelicopterHelps and back. Any other current type stays as it
		// is, so UpdateSorting sees no change and skips re-sorting, though bindings are still
		// refreshed.
		SocialCenterCacheManager.FriendSortType nextSort = _currentSort;

		switch(_currentSort)
		{
		case SocialCenterCacheManager.FriendSortType.ResortRating:
			nextSort = SocialCenterCacheManager.FriendSortType.Level;
			break;
		case SocialCenterCacheManager.FriendSortType.Level:
			nextSort = SocialCenterCacheManager.FriendSortType.HelicopterHelps;
			break;
		case SocialCenterCacheManager.FriendSortType.HelicopterHelps:
			nextSort = SocialCenterCacheManager.FriendSortType.ResortRating;
			break;
		}
		
		UpdateSorting(nextSort);
		
		NotifyAllPropertiesChanged();
	}
 #endregion
	
	#region Data ==================================================================================

	// current sorting type
	public SocialCenterCacheManager.FriendSortType CurrentSortType
	{
		get { return _currentSort; }
	}

	public GraphFriend[] Friends
	{
		get
		{
			// Returns null while loading; otherwise ToArray hands out a new array rather than the
			// cache manager's list.
			if (!IsLoadingFriends && SocialCenterCacheManager.Instance.FriendsToDisplay != null)
			{
				return SocialCenterCacheManager.Instance.FriendsToDisplay.ToArray();
			}
			return null;
		}
	}

	public bool HasFriends 
	{
		get { return (SocialCenterCacheManager.Instance.FriendsToDisplay != null?SocialCenterCacheManager.Instance.FriendsToDisplay.Count > 0:false); }
	}

	public bool IsLoadingFriends
	{
		get
		{
			// Loading is reported only when the graph service or a Facebook login supplies
			// friends; without either it is never loading.
			if (GraphManager.ShouldUseGraphService() || SocialManager.IsFacebookAuthenticated)
			{
				return !SocialCenterCacheManager.Instance.AreFriendsLoaded();
			}
			return false;
		}
	}
	
	public bool ShowLoadingSpinner
	{
		// The spinner shows only while loading with nothing displayed yet, so cached friends stay
		// visible during a reload.
		get { return IsLoadingFriends && !HasFriends; }
	}

	public bool InvitesV2Available
	{
		get { return Invitesv2Manager.Instance != null && Invitesv2Manager.Instance.Invitesv2ExperimentIsOn; }
	}
	
	public string GetNoFriendsLocKey {
		get {
			return SocialManager.IsFacebookAuthenticated ? NOFRIENDS_LOC_KEY_FB : NOFRIENDS_LOC_KEY_NO_FB;
		}
	}
	
	public bool IsFacebookConnected
	{
		get { return SocialManager.IsFacebookAuthenticated; }
	}

	public int GetInviteRewardAmount
	{
		get { return Invitesv2Manager.Instance.GetInviteThanksLootAmount; }
	}

	public string GetFriendCount {
		get {
			// Formatted culture-invariantly, so the digits do not change with the device locale.
			return WellezoConvert.ToStringInvariant(GraphManager.Instance.Friends.GetNumFriends());
		}
	}
	
	public string GetFriendCapacity {
		get {
			return WellezoConvert.ToStringInvariant(GraphManager.MaxNumFriends);
		}
	}

	#endregion
}
