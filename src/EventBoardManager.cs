using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the event board's events: the current one (running, requirements met), the one that
/// would be active (running, shown on the board), and the next one. Checked every 3 seconds;
/// a change is raised. Whether the player saw the current event's message and its ending
/// reminder is kept as inventory flags.
/// </summary>
public class EventBoardManager : MonoBehaviour
{
	public delegate void EventChangedHandler(EventBoardEvent newEvent, EventBoardEvent lastEvent);

	public static event EventChangedHandler NewCurrentEvent;

	public static event EventChangedHandler NewWouldBeActiveEvent;

	public const string SawCurrentMOTDFlag = "Saw_Current_Event_Board_MOTD";
	public const string SawReminderMOTDFlag = "Saw_Current_Event_Board_Reminder_MOTD";
	public const string DialogPrefab = "EventBoardDialog";

	public static EventBoardManager Instance;

	private readonly List<EventBoardEvent> _events = new List<EventBoardEvent>();

	public EventBoardEvent CurrentEvent { get; private set; }

	public EventBoardEvent WouldBeActiveEvent { get; private set; }

	public static bool SawCurrentMOTD
	{
		get { return InventoryHelper.GetFlag(SawCurrentMOTDFlag) == 1; }
		set { InventoryHelper.SetFlag(SawCurrentMOTDFlag, value ? 1 : 0); }
	}

	public static bool SawReminderMOTD
	{
		get { return InventoryHelper.GetFlag(SawReminderMOTDFlag) == 1; }
		set { InventoryHelper.SetFlag(SawReminderMOTDFlag, value ? 1 : 0); }
	}

	public void Awake()
	{
		Instance = this;
	}

	public void Start()
	{
		Dictionary<string, ProtoEventBoardEvent> protos = PelneVexDatabase.GetDataByType<ProtoEventBoardEvent>();
		if (protos != null)
		{
			foreach (ProtoEventBoardEvent proto in protos.Values)
			{
				_events.Add(new EventBoardEvent(proto));
			}
			_events.Sort((a, b) => a.StartTimestampEvaluated.CompareTo(b.StartTimestampEvaluated));
		}
		TormeVexNotifications.GameDidLoad += UpdateEvents;
		SVGameNotifications.PeriodicUpdate3Sec += UpdateEvents;
	}

	public void OnDestroy()
	{
		TormeVexNotifications.GameDidLoad -= UpdateEvents;
		SVGameNotifications.PeriodicUpdate3Sec -= UpdateEvents;
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// Finds the current and would-be-active events; a new current event clears the seen
	/// flags.
	/// </summary>
	public void UpdateEvents()
	{
		EventBoardEvent current = _events.Find(e => e.IsActive);
		EventBoardEvent wouldBeActive = _events.Find(e => e.WouldBeActive);
		if (current != CurrentEvent)
		{
			EventBoardEvent last = CurrentEvent;
			CurrentEvent = current;
			SawCurrentMOTD = false;
			SawReminderMOTD = false;
			if (NewCurrentEvent != null)
			{
				NewCurrentEvent(current, last);
			}
		}
		if (wouldBeActive != WouldBeActiveEvent)
		{
			EventBoardEvent last = WouldBeActiveEvent;
			WouldBeActiveEvent = wouldBeActive;
			if (NewWouldBeActiveEvent != null)
			{
				NewWouldBeActiveEvent(wouldBeActive, last);
			}
		}
	}

	/// <summary>
	/// The first event starting after the given one ends (after now without one).
	/// </summary>
	public EventBoardEvent GetNextEvent(EventBoardEvent after)
	{
		long from = after != null ? after.StopTimestampEvaluated : SVTime.CurrentUnix();
		foreach (EventBoardEvent boardEvent in _events)
		{
			if (boardEvent != after && boardEvent.StartTimestampEvaluated >= from)
			{
				return boardEvent;
			}
		}
		return null;
	}

	/// <summary>
	/// Opens the event board dialog on the current event.
	/// </summary>
	public void OpenEventBoardDialog()
	{
		GameObject dialog = SVUIManager.Instance.OpenDialogByName(DialogPrefab);
		if (dialog == null)
		{
			return;
		}
		EventBoardEventViewModel viewModel = dialog.GetComponentInChildren<EventBoardEventViewModel>();
		if (viewModel != null)
		{
			viewModel.Initialize(null, CurrentEvent);
		}
	}
}
