/*
 * Binds a weekly challenge event building to its UI, turning inventory, state and reel events into
 * property change notifications that views re-read. Initialize caches the weekly challenge
 * context, its tournament and the current tier. Start subscribes to four static events and
 * OnDestroy unsubscribes them. When the event points item changes and the tier rises, the new tier
 * is recorded on the manager, a stat is tracked and a toaster appears after a delay. The remaining
 * members expose star, icon, league and tutorial state, and start quests, open the GEM dialog or
 * collect rewards.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class WeeklyChallengeEventV2BuildingViewModel : EventV2BuildingViewModel
{
	private WeeklyChallengeEventV2Manager.EventContext _wcContext;
	private WeeklyChallengeEventV2Manager.WeeklyChallengeTournamentContext _tournamentContext;
	/// <summary>
	/// Last tier seen, or -1 until a weekly challenge context supplies one; OnResourceChanged
	/// compares against it to detect a rise.
	/// </summary>
	private int _tierAttained = -1;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		_wcContext = _eventContext as WeeklyChallengeEventV2Manager.EventContext;
		// The tier and tournament are read only from a weekly challenge context; a missing context
		// or one of another type leaves them unset.
		if (_wcContext != null)
		{
			_tierAttained = _wcContext.getTierAttained();
			_tournamentContext = _wcContext.Tournament;
		}
	}
	
	/// <summary>
	/// Each subscription here has a matching removal in OnDestroy; the two lists must stay paired,
	/// or the static events keep calling handlers on a destroyed object.
	/// </summary>
	public void Start()
	{
		WeeklyChallengeEventV2Manager.OnResetState += onResetState;
		TormeVexNotifications.ResourceChanged += OnResourceChanged;
		EventV2Manager.OnEventTransition += onStateChange;
		WCTournament_ReelViewModel.OnSpinComplete += WCTournament_ReelViewModel_OnSpinComplete;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy ();

		WeeklyChallengeEventV2Manager.OnResetState -= onResetState;
		TormeVexNotifications.ResourceChanged -= OnResourceChanged;
		EventV2Manager.OnEventTransition -= onStateChange;
		WCTournament_ReelViewModel.OnSpinComplete -= WCTournament_ReelViewModel_OnSpinComplete;
	}

	public void onResetState(IEventTypeV2Context context)
	{
		NotifyPropertyChanged("eventPointsChanged");
		NotifyPropertyChanged("activate1Star");
		NotifyPropertyChanged("activate2Star");
		NotifyPropertyChanged("activate3Star");
		NotifyPropertyChanged("SpawnFreeSpinPick");
		// Re-caches the tier after a reset so that the next rise is measured from the reset value
		// rather than the old one.
		_tierAttained = _wcContext.getTierAttained();
	}
	
	private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		if (string.IsNullOrEmpty(itemName) || _wcContext == null || _wcContext.ProtoWeeklyChallengeEvent == null)
		{
			return;
		}

		// Only the configured event points item can change the tier, so other items skip the tier
		// check and the star notifications.
		if (itemName.Equals(_wcContext.ProtoWeeklyChallengeEvent.eventPointsItemId))
		{
			int tierAttained = _wcContext.getTierAttained();
			if (_tierAttained != tierAttained)
			{
				// A rise is rewarded, but a drop only updates the cache. Example: cached 0, new 1
				// records tier 1, tracks "tier_completed_1" and shows the toaster after 3 seconds;
				// cached 1, new 0 just stores 0.
				if(tierAttained >= 0 && tierAttained > _tierAttained)
				{
					var manager = _wcContext.manager as WeeklyChallengeEventV2Manager;
					if (manager != null)
						manager.AddNewlyAttainedTier(tierAttained);

					NotifyPropertyChanged("IsRewardFTUEActive");

					if(StatManager.Instance != null)
						StatManager.Instance.TrackCount("game_stats", "tier_completion", "tier_completed_" + tierAttained, 1);

					StartCoroutine(ShowToaster(3f));
				}
				_tierAttained = tierAttained;
			}

			NotifyPropertyChanged("eventPointsChanged");
			NotifyPropertyChanged("activate1Star");
			NotifyPropertyChanged("activate2Star");
			NotifyPropertyChanged("activate3Star");
		}
		
		// Runs for any item name, not only event points; if any reel treats the item as a free
		// spin, SpawnFreeSpinPick is notified once.
		if (_tournamentContext != null)
		{
			RewardReel[] reels = _tournamentContext.Reels;
			bool spawnFreeSpinPick = false;
			if (reels != null)
			{
				for (int i = 0; i < reels.Length; ++i)
				{
					if (reels[i].IsItemFreeSpin(itemName))
						spawnFreeSpinPick = true;
				}
				
				if (spawnFreeSpinPick)
				{
					NotifyPropertyChanged("SpawnFreeSpinPick");
				}
			}
		}
	}
	
	private void WCTournament_ReelViewModel_OnSpinComplete ()
	{
		NotifyPropertyChanged("SpawnFreeSpinPick");
	}

	/// <summary>
	/// Waits the given delay, then shows a two-icon toaster with the challenge and points icons for
	/// 4 seconds and plays its sound.
	/// </summary>
	private System.Collections.IEnumerator ShowToaster(float delay)
	{
		yield return new WaitForSeconds(delay);
		string rewardText = ZLoc.T2("Dialogs", "WeeklyChallenge_New_Reward_Toaster", new object[0]);
		
		ToasterHelper.ShowTwoIconToaster(rewardText, getChallengeIcon, getPointsIcon, string.Empty, 
		                                 string.Empty, 4f);
		
		TormeVexNotifications.RaiseSound("sndWeeklyChallengeNewRewardToaster");
	}
	
	/// <summary>
	/// True only for an active tournament in which some reel has a free spin or a spin price of
	/// zero; the first such reel ends the search.
	/// </summary>
	private bool HasFreeSpin()
	{
		WeeklyChallengeEventV2Manager.WeeklyChallengeTournamentContext tournament= _wcContext != null ? _wcContext.Tournament : null;
		
		if (tournament != null)
		{
			if(!tournament.IsActive) 
				return false;
			
			RewardReel[] reels = tournament.Reels;
			if (reels != null && reels.Length>0)
			{
				for (int i=0; i < reels.Length; ++i)
				{
					if (reels[i].HasFreeSpin() || reels[i].GetSpinPurchasePrice() == 0)
					{						
						return true;
					}
				}
			}
		}
		
		return false;
	}
	
	public bool SpawnFreeSpinPick {
		get {
			return HasFreeSpin();
		}
	}
	
	/// <summary>
	/// Always true; its value holds no state, and only the notifications raised under this name
	/// matter.
	/// </summary>
	public bool eventPointsChanged {
		get {
			return true;
		}
	}

	public bool IsRewardFTUEActive {
		get
		{
			if (_wcContext == null)
				return false;

			// The reward tutorial can show only in the tutorial active state, once a tier is
			// reached and while the end tutorial quest is neither completed nor active.
			if (!String.Equals(getEventStateName, "WeeklyChallengeEventV2TutorialActiveState"))
				return false;

			int tierAttained = _wcContext.getTierAttained();
			bool endFTUECompleted = SVQuestManager.isQuestCompleted(_wcContext.ProtoWeeklyChallengeEvent.endFTUEQuestId);
			bool endFTUEActive = SVQuestManager.isQuestActive(_wcContext.ProtoWeeklyChallengeEvent.endFTUEQuestId);

			if (tierAttained >= 0 && !endFTUECompleted && !endFTUEActive)
				return true;

			return false;
		}
	}

	public bool IsLeagueFTUEActive
	{
		get
		{
			return areLeaguesEnabled && LeaderboardManager.IsLeagueFTUEActive;
		}
	}

	public void StartLeagueFTUE()
	{
		// A missing or completed quest does nothing; an available quest is started, and an already
		// active one opens the GEM dialog instead.
		if(areLeaguesEnabled)
		{
			ProtoQuest tierStartFtueQuest = SVQuestManager.Instance.GetQuest("FTUE_LeagueIntro_WeeklyChallenge_1");
			if (tierStartFtueQuest != null && tierStartFtueQuest.runtimeState != ProtoQuestState.Complete)
			{
				if (tierStartFtueQuest.runtimeState == ProtoQuestState.Available)
				{
					SVQuestManager.Instance.StartQuest(tierStartFtueQuest, false);
					NotifyPropertyChanged("IsLeagueFTUEActive");
				}
				else if (tierStartFtueQuest.runtimeState == ProtoQuestState.Active)
				{
					OpenGemDialog();
				}
			}
		}
	}

	public void OpenGemDialog()
	{
		string gemDialogName = getGEMDialogName;
		// Opens the dialog at once and initializes its view model with the event context;
		// QueueGemDialog does the same work later, inside the queue callback.
		GameObject gem = SVUIManager.Instance.OpenDialogByName(gemDialogName);
		if (gem != null)
		{
			ViewModelBase vm = gem.GetComponent<ViewModelBase>();
			vm.Initialize(null, getEventContext);
		}
	
	}
	public void QueueGemDialog()
	{
		string gemDialogName = getGEMDialogName;
		SVDialog gemPrefab = SVUIManager.Instance.GetCustomDialogPrefab(gemDialogName);
		SVUIManager.Instance.QueueDialog(gemPrefab, delegate(GameObject dialog, object data)
		{
			if (dialog != null)
			{
				ViewModelBase vm = dialog.GetComponent<ViewModelBase>();
				vm.Initialize(null, getEventContext);
			}
		}, null);
	}
	public bool areLeaguesEnabled
	{
		get
		{
			// Leagues require a tournament with a leaderboard as well as the global league flag.
			if (_wcContext != null
			    && _wcContext.Tournament != null
			    && _wcContext.Tournament.Leaderboard != null
			    && LeaderboardManager.areLeaguesEnabled)
			{
				return true;
			}
			return false;
		}
	}
	
	public LeagueCategory getLeagueCategory
	{
		get
		{
			// Returns None when leagues are off or the current league is not a ProtoRealLeague.
			if (areLeaguesEnabled)
			{
				ProtoRealLeague currentLeague = _wcContext.Tournament.Leaderboard.CurrentLeague as ProtoRealLeague;
				if (currentLeague != null)
				{
					return currentLeague.leagueCategory;
				}
			}
			return LeagueCategory.None;
		}
	}
	
	void onStateChange(IEventTypeV2Context context, EventV2StateBase newState)
	{
		// Checks the context only by type, so a transition of any weekly challenge context
		// refreshes these bindings.
		if (context is WeeklyChallengeEventV2Manager.EventContext)
		{
			NotifyPropertyChanged("IsRewardFTUEActive");
			NotifyPropertyChanged("getEventStateName");
			NotifyPropertyChanged("SpawnFreeSpinPick");
		}
	}

	public string getIntroMOTD
	{
		get
		{
			return _wcContext.ProtoWeeklyChallengeEvent.id;
		}
	}
	
	//All the stars for each state
	public bool activate1Star
	{
		// Tiers are zero-based, so tier 1 lights stars one and two but not three, and -1 lights
		// none.
		get
		{
			if (_wcContext == null) return false;
			return _wcContext.getTierAttained() >= 0;
		}
	}
	public bool activate2Star
	{
		get
		{
			if (_wcContext == null) return false;
			return _wcContext.getTierAttained() >= 1;
		}
	}
	public bool activate3Star
	{
		get
		{
			if (_wcContext == null) return false;
			return _wcContext.getTierAttained() >= 2;
		}
	}

	public string getPointsIcon
	{
		get
		{
			// Returns an empty string when the context, prototype, item id or inventory item is
			// missing, so views get a blank icon instead of an error.
			if (_wcContext == null || _wcContext.ProtoWeeklyChallengeEvent == null)
				return string.Empty;
			
			string eventPointsItemId = _wcContext.ProtoWeeklyChallengeEvent.eventPointsItemId;
			
			if (!string.IsNullOrEmpty(eventPointsItemId))
			{
				ProtoInventoryItem inventoryItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(eventPointsItemId);
				if (inventoryItem != null) {
					return inventoryItem.icon;
				}
			}
			
			return string.Empty;
		}
	}
	
	public string getChallengeIcon
	{
		get
		{
			if (_wcContext == null || _wcContext.ProtoWeeklyChallengeEvent == null
				|| string.IsNullOrEmpty(_wcContext.ProtoWeeklyChallengeEvent.challengeIcon))
				return string.Empty;
			
			return _wcContext.ProtoWeeklyChallengeEvent.challengeIcon;
		}
	}
	
	public void StartFTUEQuest()
	{
		var wcContext = _eventContext as WeeklyChallengeEventV2Manager.EventContext;
		if (wcContext == null)
		{
			return;
		}

		// Starting the quest makes it active, so the IsRewardFTUEActive notification that follows
		// leads views to read false.
		ProtoQuest endFTUEQuest = SVQuestManager.Instance.GetQuest(wcContext.ProtoWeeklyChallengeEvent.endFTUEQuestId);
		if (endFTUEQuest == null)
		{
			return;
		}

		SVQuestManager.Instance.StartQuest(endFTUEQuest, false);
		NotifyPropertyChanged("IsRewardFTUEActive");
	}

	public bool AllowOpenGEMDialog
	{
		get
		{
			var wcContext = _eventContext as WeeklyChallengeEventV2Manager.EventContext;
			if (wcContext == null)
			{
				return false;
			}

			// The getter has a side effect: when an online collect prompt is due, it shows that
			// prompt and blocks the dialog.
			if (wcContext.Tournament != null && wcContext.Tournament.CanSurfaceFeature)
			{
				if (wcContext.Tournament.ShouldPromptOnlineCollect())
				{
					wcContext.Tournament.PromptOnlineCollect();
					return false;
				}
			}
			return true;
		}
	}
	
	public void CollectRewards()
	{
		// Rewards are collected only in the reward state; a call in any other state does nothing.
		if (!String.Equals(getEventStateName, "WeeklyChallengeEventV2RewardState"))
			return;

		var wcContext = _eventContext as WeeklyChallengeEventV2Manager.EventContext;
		if (wcContext != null)
			wcContext.CollectRewards();
	}
}
