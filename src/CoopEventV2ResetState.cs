/// <summary>
/// Reset behaves exactly like NotStarted.
/// </summary>
public class CoopEventV2ResetState : CoopEventV2NotStartedState
{
	public CoopEventV2ResetState()
	{
	}

	/// <summary>
	/// The event has already started for everybody: a reset waits for the player's next co-op
	/// (StartEvent goes on to the cool-down), so there is no ActivateForAll to send.
	/// </summary>
	protected override void ActivateForAll()
	{
	}
}
