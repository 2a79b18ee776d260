using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;
using Solid.State;
using UnityEngine;

/// <summary>
/// The weekly challenge: each week the player collects event points toward three tiers of
/// reward cards, and a tournament leaderboard ranks the week's points. The week runs Active,
/// then Reward (the tier cards), TournamentReward (the rank's loot), LeaguePromote, and the
/// next week starts.
/// </summary>
public class WeeklyChallengeEventV2Manager : EventTypeV2Manager
{
	/// <summary>
	/// The feature whose clock the week runs on (SVTime.CurrentUnixWithFeatureOffset).
	/// </summary>
	public const string FEATURE_TIME = "WeeklyChallenge";

	public enum Trigger
	{
		ActivateForAll,
		ActivateForMe,
		StartChallenge,
		EndChallenge,
		EndReward,
		DisableEvent
	}

	public delegate void ResetStateHandler(IEventTypeV2Context context);

	public delegate void SpinRewardsHandler(IEventTypeV2Context context, bool isSpinning);

	/// <summary>
	/// Raised when a week's data has been reset for the next one.
	/// </summary>
	public static event ResetStateHandler OnResetState;

	/// <summary>
	/// Raised when the reward cards start or stop spinning.
	/// </summary>
	public static event SpinRewardsHandler OnSpinRewardsEvent;

	/// <summary>
	/// Raised with the tier rewards the player collects.
	/// </summary>
	public static event Action<List<KeyValuePair<string, int>>> OnRewardCollected;

	public static WeeklyChallengeEventV2Manager Instance { get; private set; }

	private SolidMachine<Trigger> _machine;

	public override IEventTypeV2Context Context { get; protected set; }

	public EventContext GetContext()
	{
		return this.Context as EventContext;
	}

	/// <summary>
	/// The context of the running weekly challenge, null when there is none.
	/// </summary>
	public static EventContext GetCurrentContext()
	{
		return Instance != null ? Instance.GetContext() : null;
	}

	/// <summary>
	/// The player's event points this week.
	/// </summary>
	public int CurrentPoints
	{
		get
		{
			EventContext context = GetContext();
			return context != null ? context.getCurrentEventPoints() : 0;
		}
	}

	public override void Awake()
	{
		Instance = this;
		SVEntityChunkManager.LoadAddedEntitiesComplete += this.OnEntitiesLoaded;
		SetUpMachine();
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		SVEntityChunkManager.LoadAddedEntitiesComplete -= this.OnEntitiesLoaded;
		if (_machine != null)
		{
			_machine.Stop();
		}
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// The machine runs for the player's own game only, once the world is loaded.
	/// </summary>
	public void OnEntitiesLoaded()
	{
		if (SVGameManager.VisitMode || _machine == null)
		{
			return;
		}
		_machine.Start();
		EventV2Manager.Instance.RaiseEventSessionStart(this.Context, _machine.CurrentState as EventV2StateBase);
	}

	public override void Initialize(ProtoEventV2 protoData)
	{
		base.Initialize(protoData);
		EventContext context = GetContext();
		ProtoWeeklyChallengeEventV2 proto = protoData as ProtoWeeklyChallengeEventV2;
		if (context == null || proto == null)
		{
			return;
		}
		if (proto.tournamentConfigs != null && proto.tournamentConfigs.Length > 0)
		{
			context.Tournament = new WeeklyChallengeTournamentContext(context, proto.tournamentConfigs[0]);
		}
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}

	private void SetUpMachine()
	{
		EventContext context = new EventContext();
		_machine = new SolidMachine<Trigger>(context);
		_machine.OnInvalidTrigger(this.OnInvalidTrigger);
		context.Machine = _machine;
		context.manager = this;
		this.Context = context;
		_machine.Transitioned += this.StateMachineOnTransitioned;

		_machine.State<WeeklyChallengeEventV2NotStartedState>().IsInitialState()
			.On(Trigger.ActivateForAll).GoesTo<WeeklyChallengeEventV2ActiveForAllState>()
			.On(Trigger.DisableEvent).GoesTo<WeeklyChallengeEventV2DisabledState>();
		_machine.State<WeeklyChallengeEventV2ActiveForAllState>()
			.On(Trigger.ActivateForMe).GoesTo<WeeklyChallengeEventV2ActiveForMeState>()
			.On(Trigger.DisableEvent).GoesTo<WeeklyChallengeEventV2DisabledState>();
		_machine.State<WeeklyChallengeEventV2ActiveForMeState>()
			.On(Trigger.StartChallenge).GoesTo<WeeklyChallengeEventV2TutorialState>()
			.On(Trigger.DisableEvent).GoesTo<WeeklyChallengeEventV2DisabledState>();
		_machine.State<WeeklyChallengeEventV2TutorialState>()
			.On(Trigger.StartChallenge).GoesTo<WeeklyChallengeEventV2ActiveState>();
		_machine.State<WeeklyChallengeEventV2ActiveState>()
			.On(Trigger.EndChallenge).GoesTo<WeeklyChallengeEventV2RewardState>();
		_machine.State<WeeklyChallengeEventV2RewardState>()
			.On(Trigger.EndReward).GoesTo<WeeklyChallengeEventV2TournamentRewardState>();
		_machine.State<WeeklyChallengeEventV2TournamentRewardState>()
			.On(Trigger.EndReward).GoesTo<WeeklyChallengeEventV2LeaguePromoteState>();
		_machine.State<WeeklyChallengeEventV2LeaguePromoteState>()
			.On(Trigger.StartChallenge).GoesTo<WeeklyChallengeEventV2CoolDownState>()
			.On(Trigger.DisableEvent).GoesTo<WeeklyChallengeEventV2DisabledState>();
		_machine.State<WeeklyChallengeEventV2CoolDownState>()
			.On(Trigger.StartChallenge).GoesTo<WeeklyChallengeEventV2ActiveState>();
		_machine.State<WeeklyChallengeEventV2DisabledState>();
	}

	private void OnInvalidTrigger(Type state, Trigger trigger)
	{
		ThrowInvalidTriggerError(state, trigger.ToString());
	}

	private void StateMachineOnTransitioned(object sender, TransitionedEventArgs eventArgs)
	{
		SolidMachine<Trigger> machine = sender as SolidMachine<Trigger>;
		if (machine == null)
		{
			return;
		}
		EventV2Manager.Instance.RaiseEventTransition(this.Context, machine.CurrentState as EventV2StateBase);
	}

	/// <summary>
	/// The tier thresholds a threshold's data gives: its base value times each tier's
	/// multiplier.
	/// </summary>
	public int[] CalculateArbitraryTierValues(ProtoWeeklyChallengeEventV2Threshold threshold)
	{
		if (threshold == null || threshold.tierMultipliers == null)
		{
			return null;
		}
		float baseValue = threshold.tierBaseValue != null ? threshold.tierBaseValue.EvaluateOrDefault(0f) : 0f;
		int[] values = new int[threshold.tierMultipliers.Length];
		for (int i = 0; i < values.Length; i++)
		{
			values[i] = Mathf.RoundToInt(baseValue * threshold.tierMultipliers[i]);
		}
		return values;
	}

	private readonly List<int> _newlyAttainedTiers = new List<int>();

	/// <summary>
	/// Raised when the player picks a reward card: the context, its tier and its slot.
	/// </summary>
	public static event Action<IEventTypeV2Context, int, int> OnRewardSelected;

	/// <summary>
	/// Keeps a tier the player just reached this week, until its cards were shown.
	/// </summary>
	public void AddNewlyAttainedTier(int tier)
	{
		if (!_newlyAttainedTiers.Contains(tier))
		{
			_newlyAttainedTiers.Add(tier);
		}
	}

	public List<int> GetNewlyAttainedTier()
	{
		return _newlyAttainedTiers;
	}

	public void RemoveAllNewlyAttainedTiers()
	{
		_newlyAttainedTiers.Clear();
	}

	public void RaiseSpinRewardsEvent(IEventTypeV2Context context, bool isSpinning)
	{
		RaiseSpinRewards(context, isSpinning);
	}

	public void RaiseRewardSelected(IEventTypeV2Context context, int tierIdx, int slotIdx)
	{
		if (OnRewardSelected != null)
		{
			OnRewardSelected(context, tierIdx, slotIdx);
		}
	}

	public void RaiseResetState(IEventTypeV2Context context)
	{
		if (OnResetState != null)
		{
			OnResetState(context);
		}
	}

	public static void RaiseSpinRewards(IEventTypeV2Context context, bool isSpinning)
	{
		if (OnSpinRewardsEvent != null)
		{
			OnSpinRewardsEvent(context, isSpinning);
		}
	}

	public static void RaiseRewardCollected(List<KeyValuePair<string, int>> rewards)
	{
		if (OnRewardCollected != null)
		{
			OnRewardCollected(rewards);
		}
	}

	public override EventV2StateBase GetState()
	{
		return _machine != null ? _machine.CurrentState as EventV2StateBase : null;
	}

	public override string GetStateName()
	{
		if (_machine == null || _machine.CurrentState == null)
		{
			return string.Empty;
		}
		return _machine.CurrentState.GetType().Name;
	}

	public override BlobSaveDictionary GetBlobDataToSave()
	{
		EventContext context = GetContext();
		if (context == null || _machine == null || _machine.CurrentState == null)
		{
			return null;
		}
		return new BlobSaveDictionary
		{
			{ "State", _machine.CurrentState.GetType().ToString() },
			{ "Context", context.GetBlobDataToSave() }
		};
	}

	public override void RestoreFromBlobData(Dictionary<string, object> savedData)
	{
		EventContext context = GetContext();
		if (context == null || savedData == null)
		{
			return;
		}
		Dictionary<string, object> contextData = savedData.GetDictionary("Context");
		if (contextData != null)
		{
			context.RestoreFromBlobData(contextData);
		}
		string state = savedData.GetOrDefault("State", string.Empty);
		if (!string.IsNullOrEmpty(state))
		{
			_machine.SetStateFromStorage(state);
		}
	}

	/// <summary>
	/// Runtime data of the weekly challenge: the week's times, its tier thresholds and reward
	/// cards, the points history and the tournament.
	/// </summary>
	public class EventContext : EventTypeV2Context
	{
		/// <summary>
		/// One reward card of a tier: an item and its amount.
		/// </summary>
		public class Reward
		{
			public string ItemName;
			public int Amount;

			public Reward(string itemName, int amount)
			{
				ItemName = itemName;
				Amount = amount;
			}
		}

		private int[] _thresholds;
		private Reward[][] _rewardCards;
		private WeeklyChallengeEventV2ScoreHistory _history = new WeeklyChallengeEventV2ScoreHistory();

		public EventContext()
		{
			ChallengeStartTimestamp = -1;
			ChallengeCooldownTimestamp = -1;
		}

		public override object Machine { get; set; }

		public ProtoWeeklyChallengeEventV2 ProtoWeeklyChallengeEvent
		{
			get { return this.ProtoEventV2 as ProtoWeeklyChallengeEventV2; }
		}

		public WeeklyChallengeTournamentContext Tournament { get; set; }

		/// <summary>
		/// Start of the current week, -1 before it was set.
		/// </summary>
		public long ChallengeStartTimestamp { get; set; }

		public long ChallengeCooldownTimestamp { get; set; }

		/// <summary>
		/// The latest time seen in this challenge, so a clock set back cannot reopen a week.
		/// </summary>
		public long ChallengeLastTimestamp { get; set; }

		public long ChallengeEndTimestamp
		{
			get { return ChallengeStartTimestamp < 0 ? CalculateCurrentChallengeEndTimestamp() : ChallengeStartTimestamp + ChallengeTimeSeconds; }
		}

		private long ChallengeTimeSeconds
		{
			get { return ProtoWeeklyChallengeEvent != null ? ProtoWeeklyChallengeEvent.challengeTimeSeconds : 0; }
		}

		public int TotalCompletions { get; set; }

		/// <summary>
		/// The points of the week before.
		/// </summary>
		public int PrevEventPoints { get; set; }

		/// <summary>
		/// The event is switched off when it has ended for everybody.
		/// </summary>
		public bool ShouldDisable
		{
			get { return this.EndTimestamp > 0 && SVTime.CurrentUnix() >= this.EndTimestamp; }
		}

		/// <summary>
		/// The start of the week that now falls in: weeks follow each other from the event's
		/// start, each lasting the challenge time.
		/// </summary>
		public long CalculateCurrentChallengeStartTimestamp()
		{
			long length = ChallengeTimeSeconds;
			if (length <= 0)
			{
				return this.StartTimestamp;
			}
			long now = SVTime.CurrentUnix();
			if (now < this.StartTimestamp)
			{
				return this.StartTimestamp;
			}
			return this.StartTimestamp + ((now - this.StartTimestamp) / length) * length;
		}

		public long CalculateCurrentChallengeEndTimestamp()
		{
			return CalculateCurrentChallengeStartTimestamp() + ChallengeTimeSeconds;
		}

		public int getCurrentEventPoints()
		{
			ProtoWeeklyChallengeEventV2 proto = ProtoWeeklyChallengeEvent;
			if (proto == null || string.IsNullOrEmpty(proto.eventPointsItemId) || InventoryHelper.Currency == null)
			{
				return 0;
			}
			return InventoryHelper.Currency.GetCount(proto.eventPointsItemId);
		}

		public int[] GetRewardThresholdFromSaveData
		{
			get { return _thresholds; }
		}

		/// <summary>
		/// Starts the week: its start time, the tier thresholds (the threshold's base value times
		/// each tier's multiplier) and the reward cards of each tier, rolled from its loot table.
		/// </summary>
		public void SetRewardThresholdSaveData()
		{
			ChallengeStartTimestamp = CalculateCurrentChallengeStartTimestamp();
			ChallengeLastTimestamp = SVTime.CurrentUnix();
			ProtoWeeklyChallengeEventV2 proto = ProtoWeeklyChallengeEvent;
			if (proto == null || proto.thresholds == null || proto.thresholds.Length == 0)
			{
				_thresholds = null;
				return;
			}
			WeeklyChallengeEventV2Manager weeklyManager = this.manager as WeeklyChallengeEventV2Manager;
			_thresholds = weeklyManager != null ? weeklyManager.CalculateArbitraryTierValues(proto.thresholds[0]) : null;
			if (_thresholds == null)
			{
				_thresholds = new int[0];
			}
			RollRewardCards();
		}

		private void RollRewardCards()
		{
			ProtoWeeklyChallengeEventV2 proto = ProtoWeeklyChallengeEvent;
			int tiers = _thresholds != null ? _thresholds.Length : 0;
			_rewardCards = new Reward[tiers][];
			for (int tier = 0; tier < tiers; tier++)
			{
				_rewardCards[tier] = new Reward[Math.Max(proto.numSlotsPerTier, 0)];
				string lootTableId = GetLootTableForTier(tier);
				for (int slot = 0; slot < _rewardCards[tier].Length; slot++)
				{
					if (string.IsNullOrEmpty(lootTableId) || LootTableManager.Instance == null)
					{
						continue;
					}
					KeyValuePair<string, int> roll = LootTableManager.Instance.RollSingleRandom(lootTableId);
					_rewardCards[tier][slot] = new Reward(roll.Key, roll.Value);
				}
			}
		}

		private string GetLootTableForTier(int tier)
		{
			ProtoWeeklyChallengeEventV2 proto = ProtoWeeklyChallengeEvent;
			if (proto == null || proto.rewardTiers == null)
			{
				return null;
			}
			foreach (ProtoWeeklyChallengeRewardTier rewardTier in proto.rewardTiers)
			{
				if (rewardTier != null && rewardTier.tierIdx == tier)
				{
					return rewardTier.lootTableId;
				}
			}
			return null;
		}

		public Reward GetRewardCardTier(int tierIdx, int slotIdx)
		{
			if (_rewardCards == null || tierIdx < 0 || tierIdx >= _rewardCards.Length || slotIdx < 0 || slotIdx >= _rewardCards[tierIdx].Length)
			{
				return null;
			}
			return _rewardCards[tierIdx][slotIdx];
		}

		/// <summary>
		/// The highest tier whose threshold the points reached, -1 for none.
		/// </summary>
		public int getTierAttained()
		{
			if (_thresholds == null)
			{
				return -1;
			}
			int points = getCurrentEventPoints();
			int tier = -1;
			for (int i = 0; i < _thresholds.Length; i++)
			{
				if (points >= _thresholds[i])
				{
					tier = i;
				}
			}
			return tier;
		}

		/// <summary>
		/// Points on a 0..1 scale where each tier takes an equal part.
		/// </summary>
		public float getTierNormalizedPointsForValue(int points)
		{
			if (_thresholds == null || _thresholds.Length == 0)
			{
				return 0f;
			}
			float part = 1f / _thresholds.Length;
			int previous = 0;
			for (int i = 0; i < _thresholds.Length; i++)
			{
				if (points < _thresholds[i])
				{
					int span = _thresholds[i] - previous;
					float inTier = span > 0 ? (float)(points - previous) / span : 0f;
					return part * i + part * Mathf.Clamp01(inTier);
				}
				previous = _thresholds[i];
			}
			return 1f;
		}

		public float getTierNormalizedProgress()
		{
			return getTierNormalizedPointsForValue(getCurrentEventPoints());
		}

		private List<KeyValuePair<string, int>> GetWonRewards()
		{
			List<KeyValuePair<string, int>> rewards = new List<KeyValuePair<string, int>>();
			int tier = getTierAttained();
			for (int t = 0; t <= tier && _rewardCards != null && t < _rewardCards.Length; t++)
			{
				foreach (Reward reward in _rewardCards[t])
				{
					if (reward != null && !string.IsNullOrEmpty(reward.ItemName))
					{
						rewards.Add(new KeyValuePair<string, int>(reward.ItemName, reward.Amount));
					}
				}
			}
			return rewards;
		}

		/// <summary>
		/// The player collects the cards of the tiers reached.
		/// </summary>
		public void CollectRewards()
		{
			RaiseRewardCollected(GetWonRewards());
		}

		/// <summary>
		/// Adds the cards of the tiers reached to the inventory.
		/// </summary>
		public void GrantRatingsRewards()
		{
			foreach (KeyValuePair<string, int> reward in GetWonRewards())
			{
				InventoryHelper.AddItem("currency", reward.Key, reward.Value, "weekly_challenge_reward");
			}
		}

		public void AddWeeklyHistory(int points, int tierIdx)
		{
			_history.UpdateHistory(points, tierIdx);
		}

		public WeeklyChallengeEventV2ScoreHistory GetWeeklyHistory()
		{
			return _history;
		}

		/// <summary>
		/// Clears the week for the next one: the points go to PrevEventPoints, then are taken out
		/// of the inventory when asked, and the thresholds and cards are dropped.
		/// </summary>
		public void ResetBlobData(bool clearPoints)
		{
			int points = getCurrentEventPoints();
			PrevEventPoints = points;
			if (clearPoints && points > 0 && ProtoWeeklyChallengeEvent != null)
			{
				InventoryHelper.AddItem("currency", ProtoWeeklyChallengeEvent.eventPointsItemId, -points, "weekly_challenge_reset");
			}
			ChallengeStartTimestamp = -1;
			ChallengeCooldownTimestamp = -1;
			_thresholds = null;
			_rewardCards = null;
		}

		public override BlobSaveDictionary GetBlobDataToSave()
		{
			BlobSaveDictionary data = new BlobSaveDictionary
			{
				{ "st", ChallengeStartTimestamp },
				{ "ct", ChallengeCooldownTimestamp },
				{ "lt", ChallengeLastTimestamp },
				{ "tc", TotalCompletions },
				{ "pp", PrevEventPoints },
				{ "hist", _history.GetBlobDataToSave() }
			};
			if (_thresholds != null)
			{
				BlobSaveList thresholds = new BlobSaveList();
				foreach (int threshold in _thresholds)
				{
					thresholds.Add(threshold);
				}
				data.Add("th", thresholds);
			}
			if (_rewardCards != null)
			{
				BlobSaveList cards = new BlobSaveList();
				foreach (Reward[] tier in _rewardCards)
				{
					foreach (Reward reward in tier)
					{
						cards.Add(reward != null ? reward.ItemName + ":" + reward.Amount : string.Empty);
					}
				}
				data.Add("rc", cards);
			}
			if (Tournament != null)
			{
				data.Add("tour", Tournament.GetBlobDataToSave());
			}
			return data;
		}

		public override void RestoreFromBlobData(Dictionary<string, object> savedData)
		{
			ChallengeStartTimestamp = savedData.GetOrDefault("st", -1L);
			ChallengeCooldownTimestamp = savedData.GetOrDefault("ct", -1L);
			ChallengeLastTimestamp = savedData.GetOrDefault("lt", 0L);
			TotalCompletions = savedData.GetOrDefault("tc", 0);
			PrevEventPoints = savedData.GetOrDefault("pp", 0);
			Dictionary<string, object> history = savedData.GetDictionary("hist");
			if (history != null)
			{
				_history = new WeeklyChallengeEventV2ScoreHistory(history);
			}
			List<object> thresholds = savedData.GetOrDefault("th", (List<object>)null);
			if (thresholds != null)
			{
				_thresholds = thresholds.ConvertAll(t => Convert.ToInt32(t)).ToArray();
			}
			List<object> cards = savedData.GetOrDefault("rc", (List<object>)null);
			if (cards != null && _thresholds != null && ProtoWeeklyChallengeEvent != null)
			{
				int slots = Math.Max(ProtoWeeklyChallengeEvent.numSlotsPerTier, 0);
				_rewardCards = new Reward[_thresholds.Length][];
				for (int tier = 0; tier < _thresholds.Length; tier++)
				{
					_rewardCards[tier] = new Reward[slots];
					for (int slot = 0; slot < slots; slot++)
					{
						int index = tier * slots + slot;
						string card = index < cards.Count ? cards[index] as string : null;
						int colon = card != null ? card.LastIndexOf(':') : -1;
						if (colon > 0)
						{
							_rewardCards[tier][slot] = new Reward(card.Substring(0, colon), int.Parse(card.Substring(colon + 1)));
						}
					}
				}
			}
			Dictionary<string, object> tournament = savedData.GetDictionary("tour");
			if (tournament != null && Tournament != null)
			{
				Tournament.RestoreFromBlobData(tournament);
			}
		}
	}

	/// <summary>
	/// The week's tournament: a leaderboard (real, or faux when there is none) ranking the
	/// week's points, buff reels, and the rank's loot paid out once the week ends.
	/// </summary>
	public class WeeklyChallengeTournamentContext
	{
		private const string kNotifTournamentEnd = "WCT_End";

		/// <summary>
		/// Raised with the tournament id and the rewards rolled when the rank's loot was paid.
		/// </summary>
		public static event Action<string, List<BaseReward>> OnTournamentCollectionComplete;

		private readonly EventContext _context;
		private readonly ProtoWeeklyChallengeTournament _data;
		private bool _finalScoresRequested;
		private bool _finalScoresReceived;

		public WeeklyChallengeTournamentContext(EventContext context, ProtoWeeklyChallengeTournament data)
		{
			_context = context;
			_data = data;
			List<RewardReel> reels = new List<RewardReel>();
			if (data != null && data.tournamentBuffReels != null)
			{
				foreach (ProtoRewardReel reel in data.tournamentBuffReels)
				{
					reels.Add(new RewardReel(reel));
				}
			}
			Reels = reels.ToArray();
		}

		public string Id
		{
			get { return _data != null ? _data.id : null; }
		}

		public RewardReel[] Reels { get; private set; }

		public PeriodicLeaderboard Leaderboard { get; private set; }

		/// <summary>
		/// Points were scored on the week's board and its loot has not been paid yet.
		/// </summary>
		public bool NeedsPayout { get; private set; }

		public bool IsActive
		{
			get { return Leaderboard != null && Leaderboard.IsActive; }
		}

		/// <summary>
		/// The tournament is shown once its leaderboard is unlocked for the player.
		/// </summary>
		public bool CanSurfaceFeature
		{
			get { return Leaderboard != null && Leaderboard.IsUnlocked; }
		}

		public int CurrentScore
		{
			get { return Leaderboard != null ? Leaderboard.GetPlayerScore() : 0; }
			set
			{
				if (Leaderboard == null || !Leaderboard.IsActive)
				{
					return;
				}
				Leaderboard.SetPlayerScore(value);
				NeedsPayout = value > 0;
			}
		}

		/// <summary>
		/// The player's rank from 0; -1 off the board.
		/// </summary>
		public int CurrentRank
		{
			get { return Leaderboard != null ? Leaderboard.GetCurrentRank() : -1; }
		}

		public long TournamentEndTimestamp
		{
			get { return Leaderboard != null ? Leaderboard.EndTimestamp : 0; }
		}

		public long NextTournamentStartTimestamp
		{
			get { return Leaderboard != null ? Leaderboard.NextStartTimestamp : 0; }
		}

		/// <summary>
		/// The real leaderboard when the manager has it, else the faux one.
		/// </summary>
		public void AssignLeaderboard()
		{
			if (LeaderboardManager.Instance == null || _data == null)
			{
				return;
			}
			AbstractLeaderboard leaderboard = null;
			if (!string.IsNullOrEmpty(_data.realLeaderboardId))
			{
				leaderboard = LeaderboardManager.Instance.GetLeaderboardById(_data.realLeaderboardId);
			}
			if (leaderboard == null && !string.IsNullOrEmpty(_data.fauxLeaderboardId))
			{
				leaderboard = LeaderboardManager.Instance.GetLeaderboardById(_data.fauxLeaderboardId);
			}
			Leaderboard = leaderboard as PeriodicLeaderboard;
			_finalScoresRequested = false;
			_finalScoresReceived = false;
		}

		/// <summary>
		/// Takes the leaderboard once the leaderboards are there.
		/// </summary>
		public void CheckInitialize()
		{
			if (Leaderboard == null)
			{
				AssignLeaderboard();
			}
		}

		/// <summary>
		/// A real board's final ranks come from the server once; a faux board has them.
		/// </summary>
		public bool NeedFinalScores()
		{
			return Leaderboard is RealLeaderboard && !_finalScoresReceived;
		}

		public void GetFinalScores()
		{
			if (_finalScoresRequested || Leaderboard == null)
			{
				return;
			}
			_finalScoresRequested = true;
			Leaderboard.RefreshScores(success =>
			{
				_finalScoresRequested = false;
				_finalScoresReceived = success;
			}, true);
		}

		public void ScheduleNotifications()
		{
			if (LocalNotificationManager.Instance == null || !IsActive)
			{
				return;
			}
			LocalNotificationManager.Instance.RemoveLocalNotification(kNotifTournamentEnd);
			LocalNotif notif = new LocalNotif(kNotifTournamentEnd, 2, ZLoc.T("App", kNotifTournamentEnd), TournamentEndTimestamp, "timer_feature_ready", "weekly_challenge");
			LocalNotificationManager.Instance.SetLocalNotification(notif);
		}

		public void TryScheduleNotifications()
		{
			if (IsActive)
			{
				ScheduleNotifications();
			}
		}

		public void ExpireReels()
		{
			foreach (RewardReel reel in Reels)
			{
				reel.ExpireReel();
			}
		}

		/// <summary>
		/// Rolls the loot of the player's rank, adds it to the inventory and tells the listeners.
		/// </summary>
		public void CollectTournamentRewards()
		{
			List<BaseReward> rolled = new List<BaseReward>();
			string lootTableId = Leaderboard != null ? Leaderboard.GetRewardForCurrentRank() : null;
			if (!string.IsNullOrEmpty(lootTableId) && LootTableManager.Instance != null)
			{
				foreach (KeyValuePair<string, int> loot in LootTableManager.Instance.RollDoobers(lootTableId))
				{
					InventoryHelper.AddItem("currency", loot.Key, loot.Value, "weekly_tournament_reward");
					rolled.Add(new BaseReward(loot.Key, loot.Value));
				}
			}
			NeedsPayout = false;
			if (OnTournamentCollectionComplete != null)
			{
				OnTournamentCollectionComplete(Id, rolled);
			}
		}

		/// <summary>
		/// A real board pays out through the server: offline, the player is asked to connect.
		/// </summary>
		public bool ShouldPromptOnlineCollect()
		{
			return NeedsPayout && Leaderboard is RealLeaderboard && Application.internetReachability == NetworkReachability.NotReachable;
		}

		public void PromptOnlineCollect()
		{
			ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "WeeklyChallenge_GEM_Info_Tournament_Connect"), 2);
		}

		public List<string> GetPlayerBoostIds()
		{
			return PlayerLeaderboardMember.GetPlayerBoosts();
		}

		public string GetPlayerTopBoostId()
		{
			List<string> boosts = GetPlayerBoostIds();
			return boosts != null && boosts.Count > 0 ? boosts[0] : string.Empty;
		}

		/// <summary>
		/// The payout still owed and the buff reels (their state and the rewards a spin granted).
		/// </summary>
		public BlobSaveDictionary GetBlobDataToSave()
		{
			BlobSaveList reels = new BlobSaveList();
			foreach (RewardReel reel in Reels)
			{
				reels.Add(reel.GetBlobDataToSave());
			}
			return new BlobSaveDictionary
			{
				{ "pay", NeedsPayout },
				{ "reels", reels }
			};
		}

		public void RestoreFromBlobData(Dictionary<string, object> savedData)
		{
			NeedsPayout = savedData.GetOrDefault("pay", false);
			List<Dictionary<string, object>> reels = savedData.GetList<Dictionary<string, object>>("reels");
			for (int i = 0; reels != null && i < reels.Count && i < Reels.Length; i++)
			{
				Reels[i].RestoreFromBlobData(reels[i]);
			}
		}
	}
}
