/*
 * Drives the coop event through a SolidMachine keyed by Trigger. EventContext holds the challenge
 * index and derives the current challenge data, theme, live challenge and bonus quest from the
 * event proto. Awake subscribes to game events and builds the state graph, and Initialize fills
 * the context from the proto and registers this and the merchant for user blob saves.
 * OnEntitiesLoaded starts the machine once the alliance is initialized. The flow runs not started,
 * active for all, tutorial, cooldown, challenge active, challenge reward and back to cooldown,
 * then end sequence, mega reward and ended. Saving stores the state's type name and the challenge
 * index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Solid.State;

public class CoopEventV2Manager : EventTypeV2Manager
{
	/// <summary>
	/// Triggers are reused across states: RewardEvent moves cooldown to end sequence and end
	/// sequence to mega reward, and StartEvent means different targets from active-for-all,
	/// tutorial and reset.
	/// </summary>
	public enum Trigger
	{
		ActivateForAll,
		StartEvent,
		RewardEvent,
		EndEvent,
		StartSharedGoal,
		RewardSharedGoal,
		EndSharedGoal,
		Reset
	}

	public class EventContext : EventTypeV2Context
	{
		/// <summary>
		/// Holds the SolidMachine&lt;Trigger&gt; set in SetUpMachine, typed as object;
		/// OnTutorialStartClick casts it back.
		/// </summary>
		public override object Machine { get; set; }

		/// <summary>
		/// The current index (-1 is coopEvent not yet started) of the challenge the player is in that corresponds to the challenges array in coopData
		/// </summary>
		public int ChallengeIndex { get; set; }

		/// <summary>
		/// The EventV2 Merchant component. This handles bonus payouts and bonus chance based on current event points
		/// </summary>
		public CoopEventV2MerchantComponent EventV2MerchantComponent { get; set; }

		/// <summary>
		/// The Player collects event points though this inventoryID. Used to calculate bonus chance for lucky offers based on current event points
		/// </summary>
		public string EventPointsItemId { get; set; }

		/// <summary>
		/// Data from the current coop challenge
		/// </summary>
		public ProtoCoopChallenge CurrentChallengeData
		{
			get
			{
				// The challenges array must be non-null when the proto is coop, since its Length
				// is read unchecked; an index of -1 or past the end gives null.
				if (ChallengeIndex >= 0 && ProtoEventV2 is ProtoCoopEventV2 && ChallengeIndex < (ProtoEventV2 as ProtoCoopEventV2).challenges.Length)
				{
					return (ProtoEventV2 as ProtoCoopEventV2).challenges[ChallengeIndex];
				}

				return null;
			}
		}

		/// <summary>
		/// Current Challenge Theme
		/// </summary>
		public ProtoCoopChallengeTheme CurrentChallengeTheme
		{
			get
			{
				// Needs a current alliance as well as a valid index; without one no theme is
				// returned, and the merchant is not switched.
				if (ProtoEventV2 is ProtoCoopEventV2 && ChallengeIndex >= 0 && AllianceManager.CurrentAlliance != null && ChallengeIndex < (ProtoEventV2 as ProtoCoopEventV2).challenges.Length)
				{
					var protoCoopData = ProtoEventV2 as ProtoCoopEventV2;
					var themes = protoCoopData.themes;
					long allianceId;
					long.TryParse(AllianceManager.CurrentAlliance.Id, out allianceId);
					// An unparseable alliance id leaves allianceId 0. Example: id "47", index 1, 5
					// themes gives ((47 % 20) + 1) % 5 = 8 % 5 = 3, so consecutive challenges
					// rotate through the themes from an alliance-based offset.
					return themes[((allianceId % 20) + ChallengeIndex) % themes.Length];
				}

				return null;
			}
		}

		/// <summary>
		/// Returns the current CoopChallenge the player is on
		/// </summary>
		public CoopChallenge CurrentChallenge
		{
			get
			{
				if (CurrentChallengeData != null && CoopChallengeManager.Instance != null)
				{
					// Returns null until CoopChallengeManager holds a challenge for this event ID
					// and challenge id; the challenge active state creates one on entry when
					// missing.
					return CoopChallengeManager.Instance.getChallengeByGroupAndId(ID, CurrentChallengeData.challengeId);
				}

				return null;
			}
		}

		public ProtoQuestTask CurrentBonusQuestTask
		{
			get
			{
				ProtoQuestTask curentTask = null;
				var protoCoopData = ProtoEventV2 as ProtoCoopEventV2;
				SVQuestManager sv = SVQuestManager.Instance;
				if (protoCoopData == null || sv == null)
				{
					return curentTask;
				}

				//This handles the complete quests but has not been collected
				ProtoQuest proto = sv.GetQuest(protoCoopData.firstBonusQuestId);
				// Walks the questline past completed quests and stops at the first quest not
				// complete or at the last one. Example: A complete, then B incomplete, then C
				// yields B.
				while (sv.GetNextInQuestline(proto) != null && sv.GetState(proto.id) == ProtoQuestState.Complete)
				{
					proto = sv.GetNextInQuestline(proto);
				}

				if (proto == null)
				{
					return curentTask;
				}

				// Each failing task overwrites the result, so this returns the last unfinished
				// task in the quest, or null when every task passes.
				for (var i = 0; i < proto.tasks.Length; i++)
				{
					if (!sv.CheckTask(proto.tasks[i]))
					{
						curentTask = proto.tasks[i];
					}

				}

				return curentTask;
			}
		}

		/// <summary>
		/// Set by OnEventPointsAdded and consumed by HandleDialogClosing, which completes the quest
		/// when the main event dialog closes.
		/// </summary>
		public bool IsBonusQuestComplete { get; set; }

		public ProtoQuest CurrentBonusQuest
		{
			get
			{
				var protoCoopData = ProtoEventV2 as ProtoCoopEventV2;
				SVQuestManager sv = SVQuestManager.Instance;

				if (protoCoopData == null || sv == null)
					return null;

				ProtoQuest proto = sv.GetQuest(protoCoopData.firstBonusQuestId);
				// Same walk as CurrentBonusQuestTask, returning the quest rather than a task.
				while (sv.GetNextInQuestline(proto) != null && sv.GetState(proto.id) == ProtoQuestState.Complete)
				{
					proto = sv.GetNextInQuestline(proto);
				}

				return proto;
			}
		}
		
		public override BlobSaveDictionary GetBlobDataToSave()
		{
			// Only ChallengeIndex is persisted; the other context values are filled by Initialize
			// from the proto.
			return new BlobSaveDictionary {
				{ "ChallengeIndex", ChallengeIndex } 
			};
		}

		public override void RestoreFromBlobData(Dictionary<string,object> savedData)
		{
			// A missing key restores 0, the first challenge, not the -1 that Initialize uses for
			// not started.
			ChallengeIndex = savedData.GetOrDefault("ChallengeIndex", 0);
		}

	}


	public CoopEventV2Manager() : base()
	{
	}

	/// <summary>
	/// Set once in SetUpMachine to the EventContext shared with the machine.
	/// </summary>
	public override IEventTypeV2Context Context { get; protected set; }

	/// <summary>
	/// Returns null when Context is not an EventContext, which every caller checks.
	/// </summary>
	public EventContext GetContext ()
	{
		var convert = Context as EventContext;
		return convert;
	}

	#region Fields
	private SolidMachine<Trigger> _machine;
	#endregion

	#region Event Type V2 Interface

	public override EventV2StateBase GetState()
	{
		if (_machine == null)
		{
			return null;
		}

		return _machine.CurrentState as EventV2StateBase;
	}

	public override string GetStateName()
	{
		if (_machine == null || _machine.CurrentState == null)
		{
			return string.Empty;
		}
		
		// Gives the short type name, while GetBlobDataToSave stores the full type name from
		// ToString.
		return _machine.CurrentState.GetType().Name;
	}
	#endregion

	/// <summary>
	/// MonoBehavior callback when script instance is being loaded.
	/// </summary>
	public override void Awake()
	{
		// Handlers are hooked and the machine built here, but the machine is not started until
		// OnEntitiesLoaded.
		SVEntityChunkManager.LoadAddedEntitiesComplete += OnEntitiesLoaded;
		EventV2MerchantComponent.OnEventPointsAdded += OnEventPointsAdded;
		CoopChallengeManager.OnCoopChallengeCompleted += HandleOnCoopChallengeCompleted;
		AllianceManager.AllianceQuit += HandleAllianceQuit;
		SVQuestManager.RewardGrant += HandleOnGrantRewards;
		SVDialog.DialogClosing += HandleDialogClosing;
		AllianceManager.StartEventV2 += OnTutorialStartClick;
		SetUpMachine();
	}

	/// <summary>
	/// MonoBehavior callback when object is about to be destroyed.
	/// </summary>
	public override void OnDestroy()
	{
		base.OnDestroy();
		SVEntityChunkManager.LoadAddedEntitiesComplete -= OnEntitiesLoaded;
		EventV2MerchantComponent.OnEventPointsAdded -= OnEventPointsAdded;
		CoopChallengeManager.OnCoopChallengeCompleted -= HandleOnCoopChallengeCompleted;
		AllianceManager.StartEventV2 -= OnTutorialStartClick;
		SVQuestManager.RewardGrant-= HandleOnGrantRewards;
		SVDialog.DialogClosing -= HandleDialogClosing;
		AllianceManager.AllianceQuit -= HandleAllianceQuit;
		// Also drops the AllianceInitialized handler that OnEntitiesLoaded adds while waiting for
		// the alliance.
		AllianceManager.AllianceInitialized -= OnEntitiesLoaded;
		if (_machine != null)
		{
			_machine.Stop();
		}
	}

	/// <summary>
	/// Entity chunk loaded callback, start the machine
	/// </summary>
	public void OnEntitiesLoaded()
	{
		// In visit mode the machine is never started.
		if (SVGameManager.VisitMode)
		{
			return;
		}

		// A challenge takes its goal and theme from the player's alliance, so the machine starts
		// once the alliance is known.
		AllianceManager.AllianceInitialized -= OnEntitiesLoaded;
		// Removing the handler first keeps it registered at most once, whether this runs from
		// chunk loading or from AllianceInitialized.
		if (!AllianceManager.IsAllianceInitialized)
		{
			AllianceManager.AllianceInitialized += OnEntitiesLoaded;
			return;
		}

		if (_machine != null)
		{
			_machine.Start();
		}

		// Reports the session start with whatever state the machine is in after Start, which may
		// be a restored state.
		EventV2Manager.Instance.RaiseEventSessionStart(Context, _machine.CurrentState as EventV2StateBase);

		StartCoroutine(TestEventZRuntime());
	}

	/// <summary>
	/// Called to initialize the object from saved data
	/// </summary>
	/// <param name="protoData">Proto data.</param>
	public override void Initialize (ProtoEventV2 protoData)
	{
		base.Initialize(protoData);

		// The context comes from SetUpMachine in Awake; without it none of the proto data is
		// copied.
		var context = GetContext();
		if (context == null)
		{
			return;
		}

		context.ID = protoData.id;
		context.ProtoEventV2 = protoData;
		context.StartTimestamp = protoData.startTimestamp.EvaluateOrDefault(0);
		context.EndTimestamp = protoData.endTimestamp.EvaluateOrDefault(0);
		context.Requirements = protoData.requirements;
		context.GemTabs = protoData.gemTabs;
		context.EventPointsItemId = ((ProtoCoopEventV2)protoData).eventPointItemId;
		// The merchant component is added to this game object, bound to the context, and saved
		// with the user blob alongside this manager.
		context.EventV2MerchantComponent = gameObject.AddComponent<CoopEventV2MerchantComponent>();
		context.EventV2MerchantComponent.Initialize(context);
		SVGameManager.Instance.RegisterComponentForUserBlob(context.EventV2MerchantComponent);
		// -1 marks the event as not started; a later blob restore replaces it with the saved
		// index.
		context.ChallengeIndex = -1;
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}

	private void SetUpMachine()
	{
		// Context and machine reference each other, so states reach the machine through the
		// context and the manager reaches the context through Context.
		var ctx = new EventContext();
		_machine = new SolidMachine<Trigger>(ctx);
		// Triggers with no transition from the current state are passed to
		// ThrowInvalidTriggerError.
		_machine.OnInvalidTrigger(OnInvalidTrigger);
		ctx.Machine = _machine;
		Context = ctx;
		// Every transition is reported to EventV2Manager.
		_machine.Transitioned += StateMachineOnTransitioned;
		//***************************************************************
		//      State Definitions
		//***************************************************************

		//**************** NOT STARTED ******************************
		_machine.State<CoopEventV2NotStartedState>()
				.IsInitialState()
				.On(Trigger.Reset).GoesTo<CoopEventV2NotStartedState>()
				.On(Trigger.ActivateForAll).GoesTo<CoopEventV2ActiveForAllState>();
		//****************ACTIVE FOR ALL******************************
		_machine.State<CoopEventV2ActiveForAllState>()
				.On(Trigger.Reset).GoesTo<CoopEventV2ResetState>()
				.On(Trigger.StartEvent).GoesTo<CoopEventV2TutorialState>();
		// From the reset state StartEvent leads straight to cooldown, skipping the tutorial.
		_machine.State<CoopEventV2ResetState>()
				.On(Trigger.Reset).GoesTo<CoopEventV2ResetState>()
				.On(Trigger.StartEvent).GoesTo<CoopEventV2CoolDownState>();
		_machine.State<CoopEventV2TutorialState>()
				.On(Trigger.Reset).GoesTo<CoopEventV2ResetState>()
				.On(Trigger.StartEvent).GoesTo<CoopEventV2CoolDownState>();
		
		//************************ CHALLENGE STATE ***************************
		_machine.State<CoopEventV2ChallengeActiveState>()
				.On(Trigger.RewardSharedGoal).GoesTo<CoopEventV2ChallengeRewardState>()
				.On(Trigger.Reset).GoesTo<CoopEventV2ResetState>();
		//*******************************************************************

		//********************* CHALLENGE REWARD STATE **********************
		_machine.State<CoopEventV2ChallengeRewardState>()
				.On(Trigger.Reset).GoesTo<CoopEventV2ResetState>()
				.On(Trigger.EndSharedGoal).GoesTo<CoopEventV2CoolDownState>();
		//*******************************************************************

		//************************ COOLDOWN STATE ***************************
		_machine.State<CoopEventV2CoolDownState>()
				.On(Trigger.Reset).GoesTo<CoopEventV2ResetState>()
				.On(Trigger.StartSharedGoal).GoesTo<CoopEventV2ChallengeActiveState>()
				.On(Trigger.RewardEvent).GoesTo<CoopEventV2EndSequenceState>(); //When complete resuses RewardEvent trigger to transition to endsequence
		//*******************************************************************
		//********************* END SEQUENSE STATE ***********************
		_machine.State<CoopEventV2EndSequenceState>()
				.On(Trigger.RewardEvent).GoesTo<CoopEventV2MegaRewardState>(); //End Sequence uses RewardEvent to transition to MegaRewardState
		//*******************************************************************

		//************************ MEGA REWARD STATE ************************
		_machine.State<CoopEventV2MegaRewardState>()
				.On(Trigger.EndEvent).GoesTo<CoopEventV2EndedState>();         //Mega Reward State uses EndEvent to transition to endState
		//*******************************************************************

		//**************************ENDED STATE *****************************
		_machine.State<CoopEventV2EndedState>()
				.On(Trigger.Reset).GoesTo<CoopEventV2ResetState>();
	}


	/// <summary>
	/// Forwards the trigger name so the error names both the state and the trigger.
	/// </summary>
	private void OnInvalidTrigger(Type state, Trigger triggerType)
	{
		ThrowInvalidTriggerError(state, triggerType.ToString());
	}
	
	private void StateMachineOnTransitioned(object sender, TransitionedEventArgs eventArgs)
	{
		// Transitions from any sender other than a SolidMachine<Trigger> are not reported.
		var convert = sender as SolidMachine<Trigger>;
		if (convert == null)
		{
			return;
		}

		EventV2Manager.Instance.RaiseEventTransition(Context, convert.CurrentState as EventV2StateBase);
	}

	#region UserBlob Callbacks
	
	/// <summary>
	/// Called before user blob is saved, this allows the blob to check the values of local variables and save them out
	/// </summary>
	/// <returns>The blob data dictionary.</returns>
	public override BlobSaveDictionary GetBlobDataToSave()
	{
		var context = GetContext();
		// Nothing is saved before the machine has a current state.
		if (context == null || _machine == null || _machine.CurrentState == null)
		{
			return null;
		}

		// The full type name is what RestoreFromBlobData hands to SetStateFromStorage, so renaming
		// a state class breaks restoring older saves.
		var blobDict = new BlobSaveDictionary{
			{ "State", _machine.CurrentState.GetType().ToString() },
			{ "Context", context.GetBlobDataToSave() }
		};

		return blobDict;
	}

	/// <summary>
	/// Called after the user blob is read, check for components directory and restore their state
	/// </summary>
	public override void RestoreFromBlobData(Dictionary<string,object> savedData)
	{
		var context = GetContext();
		if (context == null)
		{
			return;
		}

		// The context is restored before the state is set, so the saved ChallengeIndex is in place
		// by then.
		context.RestoreFromBlobData(savedData.GetDictionary("Context"));
		string currentState = savedData.GetOrDefault("State", string.Empty);
		if (!string.IsNullOrEmpty(currentState))
		{
			_machine.SetStateFromStorage(currentState);
		}
	}


	#endregion
	
	private void OnEventPointsAdded(string eventID, int totalPoints, int addedPoints)
	{
		
		var context = GetContext();
		if (context == null)
		{
			return;
		}

		// Points count as challenge score only when they belong to this event and a live challenge
		// exists.
		if (CoopChallengeManager.Instance != null && context.CurrentChallenge != null && context.ID == eventID)
		{
			CoopChallengeManager.Instance.AddScore(context.CurrentChallenge.id, addedPoints);
		}

		SVQuestManager questManager = SVQuestManager.Instance;
		// The bonus quest check runs for points from any event, not only this one.
		ProtoQuest proto = context.CurrentBonusQuest;
		if (questManager != null && proto!= null)
		{
			if (questManager.CheckQuest(context.CurrentBonusQuest))
			{
				context.IsBonusQuestComplete = true;
			}
			else
			{
				context.IsBonusQuestComplete = false;
			}
		}
	}
	
	/// <summary>
	/// Completing the bonus quest is deferred until the main event dialog closes.
	/// </summary>
	private void HandleDialogClosing(UnityEngine.GameObject target, bool sliding)
	{
		if (target.GetComponent<EventV2_GEM_MainViewModel>() != null)
		{
			//Complete Remaining Quests
			var context = GetContext();
			if (context == null)
			{
				return;
			}

			if (context.IsBonusQuestComplete)
			{
				SVQuestManager questManager = SVQuestManager.Instance;
				ProtoQuest proto = context.CurrentBonusQuest;
				if (questManager != null && proto != null)
				{
					// The flag is cleared before CompleteQuest, so each flagged completion is
					// handed over once.
					context.IsBonusQuestComplete = false;
					questManager.CompleteQuest(proto, true);
				}
			}
		}
	}

	/// <summary>
	/// Only quests without spawns cause a bonus quest reset.
	/// </summary>
	private void HandleOnGrantRewards(ProtoQuest quest, ProtoQuestReward[] rewards)
	{
		var c = GetContext();
		if (c != null && c.BonusQuestManager!=null)
		{
			if ((quest.spawns== null || quest.spawns.Count==0))
				c.BonusQuestManager.ResetBonusQuest(quest);
		}
	}


	public void OnTutorialStartClick()
	{
		// Does nothing before SetUpMachine has set the machine. From active-for-all StartEvent
		// enters the tutorial, and from tutorial or reset it enters cooldown.
		var solid = GetContext()?.Machine as SolidMachine<Trigger>;
		solid?.Trigger(Trigger.StartEvent);
	}

	/// <summary>
	/// return the Proto Coop Event V2
	/// </summary>
	/// <returns>ProtoCoopEventV2</returns>
	public ProtoCoopEventV2 ProtoCoopData()
	{
		// Null when the event's proto is not a coop proto.
		return Context.ProtoEventV2 as ProtoCoopEventV2;
	}


	private void HandleOnCoopChallengeCompleted(CoopChallenge challenge)
	{
		var context = GetContext();
		if (context != null && context.BonusQuestManager != null)
		{
			context.BonusQuestManager.ResetAllBonusQuests();
		}
	}
	
	private void HandleAllianceQuit(string allianceId)
	{
		ResetEvent();
	}

	/// <summary>
	/// Once the event has ended, Reset is sent only in debug; an exception from the trigger returns
	/// at once, without clearing data or saving.
	/// </summary>
	public void ResetEvent(bool debug = false)
	{
		try
		{
			if (_machine != null)
			{
				if (debug || _machine.CurrentState.GetType() != typeof(CoopEventV2EndedState))
				{
					_machine.Trigger(Trigger.Reset);
				}
			}
		}
		catch (Exception)
		{
			return;
		}

		// The index and stored challenges are cleared only if the machine actually reached the
		// reset state.
		if (_machine.CurrentState.GetType() == typeof(CoopEventV2ResetState))
		{
			if (GetContext() != null)
			{
				GetContext().ChallengeIndex = -1;
			}

			if (CoopChallengeManager.Instance != null)
			{
				CoopChallengeManager.Instance.ClearChallengesByGroupId(Context.ID);
			}
		}

		// A save is requested whether or not a reset took place.
		SVGameManager.RequestSaveUserBlob();
	}

	private IEnumerator TestEventZRuntime()
	{
		yield return null;
	}
}
