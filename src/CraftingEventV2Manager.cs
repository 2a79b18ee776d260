/*
 * Drives one crafting event through a SolidMachine whose shared EventContext holds the phases, the
 * phase index, the win flag, last-chance time and the adaptive-tuning history. Awake builds the
 * machine and context and subscribes to entity-load and resource notifications. Initialize then
 * fills the phases from the proto and registers for user-blob saving. Outside visit mode the
 * machine starts once entities finish loading, and Update forces EndEvent while the event is
 * expiring. Save and restore write the state's type name and the context blob, and static helpers
 * answer quest-validity and proto-expression phase queries.
 */
using System;
using System.Collections.Generic;
using Solid.State;
using UnityEngine;

public class CraftingEventV2Manager : EventTypeV2Manager
{
	public CraftingEventV2Manager()
	{
	}

	/// <summary>
	/// Set once in SetUpMachine to the same object the machine was built with. Machine and manager
	/// therefore share one context.
	/// </summary>
	public override IEventTypeV2Context Context { get; protected set; }

	public CraftingEventV2Manager.EventContext CraftingContext
	{
		get
		{
			return this.Context as CraftingEventV2Manager.EventContext;
		}
	}

	public CraftingEventV2Manager.EventContext GetContext()
	{
		return this.Context as CraftingEventV2Manager.EventContext;
	}

	/// <summary>
	/// Returns null until Awake has built the machine, or when the current state is not an
	/// EventV2StateBase.
	/// </summary>
	public override EventV2StateBase GetState()
	{
		EventV2StateBase result;
		if (this._machine == null)
		{
			result = null;
		}
		else
		{
			result = (this._machine.CurrentState as EventV2StateBase);
		}
		return result;
	}

	/// <summary>
	/// Returns the short class name, for example "CraftingEventV2ActiveState". The saved "State"
	/// entry uses the full type name instead.
	/// </summary>
	public override string GetStateName()
	{
		string result;
		if (this._machine == null || this._machine.CurrentState == null)
		{
			result = string.Empty;
		}
		else
		{
			result = this._machine.CurrentState.GetType().Name;
		}
		return result;
	}

	/// <summary>
	/// SetUpMachine creates the context here. Until it has run, GetContext returns null, and
	/// Initialize and OnResourceChanged do nothing.
	/// </summary>
	public override void Awake()
	{
		SVEntityChunkManager.LoadAddedEntitiesComplete += this.OnEntitiesLoaded;
		TormeVexNotifications.ResourceChanged += this.OnResourceChanged;
		CraftingEventV2Manager.ProtoExpressionInit();
		this.SetUpMachine();
	}

	/// <summary>
	/// Both notifications are static events, so without unsubscribing they would keep calling this
	/// destroyed manager.
	/// </summary>
	public override void OnDestroy()
	{
		base.OnDestroy();
		SVEntityChunkManager.LoadAddedEntitiesComplete -= this.OnEntitiesLoaded;
		TormeVexNotifications.ResourceChanged -= this.OnResourceChanged;
		if (this._machine != null)
		{
			this._machine.Stop();
		}
	}

	/// <summary>
	/// In visit mode the machine is not started here and phases are not initialised. Otherwise the
	/// machine starts, the session start is raised with the current state, and only then is each
	/// phase initialised.
	/// </summary>
	public void OnEntitiesLoaded()
	{
		if (!SVGameManager.VisitMode)
		{
			if (this._machine != null)
			{
				this._machine.Start();
			}
			EventV2Manager.Instance.RaiseEventSessionStart(this.Context, this._machine.CurrentState as EventV2StateBase);
			foreach (CraftingEventV2Phase craftingEventV2Phase in (this.Context as CraftingEventV2Manager.EventContext).Phases)
			{
				craftingEventV2Phase.Initialize();
			}
		}
	}

	/// <summary>
	/// Forwards only while the event is active for this player. The inventory and sign filters live
	/// in UpdatePPPHistory.
	/// </summary>
	public void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		CraftingEventV2Manager.EventContext context = this.GetContext();
		if (context != null && this.IsActiveForMe() && context.AdaptiveTuningManager != null)
		{
			context.AdaptiveTuningManager.UpdatePPPHistory(inventoryName, itemName, delta);
		}
	}

	/// <summary>
	/// Every frame while expiring, EndEvent fires, except in EndSequence and Reward, which have no
	/// EndEvent transition and would go to OnInvalidTrigger.
	/// </summary>
	public override void Update()
	{
		base.Update();
		// The trigger repeats each frame while the check holds. With no other trigger in between,
		// an expiring Active event goes to Lost on one frame and to Ended on the next.
		bool flag = base.IsEventExpiring() && !(this._machine.CurrentState is CraftingEventV2EndSequenceState) && !(this._machine.CurrentState is CraftingEventV2RewardState);
		if (flag)
		{
			this._machine.Trigger(CraftingEventV2Manager.Trigger.EndEvent);
		}
	}

	public override void Initialize(ProtoEventV2 protoData)
	{
		base.Initialize(protoData);
		CraftingEventV2Manager.EventContext context = this.GetContext();
		if (context != null)
		{
			// Adds one phase object per proto phase, in proto order, so Phases indices match the
			// proto's phases array. PhaseIndex starts at 0.
			foreach (ProtoCraftingEventV2Phase data in (protoData as ProtoCraftingEventV2).phases)
			{
				context.Phases.Add(new CraftingEventV2Phase(context, data));
			}
			context.PhaseIndex = 0;
			context.AdaptiveTuningManager = new CraftingEventV2AdaptiveTuningManager(this);
			// Registering makes GetBlobDataToSave and RestoreFromBlobData part of the user blob.
			SVGameManager.Instance.RegisterComponentForUserBlob(this, null, false);
		}
	}

	/// <summary>
	/// Builds the transition table. NotStarted leads through ActiveForAll and Tutorial to Active.
	/// Active goes to Reward either directly or through EndSequence. Reward returns to Active on
	/// CompletePhase or goes to Complete on CompleteEvent. EndEvent sends pre-reward states to
	/// Lost, and sends Complete, Lost and LastChance to Ended. Lost can also go to LastChance. Any
	/// trigger not listed for a state goes to OnInvalidTrigger.
	/// </summary>
	private void SetUpMachine()
	{
		CraftingEventV2Manager.EventContext eventContext = new CraftingEventV2Manager.EventContext();
		this._machine = new SolidMachine<CraftingEventV2Manager.Trigger>(eventContext);
		this._machine.OnInvalidTrigger(new Action<Type, CraftingEventV2Manager.Trigger>(this.OnInvalidTrigger));
		eventContext.Machine = this._machine;
		this.Context = eventContext;
		// Every transition is reported to EventV2Manager together with the new state.
		this._machine.Transitioned += this.StateMachineOnTransitioned;
		this._machine.State<CraftingEventV2NotStartedState>().IsInitialState().On(CraftingEventV2Manager.Trigger.ActivateForAll).GoesTo<CraftingEventV2ActiveForAllState>().On(CraftingEventV2Manager.Trigger.EndEvent).GoesTo<CraftingEventV2LostState>();
		this._machine.State<CraftingEventV2ActiveForAllState>().On(CraftingEventV2Manager.Trigger.StartTutorial).GoesTo<CraftingEventV2TutorialState>().On(CraftingEventV2Manager.Trigger.EndEvent).GoesTo<CraftingEventV2LostState>();
		this._machine.State<CraftingEventV2TutorialState>().On(CraftingEventV2Manager.Trigger.StartPhase).GoesTo<CraftingEventV2ActiveState>().On(CraftingEventV2Manager.Trigger.EndEvent).GoesTo<CraftingEventV2LostState>();
		this._machine.State<CraftingEventV2ActiveState>().On(CraftingEventV2Manager.Trigger.StartReward).GoesTo<CraftingEventV2RewardState>().On(CraftingEventV2Manager.Trigger.StartEndSequence).GoesTo<CraftingEventV2EndSequenceState>().On(CraftingEventV2Manager.Trigger.EndEvent).GoesTo<CraftingEventV2LostState>();
		this._machine.State<CraftingEventV2EndSequenceState>().On(CraftingEventV2Manager.Trigger.StartReward).GoesTo<CraftingEventV2RewardState>();
		this._machine.State<CraftingEventV2RewardState>().On(CraftingEventV2Manager.Trigger.CompletePhase).GoesTo<CraftingEventV2ActiveState>().On(CraftingEventV2Manager.Trigger.CompleteEvent).GoesTo<CraftingEventV2CompleteState>();
		this._machine.State<CraftingEventV2CompleteState>().On(CraftingEventV2Manager.Trigger.EndEvent).GoesTo<CraftingEventV2EndedState>();
		this._machine.State<CraftingEventV2LostState>().On(CraftingEventV2Manager.Trigger.LastChance).GoesTo<CraftingEventV2LastChanceState>().On(CraftingEventV2Manager.Trigger.EndEvent).GoesTo<CraftingEventV2EndedState>();
		this._machine.State<CraftingEventV2LastChanceState>().On(CraftingEventV2Manager.Trigger.EndEvent).GoesTo<CraftingEventV2EndedState>();
	}

	private void OnInvalidTrigger(Type state, CraftingEventV2Manager.Trigger triggerType)
	{
		base.ThrowInvalidTriggerError(state, triggerType.ToString());
	}

	private void StateMachineOnTransitioned(object sender, TransitionedEventArgs eventArgs)
	{
		SolidMachine<CraftingEventV2Manager.Trigger> solidMachine = sender as SolidMachine<CraftingEventV2Manager.Trigger>;
		if (solidMachine != null)
		{
			EventV2Manager.Instance.RaiseEventTransition(this.Context, solidMachine.CurrentState as EventV2StateBase);
		}
	}

	/// <summary>
	/// The layout is {"State": full state type name, "Context": context blob}. The result is null
	/// when there is no context, machine or current state.
	/// </summary>
	public override BlobSaveDictionary GetBlobDataToSave()
	{
		CraftingEventV2Manager.EventContext context = this.GetContext();
		BlobSaveDictionary result;
		if (context == null || this._machine == null || this._machine.CurrentState == null)
		{
			result = null;
		}
		else
		{
			result = new BlobSaveDictionary
			{
				{
					"State",
					this._machine.CurrentState.GetType().ToString()
				},
				{
					"Context",
					context.GetBlobDataToSave()
				}
			};
		}
		return result;
	}

	/// <summary>
	/// The context is restored before the state, so the state set from storage finds phases, index
	/// and last-chance time already in place. A missing or empty "State" leaves the machine where
	/// it is.
	/// </summary>
	public override void RestoreFromBlobData(Dictionary<string, object> savedData)
	{
		CraftingEventV2Manager.EventContext context = this.GetContext();
		if (context != null)
		{
			context.RestoreFromBlobData(savedData.GetDictionary("Context"));
			string orDefault = savedData.GetOrDefault("State", string.Empty);
			if (!string.IsNullOrEmpty(orDefault))
			{
				this._machine.SetStateFromStorage(orDefault);
			}
		}
	}

	/// <summary>
	/// A quest counts as valid if the base check accepts it, or if it is the quest of any phase or
	/// sub-phase of this crafting context.
	/// </summary>
	public static bool IsValidQuest(IEventTypeV2Context context, string questId)
	{
		return EventTypeV2Manager.IsValidQuest(context, questId) || CraftingEventV2Manager.IsValidPhaseQuest(context, questId) || CraftingEventV2Manager.IsValidSubPhaseQuest(context, questId);
	}

	public static bool IsValidPhaseQuest(IEventTypeV2Context context, string questId)
	{
		if (context != null && context is CraftingEventV2Manager.EventContext)
		{
			CraftingEventV2Manager.EventContext eventContext = context as CraftingEventV2Manager.EventContext;
			foreach (CraftingEventV2Phase craftingEventV2Phase in eventContext.Phases)
			{
				if (craftingEventV2Phase.quest != null && craftingEventV2Phase.quest.id == questId)
				{
					return true;
				}
			}
		}
		return false;
	}

	public static bool IsValidSubPhaseQuest(IEventTypeV2Context context, string questId)
	{
		if (context != null && context is CraftingEventV2Manager.EventContext)
		{
			CraftingEventV2Manager.EventContext eventContext = context as CraftingEventV2Manager.EventContext;
			foreach (CraftingEventV2Phase craftingEventV2Phase in eventContext.Phases)
			{
				if (craftingEventV2Phase.subPhases != null)
				{
					foreach (CraftingEventV2SubPhase craftingEventV2SubPhase in craftingEventV2Phase.subPhases)
					{
						if (craftingEventV2SubPhase.quest != null && craftingEventV2SubPhase.quest.id == questId)
						{
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Registers three proto-expression functions, each called as (eventId, phaseName). Awake also
	/// calls this.
	/// </summary>
	[ProtoExpressionMethodTableSetup]
	private static void ProtoExpressionInit()
	{
		ProtoExpression.RegisterFunction("isCraftingEventPhaseActive", "'eventId', 'phaseName'", new ProtoExpressionFunction(CraftingEventV2Manager.isCraftingEventPhaseActive));
		ProtoExpression.RegisterFunction("isCraftingEventPhaseComplete", "'eventId', 'phaseName'", new ProtoExpressionFunction(CraftingEventV2Manager.isCraftingEventPhaseComplete));
		ProtoExpression.RegisterFunction("isCraftingEventPhaseLocked", "'eventId', 'phaseName'", new ProtoExpressionFunction(CraftingEventV2Manager.isCraftingEventPhaseLocked));
	}

	/// <summary>
	/// A missing or non-string event id or phase name gives false. The bool result is returned
	/// boxed as object.
	/// </summary>
	public static object isCraftingEventPhaseActive(ProtoExpressionEvalContext evalContext, object[] args)
	{
		string eventId = args[0] as string;
		string phaseName = args[1] as string;
		object result;
		if (string.IsNullOrEmpty(eventId))
		{
			result = false;
		}
		else
		{
			if (string.IsNullOrEmpty(phaseName))
			{
				result = false;
			}
			else
			{
				result = CraftingEventV2Manager.IsCraftingEventPhaseActive(eventId, phaseName);
			}
		}
		return result;
	}

	/// <summary>
	/// The first phase whose id matches decides: the result is true only when that phase's quest
	/// state is Active. An unknown event, a non-crafting context or an unknown phase gives false.
	/// </summary>
	public static bool IsCraftingEventPhaseActive(string eventId, string phaseName)
	{
		IEventTypeV2Context eventContextStatic = EventV2Manager.GetEventContextStatic(eventId);
		if (eventContextStatic != null && eventContextStatic is CraftingEventV2Manager.EventContext)
		{
			CraftingEventV2Manager.EventContext eventContext = eventContextStatic as CraftingEventV2Manager.EventContext;
			if (eventContext != null && eventContext.Phases != null)
			{
				foreach (CraftingEventV2Phase craftingEventV2Phase in eventContext.Phases)
				{
					if (craftingEventV2Phase.phaseId == phaseName)
					{
						return SVQuestManager.Instance.GetState(craftingEventV2Phase.phaseQuestId) == ProtoQuestState.Active;
					}
				}
			}
		}
		return false;
	}

	public static object isCraftingEventPhaseComplete(ProtoExpressionEvalContext evalContext, object[] args)
	{
		string eventId = args[0] as string;
		string phaseName = args[1] as string;
		object result;
		if (string.IsNullOrEmpty(eventId))
		{
			result = false;
		}
		else
		{
			if (string.IsNullOrEmpty(phaseName))
			{
				result = false;
			}
			else
			{
				result = CraftingEventV2Manager.IsCraftingEventPhaseComplete(eventId, phaseName);
			}
		}
		return result;
	}

	/// <summary>
	/// Works like the Active check but compares against Complete, so an Active or unknown phase
	/// reads as not complete.
	/// </summary>
	public static bool IsCraftingEventPhaseComplete(string eventId, string phaseName)
	{
		IEventTypeV2Context eventContextStatic = EventV2Manager.GetEventContextStatic(eventId);
		if (eventContextStatic != null && eventContextStatic is CraftingEventV2Manager.EventContext)
		{
			CraftingEventV2Manager.EventContext eventContext = eventContextStatic as CraftingEventV2Manager.EventContext;
			if (eventContext != null && eventContext.Phases != null)
			{
				foreach (CraftingEventV2Phase craftingEventV2Phase in eventContext.Phases)
				{
					if (craftingEventV2Phase.phaseId == phaseName)
					{
						return SVQuestManager.Instance.GetState(craftingEventV2Phase.phaseQuestId) == ProtoQuestState.Complete;
					}
				}
			}
		}
		return false;
	}

	public static object isCraftingEventPhaseLocked(ProtoExpressionEvalContext evalContext, object[] args)
	{
		string eventId = args[0] as string;
		string phaseName = args[1] as string;
		object result;
		if (string.IsNullOrEmpty(eventId))
		{
			result = false;
		}
		else
		{
			if (string.IsNullOrEmpty(phaseName))
			{
				result = false;
			}
			else
			{
				result = CraftingEventV2Manager.IsCraftingEventPhaseLocked(eventId, phaseName);
			}
		}
		return result;
	}

	/// <summary>
	/// Returns the matching phase's isPhaseLocked flag. An unknown event or phase gives false, so
	/// it reads as unlocked.
	/// </summary>
	public static bool IsCraftingEventPhaseLocked(string eventId, string phaseName)
	{
		IEventTypeV2Context eventContextStatic = EventV2Manager.GetEventContextStatic(eventId);
		if (eventContextStatic != null && eventContextStatic is CraftingEventV2Manager.EventContext)
		{
			CraftingEventV2Manager.EventContext eventContext = eventContextStatic as CraftingEventV2Manager.EventContext;
			if (eventContext != null && eventContext.Phases != null)
			{
				foreach (CraftingEventV2Phase craftingEventV2Phase in eventContext.Phases)
				{
					if (craftingEventV2Phase.phaseId == phaseName)
					{
						return craftingEventV2Phase.isPhaseLocked;
					}
				}
			}
		}
		return false;
	}

	private Solid.State.SolidMachine<CraftingEventV2Manager.Trigger> _machine;

	public enum Trigger
	{
		ActivateForAll,
		StartTutorial,
		StartPhase,
		CompletePhase,
		StartReward,
		StartEndSequence,
		CompleteEvent,
		EndEvent,
		LastChance
	}

	public class EventContext : EventTypeV2Context
	{
		public EventContext()
		{
		}

		/// <summary>
		/// Stored as object. CraftingMachine casts it and yields null if it holds another machine
		/// type.
		/// </summary>
		public override object Machine { get; set; }

		public SolidMachine<CraftingEventV2Manager.Trigger> CraftingMachine
		{
			get
			{
				return this.Machine as SolidMachine<CraftingEventV2Manager.Trigger>;
			}
		}

		public ProtoCraftingEventV2 ProtoCraftingEvent
		{
			get
			{
				return this.ProtoEventV2 as ProtoCraftingEventV2;
			}
		}

		public CraftingEventV2AdaptiveTuningManager AdaptiveTuningManager { get; set; }

		/// <summary>
		/// Greater than 0 means last chance has started (see HasStartedLastChance). It stays 0
		/// until then.
		/// </summary>
		public long LastChanceEndTime { get; set; }

		/// <summary>
		/// Index into Phases. It may be out of range, in which case CurrentPhase returns null
		/// rather than throwing.
		/// </summary>
		public int PhaseIndex { get; set; }

		public bool DidWinEvent { get; set; }

		/// <summary>
		/// With 3 phases, an index of 3 or -1 gives null, while an index of 2 gives the third
		/// phase.
		/// </summary>
		public CraftingEventV2Phase CurrentPhase
		{
			get
			{
				CraftingEventV2Phase result;
				if (this.PhaseIndex >= this.Phases.Count)
				{
					result = null;
				}
				else
				{
					if (this.PhaseIndex < 0 || this.Phases.Count == 0)
					{
						result = null;
					}
					else
					{
						result = this.Phases[this.PhaseIndex];
					}
				}
				return result;
			}
		}

		/// <summary>
		/// For an empty Phases list, Count - 1 is -1, so this is true only if PhaseIndex is -1.
		/// </summary>
		public bool IsLastPhase
		{
			get
			{
				return this.PhaseIndex == this.Phases.Count - 1;
			}
		}

		public CraftingEventV2Phase GetFinalPhase()
		{
			CraftingEventV2Phase result;
			if (this.Phases == null || this.Phases.Count == 0)
			{
				result = null;
			}
			else
			{
				result = this.Phases[this.Phases.Count - 1];
			}
			return result;
		}

		/// <summary>
		/// Returns -1 when the phase is not in Phases.
		/// </summary>
		public int GetIndexForPhase(CraftingEventV2Phase phase)
		{
			for (int i = 0; i < this.Phases.Count; i++)
			{
				if (this.Phases[i] == phase)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// The search starts at PhaseIndex, so locked phases before the current one are ignored.
		/// Returns null when none is locked.
		/// </summary>
		public CraftingEventV2Phase GetFirstLockedPhase()
		{
			for (int i = this.PhaseIndex; i < this.Phases.Count; i++)
			{
				if (this.Phases[i].isPhaseLocked)
				{
					return this.Phases[i];
				}
			}
			return null;
		}

		public bool SupportsLastChance()
		{
			// A value of zero or less in the proto disables last chance.
			return this.ProtoCraftingEvent.lastChanceTimeSeconds > 0;
		}

		public bool HasStartedLastChance()
		{
			return this.LastChanceEndTime > 0L;
		}

		public int GetLastChanceBuyPrice()
		{
			return this.ProtoCraftingEvent.lastChanceBuyPrice;
		}

		public string GetLastChanceBuyCurrency()
		{
			return this.ProtoCraftingEvent.lastChanceBuyCurrency;
		}

		/// <summary>
		/// Stats use the current phase id when there is one, and otherwise fall back to the base
		/// genus.
		/// </summary>
		public override string GetStatsGenus()
		{
			string result;
			if (this.CurrentPhase != null && !string.IsNullOrEmpty(this.CurrentPhase.phaseId))
			{
				result = this.CurrentPhase.phaseId;
			}
			else
			{
				result = base.GetStatsGenus();
			}
			return result;
		}

		/// <summary>
		/// Each phase id maps to its state as an int, and "won" holds the win flag. "lcet" is
		/// written only while the machine is in LastChanceState. "atm" holds the tuning history,
		/// which can be null.
		/// </summary>
		public override BlobSaveDictionary GetBlobDataToSave()
		{
			BlobSaveDictionary blobSaveDictionary = new BlobSaveDictionary();
			foreach (CraftingEventV2Phase craftingEventV2Phase in this.Phases)
			{
				blobSaveDictionary.Add(craftingEventV2Phase.phaseId, (int)craftingEventV2Phase.state);
			}
			blobSaveDictionary.Add("won", this.DidWinEvent);
			if (this.SupportsLastChance() && this.CraftingMachine.CurrentState.GetType() == typeof(CraftingEventV2LastChanceState))
			{
				blobSaveDictionary.Add("lcet", this.LastChanceEndTime);
			}
			if (this.AdaptiveTuningManager != null)
			{
				blobSaveDictionary.Add("atm", this.AdaptiveTuningManager.GetSaveData());
			}
			return blobSaveDictionary;
		}

		public override void RestoreFromBlobData(Dictionary<string, object> savedData)
		{
			for (int i = 0; i < this.Phases.Count; i++)
			{
				// A phase missing from the save defaults to state value 1. PhaseIndex ends at the
				// last InProgress or Complete phase, for example [Complete, InProgress, other]
				// gives 1. If no phase has either state, PhaseIndex stays unchanged.
				this.Phases[i].state = (PhaseStates)savedData.GetOrDefault(this.Phases[i].phaseId, 1);
				if (this.Phases[i].state == PhaseStates.InProgress || this.Phases[i].state == PhaseStates.Complete)
				{
					this.PhaseIndex = i;
				}
			}
			this.DidWinEvent = savedData.GetOrDefault("won", false);
			if (this.SupportsLastChance())
			{
				// Read whenever last chance is supported. It is 0 when "lcet" was not saved, which
				// means the machine was not in LastChance at save time.
				this.LastChanceEndTime = (long)savedData.GetOrDefault("lcet", 0);
			}
			if (this.AdaptiveTuningManager != null)
			{
				Dictionary<string, object> adaptiveTuningData = savedData.GetDictionary("atm");
				if (adaptiveTuningData != null)
				{
					this.AdaptiveTuningManager.LoadSaveData(adaptiveTuningData);
				}
			}
		}

		/// <summary>
		/// Filled in Initialize in proto order. It is never null, because it is created with the
		/// context.
		/// </summary>
		public List<CraftingEventV2Phase> Phases = new List<CraftingEventV2Phase>();
	}
}
