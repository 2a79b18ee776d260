/// <summary>
/// Base of an event's progress tab in its main dialog: it holds the event's context, given as
/// the model or found by the event id given.
/// </summary>
[Unbindable]
public class EventV2_GEM_ProgressViewModel : EventV2_ContextViewModel
{
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		if (_eventContext == null && !string.IsNullOrEmpty(_eventID))
		{
			_eventContext = EventV2Manager.GetEventContextStatic(_eventID);
		}
	}
}
