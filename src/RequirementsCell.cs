/*
 * One required-item row, for example in a crafting dialog. Setup reads the player's count of the
 * item, sets the price of the shortfall and subscribes to resource changes. The Amount setter then
 * keeps the count label, check mark, buy group and child buy button in step with each change.
 * Pressing the row closes the crafting dialog and opens item details, passing RestoreCallback as
 * the close action.
 */
using System;
using UnityEngine;

public class RequirementsCell : MonoBehaviour 
{
	public UISprite Icon;
	public UILabel NameLabel;
	public UILabel PriceLabel;
	public GameObject AmountLabel;
	public GameObject BuyButtonGroup;
	public GameObject Check;
	public SVDisabledButton Backgrounds;
	public SVButtonCallDelegate Button;
	public GameObject CraftingDialog;
	public System.Action RestoreCallback; 
	
	private string _itemId;
	private string _theItemName;
	private int _required;
	private int _amount;
	private int _price;
	
	private string ItemName
	{
		get { return _theItemName; }
		set 
		{ 
			_theItemName = value;
			if (NameLabel != null)
			{
				NameLabel.text = _theItemName;
			}
		}
	}
	
	public int Amount
	{
		get { return _amount; }
		set
		{
			_amount = value;
			if (AmountLabel != null)
			{
				AmountLabel.GetComponent<UILabel>().text = string.Empty + _amount + "/" + _required;
			}
			
			// When _required is 0, needed is false: the count and check are hidden and the buy
			// group is shown. For example, required 5 and have 2 show "2/5" with the buy group;
			// have 7 shows the check instead.
			bool enough = _amount >= _required;
			bool needed = _required > 0;
						
			if (AmountLabel != null)
			{
				AmountLabel.SetActive(!enough && needed);
			}
			if (BuyButtonGroup != null)
			{
				BuyButtonGroup.SetActive(!enough || !needed);
			}
			if (Check != null)
			{
				Check.SetActive(enough && needed);
			}
			if (Backgrounds != null)
			{
				Backgrounds.ButtonEnabled = !enough && needed;
			}
			
			ButtonBuyCraftItem buyButton = gameObject.GetComponentInChildren<ButtonBuyCraftItem>();
			
			if (buyButton != null)
			{
				buyButton.ItemId = _itemId;
				// Buys the shortfall, but at least 1. For example, 5 - 2 gives 3, and 5 - 7 gives
				// 1.
				buyButton.Amount = Math.Max(1, _required - _amount);
				buyButton.Price = Price;
			}
		}
	}
	
	public int Price
	{
		get { return _price; }
		set
		{
			_price = value;
			if (PriceLabel != null)
			{
				PriceLabel.text = string.Empty + _price;
			}
		}
	}
	
	public float MinimumWidth = 111;
	
	private void OnAction(SVButtonCallDelegate dispatchingComponent)
	{
		ItemManager itemManager = ItemManager.Instance;
		if (itemManager == null)
		{
			return;
		}
		
		ProtoInventoryItem item = itemManager.GetItem(_itemId);
		if (item == null)
		{
			return;
		}

		SVUIManager.Instance.CloseDialog(CraftingDialog);
		MoreItemInfoDialog dialog = SVUIManager.Instance.OpenCustomDialog<MoreItemInfoDialog>();
		dialog.Setup(item, "Item Details" );
		dialog.CloseAction = RestoreCallback;
	}
	private void ResourceChangedCallback(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{		
		// Only updates with a null inventory name or the "currency" inventory pass, and only for
		// this row's item.
		if (inventoryName != null && inventoryName != "currency")
		{
			return;
		}
		
		if (_itemId != itemName)
		{
			return;
		}
		
		Amount = amount;
	}
	
	private void SetItemIcon(string spriteName)
	{
		if (Icon == null)
		{
			return;
		}
		
		UIAtlas atlas = SVUIManager.Instance.GetAtlasForSpriteName(spriteName);
		if (atlas != null)
		{
			Icon.atlas = atlas;
			Icon.spriteName = spriteName;
			Icon.MakePixelPerfect();
			
			// An icon narrower than MinimumWidth is widened to it, and its height is scaled by the
			// same factor. For example, 74x50 becomes 111x75; z is set to 1.
			if(this.Icon.gameObject.transform.localScale.x < this.MinimumWidth)
			{
				float scaleChange = this.MinimumWidth / this.Icon.gameObject.transform.localScale.x;
				this.Icon.gameObject.transform.localScale = new Vector3(this.MinimumWidth, this.Icon.transform.localScale.y * scaleChange, 1);
			}
		}
	}
 	
	public void Setup(ProtoInventoryItem item, int amountNeeded)
	{	
		ItemManager itemManager = ItemManager.Instance;
		if (itemManager == null)
		{
			return;
		}
		// Subscribed only after the ItemManager check; removed in OnDestroy.
		TormeVexNotifications.ResourceChanged += ResourceChangedCallback;
		
		_itemId = item.id;
		ItemName =  item.GetItemName();
		_required = amountNeeded;

		SetItemIcon(item.Icon);
			
		int amountPlayerHave = 0;
		SVPlayer player = SVPlayer.Instance;
        if (player != null)
        {
            SVInventory inventory = player.GetInventory("currency");
            if (inventory != null)
            {
                amountPlayerHave = inventory.GetCount(item.id);
            }
        }
		// Price is set before Amount, so the buy button gets this price.
		Price = itemManager.GetItemCost(item.id, Math.Max(1, amountNeeded - amountPlayerHave));
		Amount = amountPlayerHave;
	
		if (Button != null)
		{
			Button.OnActivateMethod = OnAction;
		}
	}
    void OnDestroy()
    {
        TormeVexNotifications.ResourceChanged -= ResourceChangedCallback;
    }
}
