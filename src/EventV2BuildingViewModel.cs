/// <summary>
/// Base of the events' buildings: it holds the event's context (given, or found by the event
/// id it is given) and opens the event's main dialog on a tap.
/// </summary>
[Unbindable]
public class EventV2BuildingViewModel : EventV2_ContextViewModel
{
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		if (_eventContext == null && !string.IsNullOrEmpty(_eventID))
		{
			_eventContext = EventV2Manager.GetEventContextStatic(_eventID);
		}
	}

	/// <summary>
	/// The name of the event's current state, empty without an event.
	/// </summary>
	public string getEventStateName
	{
		get { return EventV2Manager.GetEventStateNameStatic(getEventID); }
	}

	/// <summary>
	/// The event's main (gem) dialog, empty without an event.
	/// </summary>
	public string getGEMDialogName
	{
		get { return _eventContext != null && _eventContext.ProtoEventV2 != null ? _eventContext.ProtoEventV2.GemDialog : string.Empty; }
	}

	public bool isEventActiveForMe
	{
		get { return _eventContext != null && EventV2Manager.IsEventActiveForMeStatic(_eventContext.ID); }
	}

	/// <summary>
	/// Opens the event's main (gem) dialog with the context as its model.
	/// </summary>
	public void OpenGEM()
	{
		if (_eventContext == null || _eventContext.ProtoEventV2 == null)
		{
			return;
		}
		UnityEngine.GameObject gemDialog = SVUIManager.Instance.OpenDialogByName(_eventContext.ProtoEventV2.GemDialog);
		if (gemDialog != null)
		{
			ViewModelBase viewModel = gemDialog.GetComponent<ViewModelBase>();
			if (viewModel != null)
			{
				viewModel.Initialize(null, _eventContext);
			}
		}
	}
}
