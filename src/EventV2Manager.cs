using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the running events: one event type manager per live event proto, each on its own
/// child object, found by event id. Raises the transitions and session starts of every event.
/// </summary>
public class EventV2Manager : MonoBehaviour
{
	public delegate void EventTransitionHandler(IEventTypeV2Context context, EventV2StateBase newState);

	/// <summary>
	/// Raised after any event's state machine has moved to a new state.
	/// </summary>
	public static event EventTransitionHandler OnEventTransition;

	/// <summary>
	/// Raised when an event's machine has started for this session.
	/// </summary>
	public static event EventTransitionHandler OnEventSessionStart;

	public static EventV2Manager Instance
	{
		get;
		private set;
	}

	private readonly Dictionary<string, EventTypeV2Manager> _eventManagers = new Dictionary<string, EventTypeV2Manager>();

	private bool _eventsCreated = false;

	public void Awake()
	{
		Instance = this;
	}

	public void Start()
	{
		CreateEventManagers();
	}

	public void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// One manager for each live event proto, of the type its proto asks for.
	/// </summary>
	public void CreateEventManagers()
	{
		if (_eventsCreated || PelneVexDatabase.instance == null)
		{
			return;
		}
		Dictionary<string, ProtoEventV2> protos = PelneVexDatabase.GetDataByType<ProtoEventV2>();
		if (protos == null)
		{
			return;
		}
		_eventsCreated = true;
		foreach (ProtoEventV2 proto in protos.Values)
		{
			if (proto == null || proto.state != ProtoEventV2State.Live || _eventManagers.ContainsKey(proto.id))
			{
				continue;
			}
			Type managerType = GetManagerType(proto);
			if (managerType == null)
			{
				continue;
			}
			GameObject child = new GameObject(proto.id);
			child.transform.parent = this.transform;
			EventTypeV2Manager manager = child.AddComponent(managerType) as EventTypeV2Manager;
			_eventManagers.Add(proto.id, manager);
			manager.Initialize(proto);
		}
	}

	/// <summary>
	/// The manager of each event type, by the type name of its proto (ProtoCoopEventV2 is run by
	/// CoopEventV2Manager...). Found by name, so an event type whose manager is not in the
	/// game is skipped.
	/// </summary>
	private static readonly Dictionary<string, string> ManagerTypeNames = new Dictionary<string, string>
	{
		{ "ProtoConnect4EventV2", "Connect4EventV2Manager" },
		{ "ProtoCoopEventV2", "CoopEventV2Manager" },
		{ "ProtoCraftingEventV2", "CraftingEventV2Manager" },
		{ "ProtoLeaderboardEventV2", "LeaderboardEventV2Manager" },
		{ "ProtoWeeklyChallengeEventV2", "WeeklyChallengeEventV2Manager" },
	};

	private static Type GetManagerType(ProtoEventV2 proto)
	{
		string managerName;
		if (!ManagerTypeNames.TryGetValue(proto.GetType().Name, out managerName))
		{
			return null;
		}
		Type managerType = typeof(EventV2Manager).Assembly.GetType(managerName);
		return managerType != null && typeof(EventTypeV2Manager).IsAssignableFrom(managerType) ? managerType : null;
	}

	public EventTypeV2Manager GetEventManager(string eventId)
	{
		EventTypeV2Manager manager;
		if (string.IsNullOrEmpty(eventId) || !_eventManagers.TryGetValue(eventId, out manager))
		{
			return null;
		}
		return manager;
	}

	public T GetEventManager<T>(string eventId) where T : EventTypeV2Manager
	{
		return GetEventManager(eventId) as T;
	}

	public IEventTypeV2Context GetEventContext(string eventId)
	{
		EventTypeV2Manager manager = GetEventManager(eventId);
		return manager != null ? manager.Context : null;
	}

	public EventV2StateBase GetEventState(string eventId)
	{
		EventTypeV2Manager manager = GetEventManager(eventId);
		return manager != null ? manager.GetState() : null;
	}

	public string GetEventStateName(string eventId)
	{
		EventTypeV2Manager manager = GetEventManager(eventId);
		return manager != null ? manager.GetStateName() : string.Empty;
	}

	public bool IsEventActiveForMe(string eventId)
	{
		EventTypeV2Manager manager = GetEventManager(eventId);
		return manager != null && manager.IsActiveForMe();
	}

	/// <summary>
	/// The first event whose state is active for this player; with includeActiveForAll, an
	/// event that has started for everybody and that this player may join counts too.
	/// </summary>
	public EventTypeV2Manager GetFirstActiveForMeEventManager(bool includeActiveForAll = false)
	{
		return GetFirstActiveForMeEventManagerOfType<EventTypeV2Manager>(includeActiveForAll);
	}

	public T GetFirstActiveForMeEventManagerOfType<T>(bool includeActiveForAll = false) where T : EventTypeV2Manager
	{
		foreach (EventTypeV2Manager manager in _eventManagers.Values)
		{
			T typed = manager as T;
			if (typed == null)
			{
				continue;
			}
			if (typed.IsActiveForMe())
			{
				return typed;
			}
			if (includeActiveForAll)
			{
				EventV2StateBase state = typed.GetState();
				if (state != null && state.IsActiveForAllState && typed.IsEligibleForMe())
				{
					return typed;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// The context of the first event whose context is of type T and whose state is active for
	/// this player (with includeActiveForAll, or started for everybody and open to this player).
	/// </summary>
	public T GetFirstActiveForMeContextOfType<T>(bool includeActiveForAll = false) where T : class, IEventTypeV2Context
	{
		foreach (EventTypeV2Manager manager in _eventManagers.Values)
		{
			T context = manager.Context as T;
			if (context == null)
			{
				continue;
			}
			EventV2StateBase state = manager.GetState();
			if (manager.IsActiveForMe() || (includeActiveForAll && state != null && state.IsActiveForAllState && manager.IsEligibleForMe()))
			{
				return context;
			}
		}
		return null;
	}

	public void RaiseEventTransition(IEventTypeV2Context context, EventV2StateBase newState)
	{
		if (OnEventTransition != null)
		{
			OnEventTransition(context, newState);
		}
	}

	public void RaiseEventSessionStart(IEventTypeV2Context context, EventV2StateBase state)
	{
		if (OnEventSessionStart != null)
		{
			OnEventSessionStart(context, state);
		}
	}

	#region Static helpers
	public static EventTypeV2Manager GetEventManagerStatic(string eventId)
	{
		return Instance != null ? Instance.GetEventManager(eventId) : null;
	}

	public static IEventTypeV2Context GetEventContextStatic(string eventId)
	{
		return Instance != null ? Instance.GetEventContext(eventId) : null;
	}

	public static IEventTypeV2BaseState GetEventStateStatic(string eventId)
	{
		return Instance != null ? Instance.GetEventState(eventId) : null;
	}

	public static string GetEventStateNameStatic(string eventId)
	{
		return Instance != null ? Instance.GetEventStateName(eventId) : string.Empty;
	}

	public static bool IsEventActiveForMeStatic(string eventId)
	{
		return Instance != null && Instance.IsEventActiveForMe(eventId);
	}

	/// <summary>
	/// The end time of the event, 0 when there is no such event.
	/// </summary>
	public static long getEventV2EndTime(string eventId)
	{
		IEventTypeV2Context context = GetEventContextStatic(eventId);
		return context != null ? context.EndTimestamp : 0L;
	}
	#endregion
}
