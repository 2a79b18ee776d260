/// <summary>
/// Reset behaves exactly like NotStarted.
/// </summary>
public class CoopEventV2ResetState : CoopEventV2NotStartedState
{
	public CoopEventV2ResetState()
	{
	}
}
