/*
 * Drives the weekly challenge progress panel, exposing tier count, points slider, time left,
 * leaderboard and tournament state, league badge and one-time tier effects as bound properties
 * over a single event context. Initialize accepts exactly one model of the event context type and
 * otherwise leaves the context unset. Start subscribes to resource, reset, state-transition,
 * slider-tween and parent-view events, and Destroy must remove the same set. A reel spin runs when
 * a new challenge starts. The last-seen tier effect index is static and saved to an inventory
 * flag. When the points slider tween ends, the current points become the previous points that the
 * next animation starts from.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;
using Wellezo.Core.Util;

public class WeeklyChallengeEventV2_ProgressViewModel : ViewModelBase
{
	public WeeklyChallengeEventV2_ProgressViewModel()
	{
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		// A wrong model count or type returns early, leaving the context null and starting no
		// spin.
		if (models.Length != 1 || !(models[0] is WeeklyChallengeEventV2Manager.EventContext))
		{
			return;
		}
		this._weeklyEventContext = (models[0] as WeeklyChallengeEventV2Manager.EventContext);
		this._tierSize = this._weeklyEventContext.getTierAttained() + 1;
		// Each panel that initializes reloads the shared effect index from the saved flag.
		WeeklyChallengeEventV2_ProgressViewModel.lastSeenEffect = InventoryHelper.GetFlag("wpc_star_effect");
		// The spin begins after 0.1s, and StopSpin ends it 3s after that.
		if (WeeklyChallengeEventV2_GEM_MainViewModel.startNewChallenge)
		{
			base.StartCoroutine(this.StartSpin(0.1f));
		}
	}

	private IEnumerator StartSpin(float delay)
	{
		yield return new WaitForSeconds(delay);
		this.SetSpin(true, true);
		base.StartCoroutine(this.StopSpin(3f));
		yield break;
	}

	private IEnumerator StopSpin(float delay)
	{
		yield return new WaitForSeconds(delay);
		this.SetSpin(false, true);
		yield break;
	}

	private void SetSpin(bool spinning, bool playSound)
	{
		// Acts only on a real change, so a repeated call with the same value does nothing.
		// Stopping plays the stop sound when asked, ends the looping start sound and raises the
		// spin-rewards event with false. Starting sets the flag first, then raises the event with
		// true.
		if (this._isSpinning != spinning)
		{
			if (this._isSpinning)
			{
				if (playSound)
				{
					TormeVexNotifications.RaiseSound(this.reelStopSound, null);
				}
				SVSoundManager.Instance.StopLoopingSound(ProtoSoundGroup.fx, this.reelStartSound, 0f);
				(this._weeklyEventContext.manager as WeeklyChallengeEventV2Manager).RaiseSpinRewardsEvent(this._weeklyEventContext, false);
				this._isSpinning = false;
			}
			else
			{
				this._isSpinning = true;
				(this._weeklyEventContext.manager as WeeklyChallengeEventV2Manager).RaiseSpinRewardsEvent(this._weeklyEventContext, true);
				if (playSound)
				{
					TormeVexNotifications.RaiseSound(this.reelStartSound, null);
				}
			}
		}
	}

	public bool isSpinning
	{
		get
		{
			return this._isSpinning;
		}
	}

	public void Start()
	{
		TormeVexNotifications.ResourceChanged += this.OnResourceChanged;
		WeeklyChallengeEventV2Manager.OnResetState += this.onResetState;
		EventV2Manager.OnEventTransition += this.onStateChange;
		UISliderBinder.OnSlideTweenComplete += this.OnProgressBarUpdated;
		WeeklyChallengeEventV2_GEM_MainViewModel.OnLeaderboardConnectionChanged += this.OnLeaderboardConnectionChanged;
		WeeklyChallengeEventV2_GEM_MainViewModel.OnStartNewChallengeChanged += this.OnStartNewChallengeChanged;
	}

	public void Destroy()
	{
		TormeVexNotifications.ResourceChanged -= this.OnResourceChanged;
		WeeklyChallengeEventV2Manager.OnResetState -= this.onResetState;
		EventV2Manager.OnEventTransition -= this.onStateChange;
		UISliderBinder.OnSlideTweenComplete -= this.OnProgressBarUpdated;
		WeeklyChallengeEventV2_GEM_MainViewModel.OnLeaderboardConnectionChanged -= this.OnLeaderboardConnectionChanged;
		WeeklyChallengeEventV2_GEM_MainViewModel.OnStartNewChallengeChanged -= this.OnStartNewChallengeChanged;
	}

	public void onResetState(IEventTypeV2Context context)
	{
		this._tierSize = 0;
		WeeklyChallengeEventV2_ProgressViewModel.lastSeenEffect = 0;
		// Writing index 0 back to the saved flag lets the first tier effect show again.
		InventoryHelper.SetFlag("wpc_star_effect", WeeklyChallengeEventV2_ProgressViewModel.lastSeenEffect);
		base.NotifyPropertyChanged("getTierAttained");
		base.NotifyPropertyChanged("getPointsSlider");
		base.NotifyPropertyChanged("getCurrentEventPoints");
	}

	private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		if (!string.IsNullOrEmpty(itemName) && this._weeklyEventContext != null && itemName.Equals(this._weeklyEventContext.ProtoWeeklyChallengeEvent.eventPointsItemId))
		{
			// The tier count and all three effect flags depend on the attained tier, so each is
			// renotified whenever the points item changes.
			this._tierSize = this._weeklyEventContext.getTierAttained() + 1;
			base.NotifyPropertyChanged("getTierAttained");
			base.NotifyPropertyChanged("showTier1Effect");
			base.NotifyPropertyChanged("showTier2Effect");
			base.NotifyPropertyChanged("showTier3Effect");
			base.NotifyPropertyChanged("getPointsSlider");
			base.NotifyPropertyChanged("getCurrentEventPoints");
		}
	}

	private void onStateChange(IEventTypeV2Context context, EventV2StateBase newState)
	{
		// Transitions of other event types are ignored.
		if (context is WeeklyChallengeEventV2Manager.EventContext)
		{
			base.NotifyPropertyChanged("getStateName");
		}
	}

	public string getStateName
	{
		get
		{
			if (this._weeklyEventContext == null)
			{
				return string.Empty;
			}
			return EventV2Manager.GetEventStateNameStatic(this._weeklyEventContext.ProtoWeeklyChallengeEvent.id);
		}
	}

	public int getTierAttained
	{
		get
		{
			return this._tierSize;
		}
	}

	public IEventTypeV2Context getEventContext
	{
		get
		{
			return this._weeklyEventContext;
		}
	}

	/// <summary>
	/// Fixed indices 0, 1 and 2 for bronze, silver and gold.
	/// </summary>
	public int getBronzeTierIdx
	{
		get
		{
			return 0;
		}
	}

	public int getSilverTierIdx
	{
		get
		{
			return 1;
		}
	}

	public int getGoldTierIdx
	{
		get
		{
			return 2;
		}
	}

	[Observe(ObserveFrequency.Second)]
	public long getChallengeTimeLeft
	{
		get
		{
			// Uses the same backward-clock guard as the popup: the later of now and the stored
			// last timestamp is used and written back, and a non-positive end gives 0.
			long now = SVTime.CurrentUnix();
			if (now > this._weeklyEventContext.ChallengeLastTimestamp)
			{
				this._weeklyEventContext.ChallengeLastTimestamp = now;
			}
			else
			{
				now = this._weeklyEventContext.ChallengeLastTimestamp;
			}
			if (this._weeklyEventContext.ChallengeEndTimestamp <= 0L)
			{
				return 0L;
			}
			return this._weeklyEventContext.ChallengeEndTimestamp - now;
		}
	}

	public int getCurrentEventPoints
	{
		get
		{
			return InventoryHelper.Currency.GetCount(this._weeklyEventContext.ProtoWeeklyChallengeEvent.eventPointsItemId);
		}
	}

	public float getPointsSlider
	{
		get
		{
			// Read live from the context on every access.
			return this._weeklyEventContext.getTierNormalizedProgress();
		}
	}

	public float getPointsStart
	{
		get
		{
			// The start comes from the points saved when the last tween ended. If that maps to 0
			// or less, the bar starts at the current progress and shows no fill animation.
			float startProgress = this._weeklyEventContext.getTierNormalizedPointsForValue(this._weeklyEventContext.PrevEventPoints);
			if (startProgress <= 0f)
			{
				startProgress = this._weeklyEventContext.getTierNormalizedProgress();
			}
			return startProgress;
		}
	}

	public int[] getTierPoints
	{
		get
		{
			return this._weeklyEventContext.GetRewardThresholdFromSaveData;
		}
	}

	private void OnLeaderboardConnectionChanged(bool connected)
	{
		base.NotifyPropertyChanged("isCheckingLeaderboardConnection");
		base.NotifyPropertyChanged("isLeaderboardConnected");
	}

	public bool isCheckingLeaderboardConnection
	{
		get
		{
			// Reports not checking when the parent is not the main view.
			WeeklyChallengeEventV2_GEM_MainViewModel mainViewModel = this._parent as WeeklyChallengeEventV2_GEM_MainViewModel;
			return mainViewModel != null && mainViewModel.isCheckingLeaderboardConnection;
		}
	}

	public bool isLeaderboardConnected
	{
		get
		{
			WeeklyChallengeEventV2_GEM_MainViewModel mainViewModel = this._parent as WeeklyChallengeEventV2_GEM_MainViewModel;
			// Reports connected when the parent is not the main view.
			return mainViewModel == null || mainViewModel.isLeaderboardConnected;
		}
	}

	private void OnStartNewChallengeChanged(bool startNew)
	{
		base.NotifyPropertyChanged("startNewChallenge");
		// Stops any running spin without the stop sound, because playSound is false.
		this.SetSpin(false, false);
	}

	public bool startNewChallenge
	{
		get
		{
			return WeeklyChallengeEventV2_GEM_MainViewModel.startNewChallenge;
		}
	}

	public bool canSurfaceLeagues
	{
		get
		{
			return LeaderboardManager.areLeaguesEnabled;
		}
	}

	public bool canSurfaceTournament
	{
		get
		{
			return this._weeklyEventContext != null && this._weeklyEventContext.Tournament != null && this._weeklyEventContext.Tournament.CanSurfaceFeature;
		}
	}

	public bool isTournamentActive
	{
		get
		{
			return this._weeklyEventContext.Tournament != null && this._weeklyEventContext.Tournament.IsActive;
		}
	}

	public bool shouldShowBanner
	{
		get
		{
			// The banner shows for a tournament that can surface but is not active.
			return this._weeklyEventContext.Tournament != null && !this.isTournamentActive && this._weeklyEventContext.Tournament.CanSurfaceFeature;
		}
	}

	public bool hasFreeSpin
	{
		get
		{
			// True when any reel of an active tournament has a free spin or costs 0 to spin; false
			// when no tournament is active.
			if (this.isTournamentActive)
			{
				foreach (RewardReel rewardReel in this._weeklyEventContext.Tournament.Reels)
				{
					if (rewardReel.HasFreeSpin() || rewardReel.GetSpinPurchasePrice() == 0)
					{
						return true;
					}
				}
			}
			return false;
		}
	}

	public int getTournamentCurrentRank
	{
		get
		{
			if (this.isTournamentActive)
			{
				// CurrentRank is shifted by one, so 0 displays as 1; a result of 0 means no
				// tournament is active.
				return this._weeklyEventContext.Tournament.CurrentRank + 1;
			}
			return 0;
		}
	}

	public int getTournamentCurrentScore
	{
		get
		{
			if (this.isTournamentActive)
			{
				return this._weeklyEventContext.Tournament.CurrentScore;
			}
			return 0;
		}
	}

	public ProtoLeague getCurrentLeague
	{
		get
		{
			if (this._weeklyEventContext.Tournament != null && this._weeklyEventContext.Tournament.Leaderboard != null)
			{
				return this._weeklyEventContext.Tournament.Leaderboard.CurrentLeague;
			}
			return null;
		}
	}

	public string getCurrentLeagueIcon
	{
		get
		{
			ProtoRealLeague protoRealLeague = this.getCurrentLeague as ProtoRealLeague;
			if (protoRealLeague != null)
			{
				return protoRealLeague.leagueIcon;
			}
			return string.Empty;
		}
	}

	public bool doesCurrentLeagueHaveNumber
	{
		get
		{
			ProtoRealLeague protoRealLeague = this.getCurrentLeague as ProtoRealLeague;
			// A league number exists only for a real league whose level is above 0.
			return protoRealLeague != null && protoRealLeague.leagueLevel > 0;
		}
	}

	public string getCurrentLeagueNumber
	{
		get
		{
			ProtoRealLeague protoRealLeague = this.getCurrentLeague as ProtoRealLeague;
			if (protoRealLeague != null)
			{
				return protoRealLeague.GetLeagueNumber();
			}
			return string.Empty;
		}
	}

	public void SelectBonusTab()
	{
		for (Transform transform = base.transform.parent; transform != null; transform = transform.parent)
		{
			WeeklyChallengeEventV2_GEM_MainViewModel mainViewModel = this._parent as WeeklyChallengeEventV2_GEM_MainViewModel;
			if (mainViewModel != null)
			{
				mainViewModel.SelectBonusTab();
				break;
			}
		}
	}

	[Observe(ObserveFrequency.Second)]
	public int secondsUntilNextTournament
	{
		get
		{
			// Seconds from now until the next tournament starts, or 0 without a tournament. The
			// long difference is cast to int and goes negative once the start has passed.
			return (int)((this._weeklyEventContext.Tournament == null) ? 0L : (this._weeklyEventContext.Tournament.NextTournamentStartTimestamp - SVTime.CurrentUnix()));
		}
	}

	public bool showTier1Effect
	{
		get
		{
			// Each effect shows only while the stored index and the attained tier both equal its
			// slot. At tier 0 with index 0 the first effect shows; after one UpdateLastEffectSeen
			// call the index is 1 and it stops.
			return WeeklyChallengeEventV2_ProgressViewModel.lastSeenEffect == 0 && this._weeklyEventContext.getTierAttained() == 0;
		}
	}

	public bool showTier2Effect
	{
		get
		{
			return WeeklyChallengeEventV2_ProgressViewModel.lastSeenEffect == 1 && this._weeklyEventContext.getTierAttained() == 1;
		}
	}

	public bool showTier3Effect
	{
		get
		{
			return WeeklyChallengeEventV2_ProgressViewModel.lastSeenEffect == 2 && this._weeklyEventContext.getTierAttained() == 2;
		}
	}

	public void UpdateLastEffectSeen()
	{
		// Increments with no upper bound and stores the new index in the inventory flag.
		int nextEffect = WeeklyChallengeEventV2_ProgressViewModel.lastSeenEffect + 1;
		WeeklyChallengeEventV2_ProgressViewModel.lastSeenEffect = nextEffect;
		InventoryHelper.SetFlag("wpc_star_effect", nextEffect);
	}

	public void OnProgressBarUpdated(string bindProperty, float finalValue)
	{
		// Other bound sliders also raise this static event, so only the points slider property is
		// handled.
		if (bindProperty == "getPointsSlider")
		{
			this._weeklyEventContext.PrevEventPoints = this._weeklyEventContext.getCurrentEventPoints();
		}
	}

	public WCTournament_LeaderboardMember_RewardViewModel.RewardInfo[] getRewards
	{
		get
		{
			List<WCTournament_LeaderboardMember_RewardViewModel.RewardInfo> list = new List<WCTournament_LeaderboardMember_RewardViewModel.RewardInfo>();
			if (this._weeklyEventContext != null && this._weeklyEventContext.Tournament != null && this._weeklyEventContext.Tournament.Leaderboard != null)
			{
				// Rewards are previewed for rank index 0.
				string possibleRewardForRank = this._weeklyEventContext.Tournament.Leaderboard.GetPossibleRewardForRank(0);
				if (possibleRewardForRank != null)
				{
					List<BaseReward> possibleRewards = LootTableManager.Instance.PeekRewards(possibleRewardForRank, null);
					// The first pass detects whether any reward item has a prize box id; if one
					// does, the second pass leaves coin rewards out of the list.
					bool hasPrizeBox = false;
					BaseReward bonusReward = null;
					foreach (BaseReward rewardData in possibleRewards)
					{
						if (!hasPrizeBox)
						{
							ProtoInventoryItem protoInventoryItem = rewardData.ProtoItem as ProtoInventoryItem;
							if (protoInventoryItem != null && !string.IsNullOrEmpty(protoInventoryItem.prizeBoxId))
							{
								hasPrizeBox = true;
							}
						}
					}
					foreach (BaseReward baseReward in possibleRewards)
					{
						if (!hasPrizeBox || !(baseReward.ItemId == "coin"))
						{
							// Each entry is built with a count of 1.
							list.Add(new WCTournament_LeaderboardMember_RewardViewModel.RewardInfo(1, baseReward, baseReward == bonusReward));
						}
					}
				}
			}
			return list.ToArray();
		}
	}

	public string reelStartSound = "sndReelSpin";

	public string reelStopSound = "sndReelStop";

	private WeeklyChallengeEventV2Manager.EventContext _weeklyEventContext;

	private int _tierSize;

	private bool _isSpinning;

	private const string GET_POINTS_SLIDER_PROPERTY = "getPointsSlider";

	/// <summary>
	/// Static, so every panel instance shares the same index.
	/// </summary>
	private static int lastSeenEffect = 0;
}
