/// <summary>
/// Wraps one event for the UI, identified either by a bare ID string or by a full event context
/// passed as the first model to Initialize; any other first-model type leaves both fields
/// unchanged. A context, when present, wins: its ID overrides the serialized _eventID, and the four
/// name properties read the bonus quest panel and the bonus, cleanup and reward dialog names from
/// its ProtoEventV2. With only an ID, or a context without a proto, those names fall back to an
/// empty string. Initialize reads models[0], so it needs at least one model.
/// </summary>
public class EventV2_ContextViewModel : ViewModelBase
{
	protected IEventTypeV2Context _eventContext;
	[UnityEngine.SerializeField]
	protected string _eventID = string.Empty;
	
	public EventV2_ContextViewModel() {}
	
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);

		if(models[0] is string)
		{
			_eventID = (string)models[0];
		}
		else if(models[0] is IEventTypeV2Context)
		{
			_eventContext = models[0] as IEventTypeV2Context;
		}
	}
	
	public string getEventID
	{
		get
		{		
			if(_eventContext == null)
				return _eventID;
				
			return _eventContext.ID;
		}
	}
	
	public IEventTypeV2Context getEventContext
	{
		get { return _eventContext; }
	}	
	
	public string getBonusQuestPanelPrefabName
	{
		get
		{	
			if(_eventContext == null)
				return string.Empty;
				
			ProtoEventV2 eventProto = _eventContext.ProtoEventV2;
			if(eventProto != null)
			{
				return eventProto.BonusQuestProgressPanel;
			}
			
			return string.Empty;
		}
	}
	
	public string getBonusQuestRewardDialogName
	{
		get
		{	
			if(_eventContext == null)
				return string.Empty;
				
			ProtoEventV2 eventProto = _eventContext.ProtoEventV2;
			if(eventProto != null)
			{
				return eventProto.BonusRewardDialog;
			}
			
			return string.Empty;
		}
	}
	
	public string getCleanUpDialogName
	{
		get
		{	
			if(_eventContext == null)
				return string.Empty;
				
			ProtoEventV2 eventProto = _eventContext.ProtoEventV2;
			if(eventProto != null)
			{
				return eventProto.CleanupDialog;
			}
			
			return string.Empty;
		}
	}
	
	public string getRewardDialogName
	{
		get
		{	
			if(_eventContext == null)
				return string.Empty;
				
			ProtoEventV2 eventProto = _eventContext.ProtoEventV2;
			if(eventProto != null)
			{
				return eventProto.RewardDialog;
			}
			
			return string.Empty;
		}
	}
}
