/*
 * Market card that reacts to an item's cost and expiry. SetMarketItem chooses between override and
 * base readouts by cost, then calls MarketCard's version and routes the buy button to
 * OnClickBuyAnimal. For mills with an expiry expression, it shows the time remaining. Pressing the
 * card shows a tooltip with that time; releasing, buying or destroying the card hides it. Start
 * turns dragging off.
 */
using System.Collections.Generic;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class MarketCardSpecialAnimal : MarketCard
{	
	public GameObject toolTipContainer;
	
	/// <summary>
	/// Swapped into unlockedReadouts and timeLimitedReadouts when the item costs only hard
	/// currency; otherwise they are hidden.
	/// </summary>
	public Readouts unlockedReadoutsKeyOverride = null;
	public Readouts timedReadoutsKeyOverride = null;

	public float toolTipOffset = 0.8f;

	public GameObject TooltipPrefab = null;
	public GameObject TooltipPrefabBottomHalf = null;
	/// <summary>
	/// Set by ShowTooltip and cleared by HideTooltip after hiding it.
	/// </summary>
	private SVTooltip _tooltip = null;

	public GameObject SpecialAnimalReadout;
	public UILabel SpecialAnimalText;
	
	public GameObject SpecialAnimalPlacedReadout;
	public UILabel SpecialAnimalPlacedLabel;
	
	public GameObject SpecialAnimalClaimedReadout;
	public UILabel SpecialAnimalClaimedLabel;


	/// <summary>
	/// Costs read by the latest SetMarketItem call.
	/// </summary>
	private KeyValuePair<string, int>[] _purchaseCosts;

	protected override void Start()
	{
		base.Start();

		IsDragEnabled = false;
	}

	/// <summary>
	/// Moves the override's title and buy button into baseReadouts, hiding the old objects and
	/// showing the new ones. Cost labels and icons move only when the override has a buy button and
	/// the arrays are non-empty. The base keeps these references afterwards, so later calls cannot
	/// restore the originals.
	/// </summary>
	private void OverrideReadouts(Readouts baseReadouts, Readouts overrideReadouts)
	{
		// titles
		if (overrideReadouts.titleLabel != null)
		{
			baseReadouts.titleLabel.gameObject.SetActive( false );
			baseReadouts.titleLabel = overrideReadouts.titleLabel;
			baseReadouts.titleLabel.gameObject.SetActive( true );
		}

		// buy buttons
		if (overrideReadouts.buyButton != null)
		{
			baseReadouts.buyButton.gameObject.SetActive( false );
			baseReadouts.buyButton = overrideReadouts.buyButton;
			baseReadouts.buyButton.gameObject.SetActive( true );

			// cost labels
			if (overrideReadouts.costLabels != null && overrideReadouts.costLabels.Length > 0)
			{
				baseReadouts.costLabels = overrideReadouts.costLabels;
			}

			// cost icons
			if (overrideReadouts.costIcons != null && overrideReadouts.costIcons.Length > 0)
			{
				baseReadouts.costIcons = overrideReadouts.costIcons;
			}
		}
	}	
	
	private void ToggleEnableReadouts(Readouts readouts, bool enable)
	{
		if (readouts.titleLabel != null)
		{	
			readouts.titleLabel.gameObject.SetActive( enable );
		}

		if (readouts.buyButton != null)
		{
			readouts.buyButton.gameObject.SetActive( enable );
		}
	}

	// call base then hook into the buy button
	public override void SetMarketItem(IProtoMarketItem marketItem, bool isStored = false)
	{
		// check the costs of the item to determine if the item is either limited time or unlocked,
		// if there's just 1 cost and it's in coins then it's limited time
		_purchaseCosts = ItemManager.Instance.GetDiscountPurchaseCosts(marketItem);
		string hardCurrency = ((string)PelneVexDatabase.GetSetting("HardCostCurrency"));
		// Example: a single cost keyed by the HardCostCurrency setting takes the override path.
		// Two costs, or one cost in another currency, keep the base readouts.
		if (_purchaseCosts != null && _purchaseCosts.Length == 1 && _purchaseCosts[0].Key == hardCurrency)
		{
			OverrideReadouts( timeLimitedReadouts, timedReadoutsKeyOverride );
			OverrideReadouts( unlockedReadouts, unlockedReadoutsKeyOverride );
		}
		else
		{
			ToggleEnableReadouts( timedReadoutsKeyOverride, false );
			ToggleEnableReadouts( unlockedReadoutsKeyOverride, false );
			ToggleEnableReadouts( unlockedReadouts, true );
			ToggleEnableReadouts( timeLimitedReadouts, true );
		}

		// The isStored argument is dropped; the base always receives false.
		base.SetMarketItem(marketItem, false);

		if (buyButton != null)
		{
			// The buy UIButtonMessage is added once and reused when the card is set again.
			UIButtonMessage uibuttonmessage = null;
			// Finding an existing handler avoids stacking one per SetMarketItem call, which would
			// call OnClickBuyAnimal several times per click.
			foreach (UIButtonMessage existing in buyButton.gameObject.GetComponents<UIButtonMessage>())
			{
				if (existing.target == this.gameObject && existing.functionName == "OnClickBuyAnimal")
				{
					uibuttonmessage = existing;
					break;
				}
			}
			if (uibuttonmessage == null)
			{
				uibuttonmessage = buyButton.gameObject.AddComponent<UIButtonMessage>();
			}
			if (uibuttonmessage != null)
			{
				uibuttonmessage.target = this.gameObject;
				uibuttonmessage.functionName = "OnClickBuyAnimal";    
			}
		}


		if (marketItem is ProtoMill)
		{
			ProtoMill mill = marketItem as ProtoMill;

			bool specialMill = mill != null && mill.expiringEndtimeExpression != null;
			
			// Hidden for locked cards and for mills with no expiry expression.
			SpecialAnimalReadout.SetActive(specialMill && !IsLocked);
			
			if (specialMill)
			{
				int totalSeconds = GetDuration(mill);
				// days, hours and minutes each divide the whole total by that unit with integer
				// division, so they overlap rather than form a breakdown.
				SpecialAnimalText.text = ZLoc.T2("Dialogs", "MarketCardHero_TempHeroDuration", new object[]{"item", (Item as ProtoData).GetItemName(), "time", SVTime.SecondsAsFormattedString(totalSeconds), "days", (totalSeconds/SVTime.SECONDS_PER_DAY), "hours", (totalSeconds/SVTime.SECONDS_PER_HOUR), "minutes", (totalSeconds/SVTime.SECONDS_PER_MINUTE)});
			}

			Clipped3DModel model = HeadContainer.GetComponentInChildren<Clipped3DModel>();
			if (model != null)
			{
				model.DrawCallTarget = drawCallTarget;
				// Locked cards show the model tinted gray.
				model.tint = IsLocked ? Color.gray : Color.white;
			}
		}
		
		// The placed readout is hidden on every call, whatever the item type.
		SpecialAnimalPlacedReadout.SetActive(false);
	}

	private int GetDuration(ProtoMill mill)
	{
		// Seconds left until the expiry timestamp. This is negative once the time has passed, or
		// when the expression falls back to -1.
		return mill.expiringEndtimeExpression.EvaluateOrDefault(-1) - (int)SVTime.CurrentUnix();
	}

	// this happens before the UIButtonMessage on the button to make the dialog
	void OnClickBuyAnimal()
	{
		HideTooltip();

		// open the purchase confirm 
		SpecialAnimalPurchaseConfirm animalPurchaseConfirm = SVUIManager.Instance.OpenCustomDialog<SpecialAnimalPurchaseConfirm>();				
		if (animalPurchaseConfirm != null)
		{
			animalPurchaseConfirm.Setup( market, animalPurchaseConfirm, ItemId );
		}
	}

	void OnDestroy()
	{
		HideTooltip();
	}

	void HideTooltip(){
		if (_tooltip != null){
			_tooltip.Hide();
			_tooltip = null;
		}
	}

	void ShowTooltip()
	{
		if ((Item is ProtoMill) && (buyButton != null) && (TooltipPrefab != null)) {
			string tooltipLocKey = "MarketCardMill_Tooltip_" + (Item as ProtoMill).id;
			int totalSeconds = GetDuration(Item as ProtoMill);
			string tooltipText = ZLoc.T2( "Item", tooltipLocKey, new object[]{"item", (Item as ProtoData).GetItemName(),"time",SVTime.SecondsAsFormattedString(totalSeconds),"days",(totalSeconds/SVTime.SECONDS_PER_DAY), "hours", (totalSeconds/SVTime.SECONDS_PER_HOUR), "minutes", (totalSeconds/SVTime.SECONDS_PER_MINUTE)});
			GameObject tooltipObject = TooltipPrefab;
			if ((TooltipPrefabBottomHalf != null)) {
				// Buttons lower than world y -0.33 use the bottom-half prefab, when one is set.
				if (this.buyButton.transform.position.y < -0.33f) {
					tooltipObject = TooltipPrefabBottomHalf;
				}
			}
			_tooltip = SVTooltip.AddTooltip(toolTipContainer, tooltipObject, tooltipText);

			// tooltip is drag/clickable if we're actually in the market
			if (_tooltip != null)
			{
				_tooltip.offset = new Vector3(toolTipOffset, 0);
				UIForwardEvents uiForwardEvents = _tooltip.gameObject.GetComponent<UIForwardEvents>();
				// Drags, presses and clicks on the tooltip are passed on to the market's draggable
				// panel. This is added once, and only when that panel exists.
				if ((uiForwardEvents == null) && (market != null) && (market.draggablePanel != null))
				{
					uiForwardEvents = _tooltip.gameObject.AddComponent<UIForwardEvents>();
					uiForwardEvents.onDrag = true;
					uiForwardEvents.onPress = true;
					uiForwardEvents.onClick = true;
					uiForwardEvents.target = market.draggablePanel.gameObject;
				}
			}
		}
	}

	/// <summary>
	/// Press and hold shows the tooltip; release hides it.
	/// </summary>
	void OnPress(bool pressed)
	{
		if (pressed) {
			ShowTooltip();
		} else {
			HideTooltip();
		}
	}
}
