/// <summary>
/// Gives an order board building the name of the dialog to open, read from the Connect4 event data,
/// or null when the inherited context is not a Connect4 context.
/// </summary>
[Unbindable]
public class Connect4EventV2_OrderBoardBuildingViewModel : EventV2BuildingViewModel 
{
	public Connect4EventV2_OrderBoardBuildingViewModel()
	{
	}
	
	public string getOrderBoardDialogName
	{
		get	
		{	
			Connect4EventV2Manager.EventContext eventData = this._eventContext as Connect4EventV2Manager.EventContext;
			if (eventData == null || eventData.ProtoConnect4Event == null)
			{
				return null;				
			}
			return eventData.ProtoConnect4Event.OrderBoardDialog;
		}
	}
}
