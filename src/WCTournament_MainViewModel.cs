/*
 * Main weekly challenge tournament view. Initialize accepts one event context that holds a
 * tournament and initializes itself. It then hands the context to the leaderboard child, and the
 * tournament to the buffs child and every last-week result child, inactive ones included. It
 * subscribes to the leaderboard end, unlock and start events, all routed to one handler that
 * closes every dialog for this tournament's leaderboard, and to connection changes from the
 * parent's static event; OnDestroy removes these subscriptions. Countdown properties cache their
 * target timestamps on first read, and the reward properties build the reward lists for the top
 * three ranks from loot tables.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


public class WCTournament_MainViewModel : ViewModelBase
{
	
	private WeeklyChallengeEventV2Manager.EventContext _eventContext;
	private WeeklyChallengeEventV2Manager.WeeklyChallengeTournamentContext _tournament { get { return _eventContext != null ? _eventContext.Tournament : null; } }
	
	public WCTournament_MainViewModel()
	{
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		// Without exactly one EventContext holding a tournament, nothing is initialized and no
		// children or events are set up.
		if (models.Length != 1 || !(models[0] is WeeklyChallengeEventV2Manager.EventContext)) return;

		_eventContext = models[0] as WeeklyChallengeEventV2Manager.EventContext;

		if (_tournament == null)
			return;
	
		base.Initialize(parent, models);

		
		// Pass down our context to children
		WCTournament_LeaderboardViewModel leaderboardViewModel = this.GetComponentInChildren<WCTournament_LeaderboardViewModel>(true);
		if (leaderboardViewModel != null)
		{
			// The leaderboard child gets the whole event context, while the buffs and last-week
			// children below get only the tournament.
			leaderboardViewModel.Initialize(this, _eventContext);
		}

		// Pass down our context to children
		WCTournament_BuffsViewModel buffsViewModel = this.GetComponentInChildren<WCTournament_BuffsViewModel>(true);
		if (buffsViewModel != null)
		{
			buffsViewModel.Initialize(this, _tournament);
		}
		WCTournament_LastWeekResultViewModel[] lastWeekResultViewModels = this.GetComponentsInChildren<WCTournament_LastWeekResultViewModel>(true);
		foreach(WCTournament_LastWeekResultViewModel lwvm in lastWeekResultViewModels)
		{
			lwvm.Initialize(this, _tournament);
		}

		NotifyAllPropertiesChanged();

		LeaderboardManager.OnLeaderboardEnded += LeaderboardManager_OnLeaderboardEnded;
		// Unlock and start go to the same handler as end, so any of the three events closes the
		// dialogs.
		LeaderboardManager.OnLeaderboardUnlocked += LeaderboardManager_OnLeaderboardEnded;
		LeaderboardManager.OnLeaderboardStarted += LeaderboardManager_OnLeaderboardEnded;

		WeeklyChallengeEventV2_GEM_MainViewModel.OnLeaderboardConnectionChanged += OnLeaderboardConnectionChanged;
	}

	private void OnDestroy()
	{
		LeaderboardManager.OnLeaderboardEnded -= LeaderboardManager_OnLeaderboardEnded;
		LeaderboardManager.OnLeaderboardUnlocked -= LeaderboardManager_OnLeaderboardEnded;
		LeaderboardManager.OnLeaderboardStarted -= LeaderboardManager_OnLeaderboardEnded;
		WeeklyChallengeEventV2_GEM_MainViewModel.OnLeaderboardConnectionChanged -= OnLeaderboardConnectionChanged;
		base.OnDestroy();
	}

	private void OnLeaderboardConnectionChanged(bool connected)
	{
		NotifyPropertyChanged("isCheckingLeaderboardConnection");
		NotifyPropertyChanged("isLeaderboardConnected");
	}

	public bool isCheckingLeaderboardConnection
	{
		get 
		{
			// Reads through the parent. If the parent isn't the GEM main view model this reports
			// false, while isLeaderboardConnected below reports true.
			WeeklyChallengeEventV2_GEM_MainViewModel mainViewModel = _parent as WeeklyChallengeEventV2_GEM_MainViewModel;
			if(mainViewModel != null)
			{
				return mainViewModel.isCheckingLeaderboardConnection;
			}

			return false;
		}
	}

	public bool isLeaderboardConnected
	{
		get 
		{
			WeeklyChallengeEventV2_GEM_MainViewModel mainViewModel = _parent as WeeklyChallengeEventV2_GEM_MainViewModel;
			if(mainViewModel != null)
			{
				return mainViewModel.isLeaderboardConnected;
			}

			return true;
		}
	}

	private void LeaderboardManager_OnLeaderboardEnded(string id, AbstractLeaderboard leaderboard)
	{
		// Reacts only to the leaderboard this tournament uses; events for other leaderboards are
		// ignored.
		if (_tournament != null && _tournament.Leaderboard == leaderboard)
		{
			// close ui, since we often seem to not get anything back from the server in time
			SVUIManager.Instance.CloseAllDialogs();
		}
	}
	
	public bool IsActive
	{
		get { return _tournament != null && _tournament.IsActive; }
	}
	
	private long _cachedEndTimestamp;
	[Observe(ObserveFrequency.Second)]
	public int GetSecondsUntilTournamentEnd
	{
		get
		{
			if(!IsActive)
			{
				return 0;
			}
			// Zero means the timestamp has not been read yet, so it is fetched once and kept for
			// the life of the view model, and later changes to TournamentEndTimestamp are not
			// seen. The result turns negative once the end has passed.
			if(_cachedEndTimestamp == 0)
			{
				_cachedEndTimestamp = _tournament.TournamentEndTimestamp;
			}
			return (int) (_cachedEndTimestamp - SVTime.CurrentUnix());
		}
	}
	
	private long _cachedStartTimestamp;
	[Observe(ObserveFrequency.Second)]
	public int GetSecondsUntilTournamentStart
	{
		get
		{
			// Unlike the end countdown this does not check IsActive; without a tournament it
			// returns 0.
			if(_tournament == null)
			{
				return 0;
			}
			if(_cachedStartTimestamp == 0)
			{
				_cachedStartTimestamp = _tournament.NextTournamentStartTimestamp;
			}
			return (int) (_cachedStartTimestamp - SVTime.CurrentUnix());
		}
	}
	
	
	/// <summary>
	/// rank is the index passed to GetPossibleRewardForRank, while each RewardInfo gets rank + 1,
	/// so GetRewards(0) backs getRewards1. Returns an empty array when there is no leaderboard or
	/// no loot table for the rank.
	/// </summary>
	private WCTournament_LeaderboardMember_RewardViewModel.RewardInfo[] GetRewards(int rank)
	{
		List<WCTournament_LeaderboardMember_RewardViewModel.RewardInfo> rewards = new List<WCTournament_LeaderboardMember_RewardViewModel.RewardInfo>();
		if (_eventContext != null && _eventContext.Tournament != null && _eventContext.Tournament.Leaderboard != null)
		{
			string lootTableId = _eventContext.Tournament.Leaderboard.GetPossibleRewardForRank(rank);
			if (lootTableId != null)
			{
				List<BaseReward> allBaseRewards = LootTableManager.Instance.PeekRewards(lootTableId);
				bool isKitBonus = false;	
				BaseReward bonusReward = null;
				// First pass: any inventory item with a prizeBoxId marks the set as a kit bonus.
				// The bonus reward is the last hero in the list, or the first mill if the list has
				// no hero.
				foreach (BaseReward reward in allBaseRewards)
				{
					if(!isKitBonus)
					{
						ProtoInventoryItem invItem = reward.ProtoItem as ProtoInventoryItem;
						if (invItem != null && !string.IsNullOrEmpty(invItem.prizeBoxId))
						{
							isKitBonus = true;
						}
					}

					if (reward.ProtoItem is ProtoHero || ( bonusReward == null && reward.ProtoItem is ProtoMill) )
					{
						bonusReward = reward;
					}
				}

				// Second pass: with a kit bonus, coin rewards are left out. For [coin, mill, hero,
				// kit item] the result is the mill, the hero flagged as bonus, and the kit item.
				foreach(BaseReward reward in allBaseRewards)
				{
					if (isKitBonus && reward.ItemId == "coin")
					{
						continue;
					}
					
					rewards.Add(new WCTournament_LeaderboardMember_RewardViewModel.RewardInfo(rank + 1, reward, reward == bonusReward));
				}
			}
		}
		return rewards.ToArray();
	}
	
	public WCTournament_LeaderboardMember_RewardViewModel.RewardInfo[] getRewards1
	{
		get { return GetRewards(0); }
	}
	
	public WCTournament_LeaderboardMember_RewardViewModel.RewardInfo[] getRewards2
	{
		get { return GetRewards(1); }
	}
	
	public WCTournament_LeaderboardMember_RewardViewModel.RewardInfo[] getRewards3
	{
		get { return GetRewards(2); }
	}
	
	public bool haveLastWeekResult
	{
		// Any snapshot returned for timestamp 0 counts as a last-week result.
		get { return _tournament != null && _tournament.Leaderboard != null && _tournament.Leaderboard.GetLeaderboardSnapshotFromTimestamp(0) != null; }
	}
	
	public bool didLastWeekHaveLeagues
	{
		get
		{
			if(_tournament != null && _tournament.Leaderboard != null && LeaderboardManager.areLeaguesEnabled)
			{
				RealLeaderboard rLeaderboard = _tournament.Leaderboard as RealLeaderboard;
				PeriodicLeaderboard.LeaderboardSnapshot lastWeekSnapshot = _tournament.Leaderboard.GetLeaderboardSnapshotFromTimestamp(0);
				// Requires leagues to be enabled, a RealLeaderboard, and a snapshot LeagueId that
				// is non-empty, differs from noLeaguesId and resolves to a ProtoRealLeague.
				if(lastWeekSnapshot != null && rLeaderboard != null && !string.IsNullOrEmpty(lastWeekSnapshot.LeagueId) && lastWeekSnapshot.LeagueId != rLeaderboard.RealProtoData.noLeaguesId)
				{
					return PelneVexDatabase.GetDataByTypeAndId<ProtoRealLeague>(lastWeekSnapshot.LeagueId) != null;
				}
			}
			return false;
		}
	}
	
	public bool canSurfaceLeagues
	{
		get { return LeaderboardManager.areLeaguesEnabled; }
	}
	
	public ProtoLeague getCurrentLeague
	{
		get
		{
			if (_tournament != null && _tournament.Leaderboard != null)
			{
				return _tournament.Leaderboard.CurrentLeague;
			}
			return null;
		}
	}
	
	public string getCurrentLeagueIcon
	{
		get
		{
			ProtoRealLeague league = getCurrentLeague as ProtoRealLeague;
			if (league != null)
			{
				return league.leagueIcon;
			}
			return string.Empty;
		}
	}

	public string getCurrentLeagueNumber
	{
		get
		{
			ProtoRealLeague league = getCurrentLeague as ProtoRealLeague;
			if (league != null)
			{
				return league.GetLeagueNumber();
			}
			return string.Empty;
		}
	}

	public bool isDiamondLeague
	{
		get
		{
			ProtoRealLeague league = getCurrentLeague as ProtoRealLeague;
			if (league != null)
			{
				// Unlike the league tab, which checks for a missing next league, this asks the
				// current league itself.
				return league.IsDiamondLeague();
			}
			return false;
		}
	}
	
}
