using UnityEngine;

/// <summary>
/// Base of the events' HUD buttons: it finds its event's context from the event id it is
/// given, follows the event's transitions and shows the time left.
/// </summary>
[Unbindable]
public class EventV2_HUDViewModel<ContextType> : ViewModelBase
	where ContextType : class, IEventTypeV2Context
{
	protected ContextType _eventContext;

	public virtual void Start()
	{
	}

	/// <summary>
	/// models[0] is the event id (a string) or the event's context.
	/// </summary>
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		if (models == null || models.Length == 0)
		{
			return;
		}
		if (models[0] is string)
		{
			_eventContext = EventV2Manager.GetEventContextStatic((string)models[0]) as ContextType;
		}
		else
		{
			_eventContext = models[0] as ContextType;
		}
		EventV2Manager.OnEventTransition -= OnEventTransition;
		EventV2Manager.OnEventTransition += OnEventTransition;
	}

	public new virtual void OnDestroy()
	{
		EventV2Manager.OnEventTransition -= OnEventTransition;
		base.OnDestroy();
	}

	protected virtual void OnEventTransition(IEventTypeV2Context context, EventV2StateBase newState)
	{
		if (context == _eventContext)
		{
			NotifyPropertyChanged("isEventActiveForMe");
		}
	}

	public bool isEventActiveForMe
	{
		get { return _eventContext != null && EventV2Manager.IsEventActiveForMeStatic(_eventContext.ID); }
	}

	[Observe(ObserveFrequency.Second)]
	public virtual long getSecondsLeft
	{
		get { return _eventContext == null ? 0 : (long)Mathf.Max(0, _eventContext.EndTimestamp - SVTime.CurrentUnix()); }
	}

	[Observe(ObserveFrequency.Second)]
	public string getTimeLeftString
	{
		get { return SVTime.SecondsAsFormattedString((int)getSecondsLeft, 2); }
	}
}
