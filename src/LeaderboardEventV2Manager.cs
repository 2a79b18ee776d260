using System;
using System.Collections.Generic;
using Solid.State;

/// <summary>
/// The leaderboard event: its stages each run one leaderboard, one after the other; the player
/// takes part in the stage whose leaderboard is active. The event waits to start for all,
/// then runs until it ends.
/// </summary>
public class LeaderboardEventV2Manager : EventTypeV2Manager
{
	public enum Trigger
	{
		ActivateForAll,
		EndEvent
	}

	/// <summary>
	/// The running event: the player's stage is the one whose leaderboard is active.
	/// </summary>
	public class LeaderboardEventV2ActiveState : EventV2State<Trigger, EventContext>
	{
		public override bool IsActiveForMeState
		{
			get { return true; }
		}

		public override bool IsActiveForAllState
		{
			get { return true; }
		}
	}

	/// <summary>
	/// Runtime data of the leaderboard event: its stages.
	/// </summary>
	public class EventContext : EventTypeV2Context
	{
		public override object Machine { get; set; }

		public ProtoLeaderboardEventV2 ProtoLeaderboardEvent
		{
			get { return this.ProtoEventV2 as ProtoLeaderboardEventV2; }
		}

		/// <summary>
		/// The index of the stage whose leaderboard is active now, -1 between stages.
		/// </summary>
		public int CurrentStageIndex
		{
			get
			{
				ProtoLeaderboardEventV2 proto = ProtoLeaderboardEvent;
				if (proto == null || proto.leaderboardStages == null || LeaderboardManager.Instance == null)
				{
					return -1;
				}
				for (int i = 0; i < proto.leaderboardStages.Length; i++)
				{
					AbstractLeaderboard leaderboard = LeaderboardManager.Instance.GetLeaderboardById(proto.leaderboardStages[i].leaderboardId);
					if (leaderboard != null && leaderboard.IsActive)
					{
						return i;
					}
				}
				return -1;
			}
		}

		/// <summary>
		/// The leaderboard data of the current stage, null between stages.
		/// </summary>
		public ProtoAbstractLeaderboard CurrentStageData
		{
			get
			{
				int index = CurrentStageIndex;
				if (index < 0)
				{
					return null;
				}
				return PelneVexDatabase.GetDataByTypeAndId<ProtoAbstractLeaderboard>(ProtoLeaderboardEvent.leaderboardStages[index].leaderboardId);
			}
		}

		public override BlobSaveDictionary GetBlobDataToSave()
		{
			return new BlobSaveDictionary();
		}

		public override void RestoreFromBlobData(Dictionary<string, object> savedData)
		{
		}
	}

	private SolidMachine<Trigger> _machine;

	public override IEventTypeV2Context Context { get; protected set; }

	public EventContext GetContext()
	{
		return this.Context as EventContext;
	}

	public override void Awake()
	{
		SVEntityChunkManager.LoadAddedEntitiesComplete += this.OnEntitiesLoaded;
		EventContext context = new EventContext();
		_machine = new SolidMachine<Trigger>(context);
		_machine.OnInvalidTrigger(this.OnInvalidTrigger);
		context.Machine = _machine;
		context.manager = this;
		this.Context = context;
		_machine.Transitioned += this.StateMachineOnTransitioned;
		_machine.State<LeaderboardEventV2NotStartedState>().IsInitialState()
			.On(Trigger.ActivateForAll).GoesTo<LeaderboardEventV2ActiveState>()
			.On(Trigger.EndEvent).GoesTo<LeaderboardEventV2EndState>();
		_machine.State<LeaderboardEventV2ActiveState>()
			.On(Trigger.EndEvent).GoesTo<LeaderboardEventV2EndState>();
		_machine.State<LeaderboardEventV2EndState>();
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		SVEntityChunkManager.LoadAddedEntitiesComplete -= this.OnEntitiesLoaded;
		if (_machine != null)
		{
			_machine.Stop();
		}
	}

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
		if (GetContext() != null && protoData is ProtoLeaderboardEventV2)
		{
			SVGameManager.Instance.RegisterComponentForUserBlob(this);
		}
	}

	/// <summary>
	/// Ends the event once its end time has passed.
	/// </summary>
	public override void Update()
	{
		base.Update();
		if (IsEventExpiring())
		{
			_machine.Trigger(Trigger.EndEvent);
		}
	}

	private void OnInvalidTrigger(Type state, Trigger trigger)
	{
		ThrowInvalidTriggerError(state, trigger.ToString());
	}

	private void StateMachineOnTransitioned(object sender, TransitionedEventArgs eventArgs)
	{
		SolidMachine<Trigger> machine = sender as SolidMachine<Trigger>;
		if (machine != null)
		{
			EventV2Manager.Instance.RaiseEventTransition(this.Context, machine.CurrentState as EventV2StateBase);
		}
	}

	public override EventV2StateBase GetState()
	{
		return _machine != null ? _machine.CurrentState as EventV2StateBase : null;
	}

	public override string GetStateName()
	{
		return _machine != null && _machine.CurrentState != null ? _machine.CurrentState.GetType().Name : string.Empty;
	}

	public override BlobSaveDictionary GetBlobDataToSave()
	{
		if (_machine == null || _machine.CurrentState == null)
		{
			return null;
		}
		return new BlobSaveDictionary
		{
			{ "State", _machine.CurrentState.GetType().ToString() },
			{ "Context", GetContext().GetBlobDataToSave() }
		};
	}

	public override void RestoreFromBlobData(Dictionary<string, object> savedData)
	{
		if (savedData == null || GetContext() == null)
		{
			return;
		}
		Dictionary<string, object> contextData = savedData.GetDictionary("Context");
		if (contextData != null)
		{
			GetContext().RestoreFromBlobData(contextData);
		}
		string state = savedData.GetOrDefault("State", string.Empty);
		if (!string.IsNullOrEmpty(state))
		{
			_machine.SetStateFromStorage(state);
		}
	}

	/// <summary>
	/// The index of the event's current stage, -1 between stages or without such an event.
	/// </summary>
	public static int getEventV2LeaderboardStageIndex(string eventId)
	{
		EventContext context = EventV2Manager.GetEventContextStatic(eventId) as EventContext;
		return context != null ? context.CurrentStageIndex : -1;
	}
}
