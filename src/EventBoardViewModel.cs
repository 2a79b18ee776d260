/// <summary>
/// Exposes whether the event board manager has a would-be-active event, notifying that property on
/// Start and on each manager broadcast; Start initializes with null arguments if needed and
/// subscribes to the static event, which OnDestroy removes.
/// </summary>
public class EventBoardViewModel : ViewModelBase
{
	public EventBoardViewModel() { }

	public void Start()
	{
		if ( !IsInitialized )
			Initialize(null, null);

		NotifyPropertyChanged("HasWouldBeActiveEvent");

		EventBoardManager.NewWouldBeActiveEvent += OnNewWouldBeActiveEvent;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		EventBoardManager.NewWouldBeActiveEvent -= OnNewWouldBeActiveEvent;
	}

	public void OnNewWouldBeActiveEvent(EventBoardEvent newWouldBeActiveEvent, EventBoardEvent lastWouldBeActiveEvent)
	{
		NotifyPropertyChanged("HasWouldBeActiveEvent");
	}
	
	public bool HasWouldBeActiveEvent
	{
		get 
		{ 
			return ( EventBoardManager.Instance.WouldBeActiveEvent != null );
		}
	}
}
