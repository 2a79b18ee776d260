/// <summary>
/// Base of the events' messages of the day: it holds the event's context (given as the model,
/// or by event id, or else the first event of its type active for the player), closes itself
/// and opens the event's main dialog.
/// </summary>
[Unbindable]
public class EventV2_MOTDViewModel<ContextType> : GenericMOTDViewModel
	where ContextType : class, IEventTypeV2Context
{
	protected ContextType _eventContext;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		object model = models != null && models.Length > 0 ? models[0] : null;
		if (model is string)
		{
			_eventContext = EventV2Manager.GetEventContextStatic((string)model) as ContextType;
		}
		else if (model is ContextType)
		{
			_eventContext = (ContextType)model;
		}
		if (_eventContext == null)
		{
			_eventContext = FindActiveContext();
		}
		if (_eventContext != null)
		{
			MotdInitialize();
		}
	}

	private static ContextType FindActiveContext()
	{
		if (EventV2Manager.Instance == null)
		{
			return null;
		}
		return EventV2Manager.Instance.GetFirstActiveForMeContextOfType<ContextType>(true);
	}

	/// <summary>
	/// Runs once the context is known.
	/// </summary>
	protected virtual void MotdInitialize()
	{
	}

	public void Close()
	{
		OnCloseClick();
	}

	/// <summary>
	/// Opens the event's main dialog (its gem dialog) for this context.
	/// </summary>
	public void OpenGEM()
	{
		if (_eventContext == null || _eventContext.ProtoEventV2 == null || string.IsNullOrEmpty(_eventContext.ProtoEventV2.GemDialog))
		{
			return;
		}
		UnityEngine.GameObject gemDialog = SVUIManager.Instance.OpenDialogByName(_eventContext.ProtoEventV2.GemDialog);
		if (gemDialog != null)
		{
			// The gem dialog is given the event's context as its only model.
			ViewModelBase viewModel = gemDialog.GetComponent<ViewModelBase>();
			if (viewModel != null)
			{
				viewModel.Initialize(null, _eventContext);
			}
		}
	}
}
