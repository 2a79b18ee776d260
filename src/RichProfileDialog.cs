/*
 * Backs a profile dialog for one player, either a friend or the local player, exposing bindable
 * properties drawn mostly from the Friend model plus the social, alliance, visit and league
 * managers. Open resolves a player and calls Initialize, which stores the Friend and either takes
 * a supplied AllianceInfo or requests one from the server. SetAlliance fills the alliance fields
 * and refreshes bindings when that data arrives. Actions such as liking, inviting, removing and
 * visiting call into the graph, blob and visit managers and refresh bindings or show toasts from
 * their callbacks. Most properties read _friend, so Initialize must have set it before they are
 * bound.
 */
using System;
using Legacy.Wellezo.Dravalin.ZLocalization;

using Wellezo.Dravalin.Services.Graph;

public class RichProfileDialog : ViewModelBase
{
	public enum LastSeenTime
	{
		Unknown, Today, Yesterday, Week, Month, Year
	}

	private GraphFriend _connection;
	private Friend _friend;
	/// <summary>
	/// Set while a server alliance fetch is pending and cleared by SetAlliance; IsLoadingBeachClub
	/// combines it with a null _alliance.
	/// </summary>
	private bool _isLoadingAlliance;

	/// <summary>
	/// Duration passed to each toast shown by the invite and remove actions.
	/// </summary>
	public float ToastTimeout = 1.0f;
	public const string InviteSuccessKey	=	"InviteFriendsDialog_Success";
	public const string InviteFailKey	=	"InviteFriendsDialog_Fail";
	public const string RemoveSuccessKey	=	"RichProfile_RemoveFriend_Success";
	public const string RemoveFailKey	=	"RichProfile_RemoveFriend_Fail";
	public const string BG_SPRITE_ID	=	"square_4x4";

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);

		// Proceeds only when the first model is a Friend or is null; any other type stops after
		// the base initialization.
		if (models.Length < 1 || (!(models[0] is Friend) && models[0] != null))
		{
			return;
		}

		_friend = models[0] as Friend;

		// A non-null second model is taken as the alliance directly. Open passes null here, so
		// dialogs opened through it take the fetch branch when the friend has a guild id.
		if (models.Length > 1 && models[1] != null)
		{
			SetAlliance(models[1] as AllianceInfo);
		}
		else if (HasBeachClub)
		{
			_isLoadingAlliance = true;
			// SetAlliance runs as the callback of the cached fetch; until it does,
			// IsLoadingBeachClub reports true.
			AllianceInfo.GetInfoFromServerCached(_friend.GuildId, SetAlliance);
		}

		GraphManager.RaiseFriendableInteraction(_friend.PlayerID, GraphManager.FriendReason.VIEWED_PROFILE, null);
	}

	/// <summary>
	/// Stores the alliance and finds the friend's member entry by matching PlayerID so IsLeader can
	/// read it; with duplicate ids the last match wins. A null alliance or member list leaves
	/// _allianceMemberInfo as it was, and in both cases the loading flag is cleared and bindings
	/// are refreshed.
	/// </summary>
	private void SetAlliance(AllianceInfo alliance)
	{
		if (this != null)
		{
			_alliance = alliance;
			if (_alliance != null && _alliance.Members != null)
			{
				for (int i = 0; i < alliance.Members.Count; i++)
				{
					if (alliance.Members[i].Id == _friend.PlayerID)
					{
						_allianceMemberInfo = alliance.Members[i];
					}
				}
			}
			_isLoadingAlliance = false;
			NotifyAllPropertiesChanged();
		}
	}

	public static void Open(Friend friend)
	{
		if (friend == null)
		{
			return;
		}

		RichProfileDialog dialog = SVUIManager.Instance.OpenCustomDialog<RichProfileDialog>();
		if (dialog != null)
		{
			// The params array here is {friend, null}, so models.Length is 2 but the null second
			// entry sends Initialize down the fetch path.
			dialog.Initialize(null, friend, null);
		}
	}

	public static void Open(string friendPid)
	{
		if (SVExtensions.IsNullOrEmpty(friendPid))
		{
			return;
		}

		Friend friend = null;
		// The local player's own id maps to the SocialManager's self-as-friend model; any other id
		// is looked up, and a null lookup result is dropped by Open(Friend).
		if (friendPid == SVGameManager.PlayerIDString)
		{
			friend = SocialManager.Instance.PlayerAsFriend;
		}
		else
		{
			friend = SocialManager.Instance.GetFriendByPID(friendPid, false);
		}
		Open(friend);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	public bool GraphServiceAvailable {
		get {
			return GraphManager.CheckGraphServiceAvailable();
		}
	}

	public void AddLike()
	{
		FriendAppendBlobManager blobManager = FriendAppendBlobManager.Instance;
		if (blobManager != null)
		{
			blobManager.LikePlayer(_friend.PlayerID, delegate()
			{
				if (this != null)
				{
					NotifyAllPropertiesChanged();
				}
			});
		}
	}

	public void Unlike()
	{
		FriendAppendBlobManager blobManager = FriendAppendBlobManager.Instance;
		if (blobManager != null)
		{
			blobManager.UnlikePlayer(_friend.PlayerID, delegate()
			{
				if (this != null)
				{
					NotifyAllPropertiesChanged();
				}
			});
		}
	}

	/// <summary>
	/// For the local player the button is enabled only while visiting, where it means going home.
	/// For another player it is disabled while already visiting that same neighbor. Example:
	/// viewing player 42 while visiting neighbor 42 disables it.
	/// </summary>
	public bool DisableButton {
		get {
			bool disable = false;
			if (IsSelf)
			{
				disable = !IsVisiting;
			}
			else if (IsVisiting)
			{
				disable = Convert.ToInt64(_friend.PlayerID) == NeighborVisitManager.NeighborPlayerID;
			}
			return disable;
		}
	}

	public bool IsVisiting {
		get {
			return SVGameManager.VisitMode;
		}
	}

	/// <summary>
	/// Mirrors DisableButton: self while visiting goes home, and every other case visits the
	/// friend's island.
	/// </summary>
	public void HandleButtonClick()
	{
		if (IsVisiting && IsSelf)
		{
			GoHome();
		}
		else
		{
			VisitIsland();
		}
	}

	public void VisitIsland()
	{
		SVUIManager.Instance.CloseAllDialogs();
		NeighborVisitManager.Instance.DelayedVisit(_friend, "social_center");
	}

	public void GoHome()
	{
		if (!NeighborVisitManager.VisitsAllowed())
		{
			return;
		}

		SVGameStateManager gameStateManager = SVGameStateManager.Instance;
		// Only pops the state when the visit state is on top; from any other state the call does
		// nothing.
		if (gameStateManager != null && gameStateManager.CurrentState() == VisitState.Instance)
		{
			SVUIManager.Instance.CloseAllDialogs();
			gameStateManager.PopGameState();
		}
	}

	public void SendFriendRequest()
	{
		if (GraphManager.VerifyAbleToSendInvites(null, string.Empty, string.Empty))
		{
			// IsInviting stays true until the invite callback runs, and IsFriendOrInvited counts
			// it, so the bindings refreshed here treat the player as pending.
			IsInviting = true;
			NotifyAllPropertiesChanged();
			GraphManager.Instance.Invites.SendFriendInvite(_friend.PlayerID, delegate(bool success, SendInviteResult result)
			{
				IsInviting = false;
				if (success)
				{
					ToasterHelper.ShowInfoToaster(ZLoc.T("Dialogs", InviteSuccessKey, null), ToastTimeout);
				}
				else
				{
					ToasterHelper.ShowInfoToaster(ZLoc.T("Dialogs", InviteFailKey, null), ToastTimeout);
				}
			});
		}
	}

	public void ConfirmDeleteFriend()
	{
		// Callbacks follow the order of the button labels, so Yes removes the friend and No only
		// closes the prompt.
		SVGenericMultifunctionDialog mfd = SVGenericMultifunctionDialog.OpenLocalizedWithRedButton("SocialCenter_RemoveConfirm_Title", "SocialCenter_RemoveConfirm_Description", new string[] { "Yes", "No" });
		mfd.SetButtonCallbacks(new Action[]
		{
			delegate() { DeleteFriend(mfd); },
			delegate() { mfd.Close(); }
		});
	}

	/// <summary>
	/// Closes the confirmation, then closes the profile dialog right after issuing the request
	/// without waiting for the result; the toast in the callback reports success or failure
	/// afterwards.
	/// </summary>
	public void DeleteFriend(SVGenericMultifunctionDialog mfd)
	{
		mfd.Close();
		IsInviting = true;
		GraphManager.Instance.Friends.DeleteFriend(_friend.PlayerID, delegate(bool success)
		{
			IsInviting = false;
			if (success)
			{
				ToasterHelper.ShowInfoToaster(ZLoc.T("Dialogs", RemoveSuccessKey, null), ToastTimeout);
			}
			else
			{
				ToasterHelper.ShowInfoToaster(ZLoc.T("Dialogs", RemoveFailKey, null), ToastTimeout);
			}
		});
		SVUIManager.Instance.CloseDialog(gameObject, false);
	}

	public bool IsInviting	{get; private set;}
	public bool Liked	{	get { return	(SocialManager.Instance != null?SocialManager.Instance.IsLiked(_friend.PlayerID):false);}}
	public string Name { get {return _friend.FarmName;}}
	public string ActualName { get {
		if (IsSelf)
		{
			string _actualName = SocialManager.Instance.PlayerName;
			if (string.IsNullOrEmpty(_actualName))
			{
				// Falls back to a localized "Me" when the player has no name set.
				_actualName = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T("Dialogs", "Me");
			}
			return _actualName;
		}
		// Other players show their context-sensitive name only when it exists and differs from
		// FarmName, so the same name is not shown twice; otherwise the result is empty.
		return (_friend.HasName && _friend.FarmName != _friend.ContextSensitiveName?_friend.ContextSensitiveName:string.Empty);}}
	public string ProfileIcon {get {return _friend.Picture;}}
	
	public Friend Friend	{	get { return _friend;	}}
	public bool IsAlreadyFriend {get { return GraphManager.Instance.IsAlreadyFriend(_friend.PlayerID) && !IsSelf;}} 
	/// <summary>
	/// True when any of these holds: already friends, an invite sent or received, an invite in
	/// flight, viewing oneself, or the local player at the friend limit.
	/// </summary>
	public bool IsFriendOrInvited {get {return IsAlreadyFriend || GraphManager.Instance.Invites.SentInviteTo(_friend.PlayerID) || GraphManager.Instance.Invites.HasInviteFrom(_friend.PlayerID) || IsInviting || IsSelf || GraphManager.IsAtFriendMax();}}
	/// <summary>
	/// Compares PlayerID after converting the string to a 64-bit number, whereas CanEditAvatar
	/// compares the string form of the local id.
	/// </summary>
	public bool IsSelf { get { return Convert.ToInt64(_friend.PlayerID) == SVGameManager.PlayerID;}}

	public bool NeedsHelp {
		get {
			bool didHelpMyself = false;
			// The out flag from the help manager is not used; only the badging decision is
			// returned.
			bool result = SocialHelpManager.Instance.ShouldShowBadgingForPlayer(_friend, out didHelpMyself);
			return result;
		}
	}

	public string BeachClubName {
		get {
			return	_alliance != null?_alliance.Name:string.Empty;
		}
	}

	AllianceInfo _alliance;
	AllianceMemberInfo _allianceMemberInfo;

	public bool IsLeader {
		get {
			return _allianceMemberInfo != null && _allianceMemberInfo.IsLeader;
		}
	}
	
	public string BeachClubIcon {
		get {
			return	_alliance != null?_alliance.BannerIcon:string.Empty;
		}
	}

	public bool HasBeachClub {
		get {
			return	 !string.IsNullOrEmpty(_friend.GuildId);
		}
	}

	/// <summary>
	/// True only while a fetch started by Initialize is pending and no alliance has arrived yet.
	/// </summary>
	public bool IsLoadingBeachClub
	{
		get {
			return _alliance == null && _isLoadingAlliance;
		}
	}

	public bool IsBeachClubLoaded
	{
		get {
			return _alliance != null;
		}
	}

	public bool CanVisitBeachClub
	{
		get {
			// Requires not visiting, a guild id on the friend, and no alliance dialog already
			// waiting for info to open.
			return	!SVGameManager.VisitMode && HasBeachClub && !AllianceV2ManagerDialog.WaitingForInfoToOpen;
		}
	}
	
	public void VisitBeachClub() {
		if (CanVisitBeachClub)
		{
			AllianceManager.OpenManagerOrLockedDialog(false, _friend.GuildId);
		}
	}

	public bool CanEditAvatar	{
		get {
			// Only the local player's own profile can edit the avatar, and only while the avatar
			// feature is active.
			if (_friend != null && _friend.PlayerID == SVGameManager.PlayerID.ToString())
			{
				return AvatarManager.Instance.IsFeatureActive;
			}

			return false;
		}
	}

	public void EditAvatar()
	{
		// Without connectivity the dialogs stay open and a toaster is shown instead.
		if (SocialManager.FastConnectivityCheck())
		{
			SVUIManager.Instance.CloseAllDialogs();
			AvatarCustomizationViewModel model = SVUIManager.Instance.OpenCustomDialog<AvatarCustomizationViewModel>();
			if (model != null)
			{
				model.Initialize(null);
			}
		}
		else
		{
			ToasterHelper.WaitAndShowMDSToaster();
		}
	}

	public int Level {
		get {
			return	_friend.Level;
		}
	}

	public int Likes {
		get {
			return	_friend.NumLikes;
		}
	}
	public int CurrentResortRating {
		get {
			return	_friend.WCCurrent;
		}
	}
	public int AverageResortRating {
		get {
			return	_friend.WCAverage;
		}
	}
	public int MaxResortRating {
		get {
			return	_friend.WCMax;
		}
	}
	public bool canSurfaceTournament {
		get {
			// With no current weekly challenge context or no tournament in it, the feature is not
			// surfaced.
			WeeklyChallengeEventV2Manager.EventContext context = WeeklyChallengeEventV2Manager.GetCurrentContext();
			if (context != null && context != null && context.Tournament != null)
			{
				return context.Tournament.CanSurfaceFeature;
			}
			return false;
		}
	}
	public int TournamentGold {
		get {
			return	_friend.WCFirst;
		}
	}
	public int TournamentSilver {
		get {
			return	_friend.WCSecond;
		}
	}
	public int TournamentBronze {
		get {
			return	_friend.WCThird;
		}
	}

	public int WCTier1 {
		get {
			return	_friend.WCTier1;
		}
	}

	public int WCTier2 {
		get {
			return	_friend.WCTier2 ;
		}
	}

	public int WCTier3 {
		get {
			return	_friend.WCTier3;
		}
	}

	
	public int Achievements {
		get {
			return	_friend.AchievementsEarned;
		}
	}
	public int GuestsSent {
		get {
			return	_friend.GuestsSent;
		}
	}
	public int HelicopterHelps {
		get {
			return	_friend.HelpsSent;
		}
	}
	public int CoinsPerDay {
		get {
			return	(int)_friend.CoinsPerDay;
		}
	}
	public int XPPerDay {
		get {
			return	(int)_friend.XPPerDay;
		}
	}
	public int CraftsPerDay {
		get {
			return	(int)_friend.CraftsPerDay;
		}
	}
	public int DailyRequestStreak {
		get {
			return	_friend.DQStreak;
		}
	}

	/// <summary>
	/// A zero or negative timestamp counts as never seen; ShowStatusLabel also hides the label on
	/// the player's own profile.
	/// </summary>
	public bool HasLastSeen {
		get {
			return	_friend.LastSeenTimestamp > 0;
		}
	}

	public bool ShowStatusLabel {
		get {
			return	HasLastSeen && !IsSelf;
		}
	}

	/// <summary>
	/// Buckets seconds since last seen by strict upper bounds tested in order. Example: 100000
	/// seconds fails the first bound of 86400 and passes 172800, giving Yesterday. A difference at
	/// or beyond the last bound gives Unknown, and a timestamp ahead of the current time gives a
	/// negative difference and so Today.
	/// </summary>
	public LastSeenTime LastSeen {
		get {
			long lastSeenSeconds = SVTime.CurrentUnix() - _friend.LastSeenTimestamp;
			if (lastSeenSeconds < 86400)
			{
				return LastSeenTime.Today;
			}
			if (lastSeenSeconds < 172800)
			{
				return LastSeenTime.Yesterday;
			}
			if (lastSeenSeconds < 604800)
			{
				return LastSeenTime.Week;
			}
			if (lastSeenSeconds < 2592000)
			{
				return LastSeenTime.Month;
			}
			if (lastSeenSeconds < 31449600)
			{
				return LastSeenTime.Year;
			}
			return LastSeenTime.Unknown;
		}
	}

	/// <summary>
	/// Cache for getCurrentLeague; a null lookup result is not cached, so the lookup repeats on
	/// each access until a league is found.
	/// </summary>
	ProtoRealLeague _currentLeague = null;
	/// <summary>
	/// The local player's league comes from the leaderboard manager and another player's from the
	/// data table by WCLeagueId; an empty id leaves it null.
	/// </summary>
	ProtoRealLeague getCurrentLeague {
		get {
			if(_currentLeague == null)
			{
				if(IsSelf)
				{
					_currentLeague = LeaderboardManager.GetCurrentLeague() as ProtoRealLeague;
				}
				else if(!String.IsNullOrEmpty(_friend.WCLeagueId))
				{
					_currentLeague = PelneVexDatabase.GetDataByTypeAndId<ProtoRealLeague>(_friend.WCLeagueId);
				}
			}
			return	_currentLeague;
		}
	}

	public bool canSurfaceLeagues {
		get {
			return getCurrentLeague != null;
		}
	}
	public string getCurrentLeagueIcon {
		get {
			ProtoRealLeague league = getCurrentLeague;
			if(league != null)
			{
				return	league.leagueIcon;
			}
			return string.Empty;
		}
	}
	public bool doesCurrentLeagueHaveNumber {
		get {
			ProtoRealLeague league = getCurrentLeague;
			if(league != null)
			{
				return	league.leagueLevel > 0;
			}
			return false;
		}
	}
	public string getCurrentLeagueNumber {
		get {
			ProtoRealLeague league = getCurrentLeague;
			if(league != null)
			{
				return	league.GetLeagueNumber();
			}
			return string.Empty;
		}
	}
	public string getCurrentLeagueName {
		get {
			ProtoRealLeague league = getCurrentLeague;
			if(league != null)
			{
				return	league.GetLeagueName();
			}
			return string.Empty;
		}
	}
	
	/// <summary>
	/// Not cached. Resolves the highest league the same way as the current one but by
	/// WCMaxLeagueId, and falls back to the current league, so the max display is filled whenever a
	/// current league exists.
	/// </summary>
	ProtoRealLeague getMaxLeague {
		get {			
			ProtoRealLeague maxLeague = null;
			if(IsSelf)
			{
				maxLeague = LeaderboardManager.GetMaxLeague() as ProtoRealLeague;
			}
			else if(!String.IsNullOrEmpty(_friend.WCMaxLeagueId))
			{
				maxLeague = PelneVexDatabase.GetDataByTypeAndId<ProtoRealLeague>(_friend.WCMaxLeagueId);
			}
			if(maxLeague == null)
			{
				maxLeague = getCurrentLeague;
			}

			return maxLeague;
		}
	}
	public string getMaxLeagueIcon {
		get {
			ProtoRealLeague league = getMaxLeague;
			if(league != null)
			{
				return	league.leagueIcon;
			}
			return string.Empty;
		}
	}
	public bool doesMaxLeagueHaveNumber {
		get {
			ProtoRealLeague league = getMaxLeague;
			if(league != null)
			{
				return	league.leagueLevel > 0;
			}
			return false;
		}
	}
	public string getMaxLeagueNumber {
		get {
			ProtoRealLeague league = getMaxLeague;
			if(league != null)
			{
				return	league.GetLeagueNumber();
			}
			return string.Empty;
		}
	}
	public string getMaxLeagueName {
		get {
			ProtoRealLeague league = getMaxLeague;
			if(league != null)
			{
				return	league.GetLeagueName();
			}
			return string.Empty;
		}
	}

	/// <summary>
	/// Decided from the max league, so a player who has since left Diamond still counts.
	/// </summary>
	public bool hasReachedDiamond {
		get {
			ProtoRealLeague league = getMaxLeague;
			if(league != null)
			{
				return  league.leagueCategory == LeagueCategory.Diamond;
			}
			return	false;
		}
	}
	public int getWeeksDiamond {
		get {
			int weeksDiamond = 0;
			if(IsSelf)
			{
				weeksDiamond = LeaderboardManager.GetWeeksDiamond();
			}
			else
			{
				weeksDiamond = _friend.WCWeeksDiamond;
			}
			
			// A zero count is raised to 1 when the current league is Diamond, so a player
			// currently in Diamond with no recorded weeks shows 1.
			if(weeksDiamond == 0)
			{
				ProtoRealLeague league = getCurrentLeague;
				if(league != null && league.leagueCategory == LeagueCategory.Diamond)
				{
					weeksDiamond = 1;
				}
			}
			
			return weeksDiamond;
		}
	}
}
