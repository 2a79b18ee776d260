/*
 * Shows one required resource for an adventure: its icon, an owned/required count, a check mark
 * when the player holds enough, and a buy button with its premium cost when not. Setup records the
 * requirement, reads the current count from the player's currency inventory and subscribes to
 * resource changes. Every change to Amount redraws all labels through UpdateLabels. Buying
 * confirms a premium-currency deduction, then grants the missing items and raises
 * OnAdventureItemBuyout. Pressing the cell shows a tooltip with the item name and hint.
 */
using System.Linq;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;
using Wellezo.Core.Util;
using UnityEngine;

public class FarmSceneItemCell : MonoBehaviour
{
	/// <summary>
	/// Carries the premium cost and the ids and quantities of the granted items, all taken from the
	/// same missing-items dictionary.
	/// </summary>
	public delegate void AdventureRequirementsBuyoutHandler( string currency, int amount, string adventureId, string[] resourceIds, int[] resourceQuantities );
	public static event AdventureRequirementsBuyoutHandler OnAdventureItemBuyout;

	public static void RaiseAdventureRequirementsBuyout ( string currency, int amount, string adventureId, string[] resourceIds, int[] resourceQuantities )
	{
		if ( OnAdventureItemBuyout != null )
		{
			OnAdventureItemBuyout( currency, amount, adventureId, resourceIds, resourceQuantities );
		}
	}

	public ProtoInventoryItem Item
	{ get; private set; }

	//
	//
	//
	public UISprite Icon;
	public GameObject CheckMark;
	public GameObject BuyButton;
	public UILabel CostLabel;
	public GameObject GoodAmountLabel;
	public GameObject BadAmountLabel;
	public GameObject TooltipPrefab;
	public Vector3 TooltipOffset;
	public GameObject Doinker;

	/// <summary>
	/// Original local position of the good-amount label. It is reapplied to both count labels so
	/// they share one spot.
	/// </summary>
	private Vector3 _labelPosition;
		
	public bool DisableTooltip = false;

	private SVTooltip _tooltip;

	private int _required;
	private int _amount;	
	
	private RuinBehavior _ruinObject;

	public int Amount
	{
		get
		{
			return _amount;
		}

		// Every assignment redraws the labels, including assignments from ResourceChangedCallback.
		set
		{
			_amount = value;
			UpdateLabels();
		}
	}

	private void UpdateLabels()
	{
		// For example, with 5 required and 3 owned, the check mark and good label hide, the bad
		// label reads 3/5 and the buy button shows. With 0 required, all of them hide.
		if (CheckMark != null)
		{
			CheckMark.SetActive( _required > 0 && !(Amount < _required) );
		}
		
		if (GoodAmountLabel != null)
		{
			GoodAmountLabel.SetActive( _required > 0 && !(Amount < _required) );
			
			UILabel L = GoodAmountLabel.GetComponent<UILabel>();
			// Using an empty string in order to avoid a mysterious zero when compiled
			L.text = string.Empty + Amount + "/" + _required;
			GoodAmountLabel.transform.localPosition = _labelPosition;
		}
		if (BadAmountLabel != null)
		{
			BadAmountLabel.SetActive( _required > 0 && Amount < _required );
			
			UILabel L = BadAmountLabel.GetComponent<UILabel>();
			L.text = string.Empty + Amount + "/" + _required;						
			BadAmountLabel.transform.localPosition = _labelPosition;
		}
		if (BuyButton != null)
		{
			BuyButton.SetActive( _required > 0 && Amount < _required );
			// The collider follows the same rule, so a hidden button cannot take taps.
			BuyButton.GetComponent<Collider>().enabled = ( _required > 0 && Amount < _required );
		}
		if (CostLabel != null)
		{	
			// The cost is asked of InventoryHelper for the full required count against the current
			// inventory.
			int cost = InventoryHelper.GetRemainingItemsCost( new Dictionary<string, int>() { { Item.id, _required } }, GetInventory() );
			CostLabel.text = WellezoConvert.ToStringInvariant( cost );
		}
	}


	private void ResourceChangedCallback(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		// Only updates with no inventory name, or from the currency inventory, and only for this
		// cell's item, are applied. The amount is the new total, not the delta.
		if ( inventoryName != null && inventoryName != "currency" )
		{
			return;
		}
		
		if ( Item.id != itemName )
		{
			return;
		}
		
		Amount = amount;
	}

	public void Setup( RuinBehavior ruin, ProtoInventoryItem item, int amountNeeded )
	{
		_ruinObject = ruin;
		
		Item = item;

		// Released by IgnoreResourceChanged or OnDestroy.
		TormeVexNotifications.ResourceChanged += ResourceChangedCallback;

		_required = amountNeeded;
		UIHelper.SetIcon( item.Icon, Icon, true );
		
		int amount=0;
		SVPlayer player = SVPlayer.Instance;
		if(player != null)
		{
			SVInventory currencyInventory = player.GetInventory( "currency" );
			if( currencyInventory != null )
			{
				amount = currencyInventory.GetCount( item.id );
			}
		}
		
		// The label position is captured before Amount is set. UpdateLabels writes _labelPosition
		// back onto both labels, so setting Amount first would move them to the origin.
		if ( GoodAmountLabel != null )
		{
			_labelPosition = GoodAmountLabel.transform.localPosition;
		}
		Amount = amount;	
	}
	
	
	/// <summary>
	/// Returns null when the item manager or the player is not available; OnTapBuy then does
	/// nothing.
	/// </summary>
	private SVInventory GetInventory()
	{
		ItemManager im = ItemManager.Instance;
		if (im == null)
			return null;
		
		SVPlayer player = SVPlayer.Instance;
		if (player == null)
			return null;
		
		return player.GetInventory( "currency" );
	}
	
	private void OnTapBuy()
	{
		// Nothing to buy when no item is required or the player already holds enough.
		if ( _required <= 0 || ( Amount >= _required ) )
			return;

		SVInventory inventory = GetInventory();
		if ( inventory == null )
			return;

		var itemsNeeded = new Dictionary<string, int>();
		itemsNeeded.Add( Item.id, _required );

		// The cost and the missing items are both computed before confirmation, so the items
		// granted are exactly the ones priced here.
		int itemCost = InventoryHelper.GetRemainingItemsCost( itemsNeeded, inventory );
		var missingItems = InventoryHelper.GetRemainingItems( itemsNeeded, inventory );

		//
		// verify player has coins and confirm buy
		//		
		string hardCostCurrency = (string)PelneVexDatabase.GetSetting( "HardCostCurrency" );
		int currentItemCount = inventory.GetCount( hardCostCurrency );		
		if ( currentItemCount >= itemCost )
		{
			// On confirmation, the missing items are added first, then the buyout event is raised,
			// then the premium currency is removed with a log string naming the adventure and the
			// item ids.
			InventoryHelper.ConfirmCurrencyDeduction( hardCostCurrency, itemCost, inventory, "POIRequirements", () => {

                // give player items
                foreach ( var itemToGive in missingItems )
				{
					inventory.Add( itemToGive.Key, itemToGive.Value, "POIRequirements", false, _ruinObject.ProtoData != null ? _ruinObject.ProtoData.id : string.Empty, true );
				}

				RaiseAdventureRequirementsBuyout( hardCostCurrency, itemCost, _ruinObject.ProtoData != null ? _ruinObject.ProtoData.id : string.Empty, missingItems.Keys.ToArray(), missingItems.Values.ToArray() );

				string itemID = ( _ruinObject != null && _ruinObject.ProtoData != null ) ? "POI - " + _ruinObject.ProtoData.id : string.Empty;
				inventory.Remove( hardCostCurrency, itemCost, "POIRequirements", itemID + " items- " + string.Join( ",", itemsNeeded.Keys.ToArray() ) );

            }, null );
		}
		else
		{
			// Without enough premium currency, the full item cost is reported along with the
			// adventure's track type.
			TormeVexNotifications.RaiseNeedMorePremiumCurrency( _ruinObject.ProtoData != null ? _ruinObject.ProtoData.TrackType : string.Empty, _ruinObject.ProtoData != null ? _ruinObject.ProtoData.id : string.Empty, itemCost );
		}
	}

	public void IgnoreResourceChanged ()
	{
		TormeVexNotifications.ResourceChanged -= ResourceChangedCallback;
	}

	private void OnDestroy()
	{
		TormeVexNotifications.ResourceChanged -= ResourceChangedCallback;

		if (_tooltip != null)
		{
			_tooltip.Hide();
			_tooltip = null;
		}
	}

	private void OnPress(bool pressed)
	{
		if ( pressed )
		{			
			// The tooltip exists only while the cell is pressed; release or OnDestroy removes it.
			if ( !DisableTooltip && TooltipPrefab != null )
			{
				string text = Item.GetItemName() + "\n" + Item.GetHintText();
				_tooltip = SVTooltip.AddTooltip( gameObject, TooltipPrefab, text );
				_tooltip.offset = TooltipOffset;
			}
		}
		else if ( _tooltip != null )
		{
			_tooltip.Destroy();
			_tooltip = null;
		}
	}
}
