/// <summary>
/// Backs the intro message dialog: StartEvent looks up this event's current state and asks it to
/// start the event if eligible, but only when that state is the active-for-all Connect4 state.
/// </summary>
[Unbindable]
public class Connect4EventV2_IntroMOTDViewModel : EventV2_MOTDViewModel<Connect4EventV2Manager.EventContext> 
{
	public Connect4EventV2_IntroMOTDViewModel()
	{
	}	
	
	public void StartEvent()
	{	
		if (this._eventContext == null || EventV2Manager.Instance == null)
			return;

		
		EventV2StateBase eventState = EventV2Manager.Instance.GetEventState(this._eventContext.ID);
		if (eventState != null && eventState is Connect4EventV2ActiveForAllState)
		{
			var connect4EventState = eventState as Connect4EventV2ActiveForAllState;
			connect4EventState.StartEventIfEligible ();
		}
	}
		
}
