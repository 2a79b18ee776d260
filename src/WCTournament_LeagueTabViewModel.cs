/*
 * Backs the league tab of a weekly challenge tournament. Initialize takes one event context and
 * turns the real leaderboard's league proto ids into _sortedLeagues. Only after that does it call
 * the base initializer, push all properties and subscribe to quest, global click and parent
 * property events, which OnDestroy removes. The bindable properties read the current league from
 * the leaderboard and the next league from GetAdjacentLeague(1), and fall back to empty strings,
 * false, zero or null when either is missing. The view toggles a rules panel flag, and any click
 * or tab change closes the panel at the end of the frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using System.Linq;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class WCTournament_LeagueTabViewModel : ViewModelBase
{
	private WeeklyChallengeEventV2Manager.EventContext _eventContext;
	private WeeklyChallengeEventV2Manager.WeeklyChallengeTournamentContext _tournament { get { return _eventContext != null ? _eventContext.Tournament : null; } }
	/// <summary>
	/// Leagues in the order the leaderboard's leagueProtoIds lists them, with ids that have no
	/// database entry dropped; only Initialize fills this list.
	/// </summary>
	private List<ProtoRealLeague> _sortedLeagues;
	/// <summary>
	/// Quest whose state drives isTutorialActive; OnQuestEvent refreshes that property only for
	/// this id.
	/// </summary>
	private const string leagueQuestId = "FTUE_League_WeeklyChallenge_1";
	private bool _showLeagueRules;

	public WCTournament_LeagueTabViewModel()
	{
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		// Anything other than exactly one EventContext, or a context without a tournament, leaves
		// the view model uninitialized: there is no base call, no property push and no event
		// subscription.
		if (models.Length != 1 || !(models[0] is WeeklyChallengeEventV2Manager.EventContext))
			return;

		_eventContext = models[0] as WeeklyChallengeEventV2Manager.EventContext;

		if (_tournament == null)
			return;

		_sortedLeagues = new List<ProtoRealLeague>();
		if(_tournament != null && _tournament.Leaderboard != null)
		{
			RealLeaderboard realLeaderboard = _tournament.Leaderboard as RealLeaderboard;
			// A leaderboard that isn't a RealLeaderboard leaves the list empty, so every category
			// getter returns an empty array.
			if(realLeaderboard!= null)
			{
				foreach(string entry in realLeaderboard.RealProtoData.leagueProtoIds)
				{
					ProtoRealLeague data = PelneVexDatabase.GetDataByTypeAndId<ProtoRealLeague>(entry);
					if(data != null)
						_sortedLeagues.Add(data);
				}
			}
		}
		
		base.Initialize(parent, models);

		NotifyAllPropertiesChanged();
		TormeVexNotifications.QuestEvent += OnQuestEvent;
		GenericTouchListener.Instance.OnClick += OnClickAnywhere;

		if(_parent != null)
		{
			_parent.PropertyChanged += OnParentPropertyChanged;
		}
	}

	private void OnParentPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		// Switching tabs on the parent closes an open rules panel.
		if(e.PropertyName == "getSelectedTab")
		{
			HideLeagueRules();
		}
	}

	private void OnDestroy()
	{
		TormeVexNotifications.QuestEvent -= OnQuestEvent;
		GenericTouchListener.Instance.OnClick -= OnClickAnywhere;
		if(_parent != null)
		{
			_parent.PropertyChanged -= OnParentPropertyChanged;
		}
		base.OnDestroy();
	}

	private void OnQuestEvent(string questId, SVQuestEventType eventType)
	{
		if (questId == leagueQuestId)
		{
			NotifyPropertyChanged("isTutorialActive");
		}
	}

	public bool isTutorialActive
	{
		get
		{
			return SVQuestManager.Instance != null && SVQuestManager.Instance.GetState(leagueQuestId) == ProtoQuestState.Active;
		}
	}

	private ProtoRealLeague[] getLeagues(LeagueCategory leagueCategory)
	{
		// Keeps the _sortedLeagues order within the category.
		return _sortedLeagues.Where(x => x.leagueCategory == leagueCategory).ToArray();
	}
	
	public ProtoRealLeague[] getBronzeLeagues
	{
		get{ return getLeagues(LeagueCategory.Bronze); }
	}
	
	public ProtoRealLeague[] getSilverLeagues
	{
		get{ return getLeagues(LeagueCategory.Silver); }
	}
	
	public ProtoRealLeague[] getGoldLeagues
	{
		get{ return getLeagues(LeagueCategory.Gold); }
	}
	
	public ProtoRealLeague[] getRubyLeagues
	{
		get{ return getLeagues(LeagueCategory.Ruby); }
	}
	
	public ProtoRealLeague[] getDiamondLeagues
	{
		get{ return getLeagues(LeagueCategory.Diamond); }
	}

	public string[] getLeagueTooltipTitle
	{
		get
		{
			// The loop uses <=, so it yields five titles, with keys ending in _Category_1 through
			// _Category_5.
			int numLeagueCategories = 4;
			List<string> titles = new List<string>();
			for(int i = 0; i <= numLeagueCategories; i++)
			{	
				titles.Add(ZLoc.T2("Dialogs", "WeeklyChallenge_League_Category_" + (i + 1).ToStringInvariant()));
			}

			return titles.ToArray();
		}
	}

	public string[] getLeagueTooltipText
	{
		get
		{
			int numLeagueCategories = 4;
			List<string> titles = new List<string>();
			// Four promote tooltips for category values 0 to 3, then one fixed diamond tooltip, so
			// this also returns five entries, like getLeagueTooltipTitle.
			for(int i = 0; i < numLeagueCategories; i++)
			{	
				int rank = 0;
				// Takes promoteRank from the last league in the list whose category casts to i,
				// and rank stays 0 if none matches. For two category-1 leagues with promoteRank 10
				// then 5, the tooltip for i = 1 shows 5.
				foreach(ProtoRealLeague league in _sortedLeagues)
				{
					if((int)league.leagueCategory == i)
					{
						rank = league.promoteRank;
					}
				}

				titles.Add(ZLoc.T2("Dialogs", "WeeklyChallenge_League_PromoteTooltip", "promoteRank", rank));
			}
			titles.Add(ZLoc.T2("Dialogs", "WeeklyChallenge_League_DiamondTooltip"));

			return titles.ToArray();
		}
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
	
	public bool doesCurrentLeagueHaveNumber
	{
		get
		{
			ProtoRealLeague league = getCurrentLeague as ProtoRealLeague;
			if (league != null)
			{
				// True only when leagueLevel is above zero; a level of 0 or less reports no
				// number.
				return league.leagueLevel > 0;
			}
			return false;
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
	
	public string getCurrentLeagueName
	{
		get
		{
			ProtoRealLeague league = getCurrentLeague as ProtoRealLeague;
			if (league != null)
			{
				return league.GetLeagueName();
			}
			return string.Empty;
		}
	}

	public ProtoLeague getPromoteLeague
	{
		get
		{
			if (_tournament != null && _tournament.Leaderboard != null)
			{
				RealLeaderboard rLeaderboard = _tournament.Leaderboard as RealLeaderboard;
				if (rLeaderboard != null)
				{
					// The league one step above the current one; a null here also makes
					// isDiamondLeague true.
					return rLeaderboard.GetAdjacentLeague(1);
				}
			}
			return null;
		}
	}
	
	public string getPromoteLeagueIcon
	{
		get
		{
			ProtoRealLeague league = getPromoteLeague as ProtoRealLeague;
			if (league != null)
			{
				return league.leagueIcon;
			}
			return string.Empty;
		}
	}
	
	public bool doesPromoteLeagueHaveNumber
	{
		get
		{
			ProtoRealLeague league = getPromoteLeague as ProtoRealLeague;
			if (league != null)
			{
				return league.leagueLevel > 0;
			}
			return false;
		}
	}
	
	public string getPromoteLeagueNumber
	{
		get
		{
			ProtoRealLeague league = getPromoteLeague as ProtoRealLeague;
			if (league != null)
			{
				return league.GetLeagueNumber();
			}
			return string.Empty;
		}
	}
	
	public string getPromoteLeagueName
	{
		get
		{
			ProtoRealLeague league = getPromoteLeague as ProtoRealLeague;
			if (league != null)
			{
				return league.GetLeagueName();
			}
			return string.Empty;
		}
	}

	public BaseReward[] getPromoteRewards
	{
		get
		{
			ProtoRealLeague league = getPromoteLeague as ProtoRealLeague;
			if (league != null)
			{
				// Lists the rewards of the promote loot table; returns null, not an empty array,
				// when there is no promote league.
				return LootTableManager.Instance.PeekRewards(league.promoteLootTableId).ToArray();
			}
			return null;
		}
	}
	
	public string getLeagueGroup
	{
		get
		{
			ProtoRealLeague league = getCurrentLeague as ProtoRealLeague;
			if (league != null)
			{
				return league.leagueCategory.ToStringInvariant();
			}
			return string.Empty;
		}
	}

	public bool isDiamondLeague
	{
		// Treats having no league above as the top league, so this is also true when there is no
		// tournament, no leaderboard, or the leaderboard isn't a RealLeaderboard.
		get { return getPromoteLeague == null; }
	}

	public bool canBeDemoted
	{
		get
		{
			ProtoRealLeague league = getCurrentLeague as ProtoRealLeague;
			if(league != null)
				return league.demoteRank > 0;
			return false;
		}
	}

	public int getDemoteRank
	{
		get
		{
			ProtoRealLeague league = getCurrentLeague as ProtoRealLeague;
			// Counts back from the bottom of the league: with 50 participants and demoteRank 10 it
			// returns 50 - 10 + 1 = 41. Zero means the league has no demotion.
			if(league != null && league.demoteRank > 0)
				return league.numParticipants - league.demoteRank + 1;
			return 0;
		}
	}

	public int getPromoteRank
	{
		get
		{
			ProtoRealLeague league = getCurrentLeague as ProtoRealLeague;
			if (league != null)
			{
				return league.promoteRank;
			}
			return 0;
		}
	}

	public int getCurrentRank
	{
		get
		{
			if (_tournament != null && _tournament.Leaderboard != null)
			{
				int rank = _tournament.Leaderboard.GetCurrentRank(false);

				// Adds one to the leaderboard's rank, so a value of 0 shows as 1; without a
				// leaderboard the property returns 0.
				return rank + 1;
			}
			return 0;
		}
	}

	public bool isLeaderboardActive
	{
		get { return _tournament != null && _tournament.IsActive; }
	}

	public bool showLeagueRules
	{
		get { return _showLeagueRules; }
	}

	/// <summary>
	/// Called from the view; it pushes showLeagueRules so the panel follows the flag.
	/// </summary>
	public void ToggleLeagueRules()
	{
		_showLeagueRules = !_showLeagueRules;
		NotifyPropertyChanged("showLeagueRules");
	}

	private void OnClickAnywhere(GameObject go)
	{
		HideLeagueRules();
	}

	private void HideLeagueRules()
	{
		if(_showLeagueRules)
		{
			StartCoroutine(HideLeagueRulesRoutine());
		}
	}

	private IEnumerator HideLeagueRulesRoutine()
	{
		// Waiting until the end of the frame lets a toggle from the same click run first. The flag
		// is then checked again, so a panel that click already closed is not reopened.
		yield return new WaitForEndOfFrame();
		if(_showLeagueRules)
		{
			ToggleLeagueRules();
		}
	}
}
