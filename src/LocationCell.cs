/*
 * Displays a workshop's name and icon. Its button closes the location dialog and opens the
 * crafting dialog for that workshop, scrolled to the given item. The button is hidden when the
 * player's "items" inventory holds fewer than one of the workshop id.
 */
using UnityEngine;

public class LocationCell : MonoBehaviour
{
	public UISprite Icon;
	public UILabel LocationLabel;
	private string _locationId;
	private string _itemId;
	private string _location;	
	public SVButtonCallDelegate Button;
	public GameObject LocationDialog;

	/// <summary>
	/// The setter keeps the label in step with the stored name, if a label is assigned.
	/// </summary>
	private string Location
	{		
		set
		{			
			_location = value;
			if (LocationLabel != null)
			{				
				LocationLabel.text = _location;				
			}
		}
		get
		{
			return _location;			
		}
	}

	private void OnAction(SVButtonCallDelegate dispatchingComponent)
	{
		// Needs a live workshop instance for the stored id. Without one the tap does nothing and
		// the location dialog stays open.
		WorkshopCollect workshop = WorkshopCollect.GetInstanceById(_locationId);
		if (workshop == null)
		{
			return;
		}
		SVUIManager.Instance.CloseDialog(LocationDialog, false);
		CraftingDialog dialog = SVUIManager.Instance.OpenCustomDialog<CraftingDialog>();
		dialog.Setup(workshop);
		dialog.GotoItem(_itemId);
	}
	
	public void Setup(ProtoWorkshop workshop, string item)
	{		
		_locationId = workshop.id;
		_itemId = item;
		Location = workshop.name;
		UIHelper.SetIcon(workshop.icon, Icon, true);
		if (Button != null)
		{
			Button.OnActivateMethod = OnAction;
			SVPlayer player = SVPlayer.Instance;
			SVInventory inventory = player == null ? null : player.GetInventory("items");
			// A missing player or inventory counts as 0, which also hides the button.
			int count = inventory == null ? 0 : inventory.GetCount(workshop.id);
			if (count < 1)
			{
				Button.gameObject.SetActive(false);
			}
		}
	}
}
