/// <summary>
/// Last state of every event: the event is over for this player and for everybody.
/// </summary>
public abstract class EventV2EndState<TriggerType, ContextType> : EventV2State<TriggerType, ContextType>
	where ContextType : class, IEventTypeV2Context
{
	protected EventV2EndState() : base()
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

	public override bool IsEventOver
	{
		get { return true; }
	}
}
