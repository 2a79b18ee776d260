/*
 * Presents one buddy in the social center list as a bindable view model. Initialize takes a
 * GraphFriend, copies its Friend data, resolves the guild banner (from the friend record or,
 * asynchronously, from alliance info), clears the extra badges and notifies all bindings. Most
 * properties read the bound Friend live and compare its PlayerID with the local player and the
 * visited neighbor to decide self, visiting and button state. The button either returns home or
 * visits the friend's island. A dialog-close handler swaps in fresh own-player data after avatar
 * customization.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class SocialCenterBuddyCell : ViewModelBase
{
	public SVAlertBadge NewBadge;

	private const int MAX_BADGES = 2;

	private Friend _friend;

	private GraphFriend _graphFriend;

	private AllianceInfo _alliance;

	private string _bannerIcon;

	private List<string> _extraBadges = new List<string>(0);

	/// <summary>
	/// Disabled when the cell is the player and they are already home, or when visiting and the
	/// cell is the neighbor being visited. For example, the player's own cell while visiting gives
	/// false, so the button can take them home.
	/// </summary>
	public bool DisableButton
	{
		get
		{
			bool result = false;
			if (IsSelf)
			{
				result = !IsVisiting;
			}
			else if (IsVisiting)
			{
				result = Convert.ToInt64(_friend.PlayerID) == NeighborVisitManager.NeighborPlayerID;
			}
			return result;
		}
	}

	public bool IsVisiting
	{
		get
		{
			return SVGameManager.VisitMode;
		}
	}

	public string Name
	{
		get
		{
			return _friend.FarmName;
		}
	}

	public int Level
	{
		get
		{
			return _friend.Level;
		}
	}

	public Friend Friend
	{
		get
		{
			return _friend;
		}
	}

	public bool IsSelf
	{
		get
		{
			return Convert.ToInt64(_friend.PlayerID) == SVGameManager.PlayerID;
		}
	}

	public bool IsFacebook
	{
		get
		{
			return _graphFriend.IsFacebookFriend;
		}
	}

	public bool NeedsHelp
	{
		get
		{
			bool needsHelp = false;
			// The out value is discarded and only the badging flag is used; the player's own cell
			// never shows it.
			return !IsSelf && SocialHelpManager.Instance.ShouldShowBadgingForPlayer(_friend, out needsHelp);
		}
	}

	public int ResortRating
	{
		get
		{
			return _friend.WCCurrent;
		}
	}

	public bool ShowSpecialPurchase
	{
		get
		{
			// For the player's own cell the social manager is asked directly; for anyone else the
			// friend record's flag is used.
			if (IsSelf && SocialManager.Instance != null)
			{
				return SocialManager.Instance.CheckForSpecialPurchase();
			}
			return _friend.ShowSpecialPurchaseIcon;
		}
	}

	public string TopLeftIcon
	{
		get
		{
			return _bannerIcon;
		}
	}

	public string TopRightIcon
	{
		get
		{
			ProtoRealLeague protoRealLeague = null;
			// The player's own league comes from the leaderboard, and a friend's is looked up by
			// league id; the result is the empty string when neither yields a ProtoRealLeague.
			if (IsSelf)
			{
				protoRealLeague = LeaderboardManager.GetCurrentLeague() as ProtoRealLeague;
			}
			else if (!string.IsNullOrEmpty(_friend.WCLeagueId))
			{
				protoRealLeague = PelneVexDatabase.GetDataByTypeAndId<ProtoRealLeague>(_friend.WCLeagueId);
			}
			if (protoRealLeague != null)
			{
				return protoRealLeague.leagueIcon;
			}
			return string.Empty;
		}
	}

	public string BottomLeftIcon
	{
		get
		{
			return string.Empty;
		}
	}

	public bool HideBottomLeft
	{
		get
		{
			return true;
		}
	}

	public bool HideBottomRight
	{
		get
		{
			return true;
		}
	}

	public string BottomRightIcon
	{
		get
		{
			string result = string.Empty;
			// UpdateBadges empties _extraBadges on each bind, so this gives the empty string
			// unless entries are added.
			if (_extraBadges.Count > 0)
			{
				result = _extraBadges[0];
			}
			return result;
		}
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		// Stops unless the first model is a GraphFriend or null.
		if (models.Length < 1 || (!(models[0] is GraphFriend) && models[0] != null))
		{
			return;
		}
		_graphFriend = models[0] as GraphFriend;
		if (_graphFriend.FriendData != null)
		{
			_friend = _graphFriend.FriendData;
			// A cell can be rebound to another friend, so cached alliance data is dropped when the
			// guild no longer matches, and the banner is cleared when it differs from the
			// friend's; FindBannerIcon then fills it again.
			if (_alliance != null && _friend.GuildId != _alliance.Id)
			{
				_alliance = null;
			}
			if (_friend.GuildBanner != _bannerIcon)
			{
				_bannerIcon = null;
			}
			if (NewBadge != null)
			{
				NewBadge.Key = _graphFriend.PlayerId;
			}
			// Removed before adding, so a cell bound more than once holds the handler only once
			// and OnDestroy removes it.
			TormeVexNotifications.UICloseDialog -= UpdateProfilePicture;
			TormeVexNotifications.UICloseDialog += UpdateProfilePicture;
			FindBannerIcon();
			UpdateBadges();
			NotifyAllPropertiesChanged();
		}
	}

	protected override void OnDestroy()
	{
		TormeVexNotifications.UICloseDialog -= UpdateProfilePicture;
		base.OnDestroy();
	}

	private void UpdateBadges()
	{
		_extraBadges.Clear();
	}

	public void FindBannerIcon()
	{
		if (_friend != null && !string.IsNullOrEmpty(_friend.GuildId))
		{
			if (!string.IsNullOrEmpty(_friend.GuildBanner))
			{
				_bannerIcon = _friend.GuildBanner;
			}
			else
			{
				// The friend record has no banner, so the alliance info is fetched. The this ==
				// null test skips the update when the cell was destroyed before the reply, since
				// destroyed Unity objects compare equal to null.
				AllianceInfo.GetInfoFromCacheOrServer(_friend.GuildId, delegate(AllianceInfo info)
				{
					if (!(this == null))
					{
						if (info != null)
						{
							_alliance = info;
							_bannerIcon = _alliance.BannerIcon;
						}
					}
				});
			}
		}
	}

	public void OpenRichProfile()
	{
		if (_friend != null)
		{
			RichProfileDialog richProfileDialog = SVUIManager.Instance.OpenCustomDialog<RichProfileDialog>();
			if (richProfileDialog != null)
			{
				richProfileDialog.Initialize(null, _friend, _alliance);
			}
		}
	}

	public void HandleButtonClick()
	{
		// Only the player's own cell while visiting goes home; every other click starts a visit.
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
		// Dialogs are closed before the delayed visit, which is passed "social_center" along with
		// the friend.
		SVUIManager.Instance.CloseAllDialogs();
		NeighborVisitManager.Instance.DelayedVisit(_friend, "social_center");
	}

	public void GoHome()
	{
		if (NeighborVisitManager.VisitsAllowed())
		{
			SVGameStateManager instance = SVGameStateManager.Instance;
			// The state is popped only when the visit state is current, so a home request at any
			// other time does nothing.
			if (instance != null && instance.CurrentState() == VisitState.Instance)
			{
				SVUIManager.Instance.CloseAllDialogs();
				instance.PopGameState();
			}
		}
	}

	private void UpdateProfilePicture(string dialogId)
	{
		// Runs for every closed dialog, but only closing avatar customization on the player's own
		// cell swaps in SocialManager's PlayerAsFriend and renotifies Friend.
		if (dialogId == "AvatarCustomization" && _friend.PlayerID == SVGameManager.PlayerIDString)
		{
			_friend = SocialManager.Instance.PlayerAsFriend;
			NotifyPropertyChanged("Friend");
		}
	}
}
