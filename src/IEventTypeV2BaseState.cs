/// <summary>
/// What every event V2 state tells its callers about the event: whether it is active for this
/// player or for everybody, and whether it is over.
/// </summary>
public interface IEventTypeV2BaseState
{
	bool IsActiveForMeState
	{
		get;
	}

	bool IsActiveForAllState
	{
		get;
	}

	bool IsEventOver
	{
		get;
	}
}
