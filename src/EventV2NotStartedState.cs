/// <summary>
/// First state of every event: it waits until the event has started for everybody, then lets
/// the event type fire its own ActivateForAll trigger.
/// </summary>
public abstract class EventV2NotStartedState<TriggerType, ContextType> : EventV2State<TriggerType, ContextType>, IEventV2StateUpdate
	where ContextType : class, IEventTypeV2Context
{
	protected EventV2NotStartedState() : base()
	{

	}

	public override bool IsActiveForMeState
	{
		get { return false; }
	}

	public override bool IsActiveForAllState
	{
		get { return false; }
	}

	public override bool IsTutorialCompleteState
	{
		get { return false; }
	}

	/// <summary>
	/// Each frame of the event's manager: once the start time has passed, activate for all.
	/// </summary>
	public void Update()
	{
		if (_context == null || _machine == null)
		{
			return;
		}
		EventTypeV2Manager manager = _manager != null ? _manager : _context.manager;
		if (manager != null && manager.IsActiveForAll())
		{
			ActivateForAll();
		}
	}

	protected abstract void ActivateForAll();
}
