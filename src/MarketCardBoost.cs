/*
 * Drives a market card for a boost item, which is bought with a button and never dragged.
 * SetMarketItem fetches the discounted costs into _purchaseCosts and picks the readout set. It
 * then marks the card locked and overlaid when the boost is already active, and Update keeps that
 * overlay's countdown current. A buy click opens a confirmation dialog, and its callback spends
 * the currency, asks for more premium currency, or opens the buy-through dialog (PromptBuyStamps,
 * then OnBuyStamps). Each successful path ends in ActivateBoost. Pressing the card shows a tooltip
 * and releasing or destroying it hides the tooltip.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class MarketCardBoost : MarketCard
{
	public GameObject toolTipContainer;
	public float toolTipOffset = 0.8f;
	/// <summary>
	/// Alternative readouts, swapped in by SetMarketItem when the item's only cost is in the
	/// hard-cost currency; otherwise they are hidden.
	/// </summary>
	public MarketCard.Readouts unlockedReadoutsKeyOverride;
	public MarketCard.Readouts timedReadoutsKeyOverride;
	public GameObject TooltipPrefab;
	public GameObject TooltipPrefabBottomHalf;

	private SVTooltip _tooltip;
	/// <summary>
	/// Set by SetMarketItem and read by every purchase path, so SetMarketItem must run before a buy
	/// click.
	/// </summary>
	private System.Collections.Generic.KeyValuePair<string, int>[] _purchaseCosts;

	protected override void Start()
	{
		base.Start();

		// you buy Boosts not drag them
		IsDragEnabled = false;
	}

	/// <summary>
	/// For each override part that is set, the base part is hidden, the override is assigned into
	/// baseReadouts and shown. Cost labels and icons are taken only with an override buy button,
	/// and only if their arrays are non-empty.
	/// </summary>
	void OverrideReadouts(MarketCard.Readouts baseReadouts, MarketCard.Readouts overrideReadouts)
	{
		if (overrideReadouts.titleLabel != null)
		{
			baseReadouts.titleLabel.gameObject.SetActive(false);
			baseReadouts.titleLabel = overrideReadouts.titleLabel;
			baseReadouts.titleLabel.gameObject.SetActive(true);
		}

		// override buy button and associated labeling/assets
		if (overrideReadouts.buyButton != null)
		{
			baseReadouts.buyButton.gameObject.SetActive(false);
			baseReadouts.buyButton = overrideReadouts.buyButton;
			baseReadouts.buyButton.gameObject.SetActive(true);

			if (overrideReadouts.costLabels != null && overrideReadouts.costLabels.Length > 0)
				baseReadouts.costLabels = overrideReadouts.costLabels;
			if (overrideReadouts.costIcons != null && overrideReadouts.costIcons.Length > 0)
				baseReadouts.costIcons = overrideReadouts.costIcons;
		}
	}

	/// <summary>
	/// Null parts are skipped, so a readout set missing a title or button can still be toggled.
	/// </summary>
	void ToggleEnableReadouts(MarketCard.Readouts readouts, bool enable)
	{
		if (readouts.titleLabel != null)
			readouts.titleLabel.gameObject.SetActive(enable);

		if (readouts.buyButton != null)
			readouts.buyButton.gameObject.SetActive(enable);
	}

	/// <summary>
	/// Shows a boost's duration when it has one; TempBoostPlacedReadout and TempBoostActivatedLabel
	/// show time left on an active boost.
	/// </summary>
	public GameObject TempBoostReadout;
	public UILabel TempBoostText;
	public GameObject TempBoostPlacedReadout;
	public UILabel TempBoostActivatedLabel;

	public override void SetMarketItem(IProtoMarketItem marketItem, bool isStored = false)
	{
		_purchaseCosts = ItemManager.Instance.GetDiscountPurchaseCosts(marketItem);

		// special setup for boosts using hard cost, let's see if it's sold for keys
		string hardCostCurrency = (string) PelneVexDatabase.GetSetting("HardCostCurrency");
		// Example: costs [(hard,50)] take the override readouts, while [(hard,50),(other,10)] or a
		// null array take the else branch.
		if (_purchaseCosts != null && _purchaseCosts.Length == 1 && _purchaseCosts[0].Key == hardCostCurrency)
		{
			OverrideReadouts(timeLimitedReadouts, timedReadoutsKeyOverride);
			OverrideReadouts(unlockedReadouts, unlockedReadoutsKeyOverride);
		}
		else
		{
			ToggleEnableReadouts(timedReadoutsKeyOverride, false);
			ToggleEnableReadouts(unlockedReadoutsKeyOverride, false);
			
			ToggleEnableReadouts(unlockedReadouts, true);
			ToggleEnableReadouts(timeLimitedReadouts, true);
		}


		base.SetMarketItem(marketItem, false);

		// Item is read after the base call; a duration of zero or less hides the duration readout.
		if ((Item as ProtoBoost).duration > 0)
		{
			TempBoostReadout.SetActive(true);
			TempBoostText.text = ((Item as ProtoBoost).GetLocalizedTempDurationText(string.Empty, "dhms%"));
		}
		else
		{
			TempBoostReadout.SetActive(false);
		}

		if (buyButton != null)
		{
			// The UIButtonMessage is reused across SetMarketItem calls, so the same card keeps a
			// single handler that sends OnClickBuyBoost.
			UIButtonMessage btnMsg = buyButton.gameObject.GetComponent<UIButtonMessage>();
			if (btnMsg == null)
				btnMsg = buyButton.gameObject.AddComponent<UIButtonMessage>();
			if (btnMsg != null)
			{
				btnMsg.target = this.gameObject;
				btnMsg.functionName = "OnClickBuyBoost";
			}
		}

		// Hidden by default and turned on below only for an active boost with time left.
		TempBoostPlacedReadout.SetActive(false);
		
		// An active boost gets the quota text, the activated overlay and a lock, so the card
		// cannot be bought again.
		Boost boost = BoostManager.GetActiveBoostById( ItemId );
		if (boost != null)
		{
			// If we are already active
			if (lockLabel != null)
			{
				lockLabel.text = ZLoc.T2("Dialogs", "MarketCard_QuotaReached");
			}

			if (placedOverlay != null)
			{
				if (placedLabel != null)
				{
					placedLabel.text = ZLoc.T2("Dialogs", "MarketCardBoost_Activated");

					// The cast truncates, so with 0.6 seconds left this gives 0 and the countdown
					// stays hidden.
					if (boost.endTime > 0 && (int)SVTime.SecondsUntil(boost.endTime) > 0)
					{
						TempBoostPlacedReadout.SetActive(true);
						TempBoostActivatedLabel.text = SVTime.SecondsAsFormattedString((int)SVTime.SecondsUntil(boost.endTime), 2, "dhms%");
					}
				}

				// Turn on this card's overlay
				usePlacedOverlay = true;
			}

			IsLocked = true;
		}
	}

	/// <summary>
	/// Runs every frame. It refreshes the countdown while time remains and shows the expired text
	/// once the boost is gone or has expired. An active boost without an end time is left
	/// unchanged.
	/// </summary>
	void Update()
	{
		// Only trigger live updates if the placedOverlay was triggered and  this is a boost entry
		if (usePlacedOverlay && Item is ProtoBoost && placedLabel != null)
		{
			Boost boost = BoostManager.GetActiveBoostById(ItemId);
			if (boost != null && boost.endTime > 0 && (int)SVTime.SecondsUntil(boost.endTime) > 0)
			{
				TempBoostActivatedLabel.text = SVTime.SecondsAsFormattedString((int)SVTime.SecondsUntil(boost.endTime), 2, "dhms%");
			}
			else if (boost == null || boost.HasExpired())
			{
				placedLabel.text = string.Empty;
				TempBoostActivatedLabel.text = ZLoc.T2("Dialogs", "MarketCardHero_TimeExpired");
			}
		}
	}

	/// <summary>
	/// Wired to the buy button in SetMarketItem. The tooltip is hidden first so it does not stay
	/// over the dialog.
	/// </summary>
	void OnClickBuyBoost()
	{
		HideTooltip();

		// if we are already active, we don't do the buy thing
		if (BoostManager.GetActiveBoostById(ItemId) != null)
			return;

		var confirmDlg = SVUIManager.Instance.OpenCustomDialog<MarketBoostPurchaseConfirm>();
		if (confirmDlg != null)
		{
			// Raised only when the dialog opened, before the player answers.
			MarketController.RaiseMarketItemStartPlace(ItemId);

			// Any path that does not complete the purchase inside the callback sets confirm to
			// false. The place event at the end therefore gets true for a decline, a failed
			// deduction or a redirect to another purchase flow.
			confirmDlg.Setup(confirmDlg, ItemId, (confirm) =>
			{
				if (confirm == true)
				{
					SVInventory inventory = SVPlayer.Instance.GetInventory("currency");
					if (InventoryHelper.CheckItems(_purchaseCosts, inventory) == true)
					{
						if (inventory.DeductInventory(_purchaseCosts, "MarketBuyBoost-" + ItemId) == false)
						{
							// Hop over to Purchase flow
							int amountMissing = InventoryHelper.GetRemainingItemsCost(_purchaseCosts, inventory);
							TormeVexNotifications.RaiseNeedMorePremiumCurrency("market", ItemId, amountMissing);
							confirm = false;
						}
						else
						{
							ActivateBoost();
						}
					}
					else
					{
						// All-hard-currency prices send the player to get more premium currency.
						// Mixed prices go to the buy-through dialog instead.
						if (SoldForKeys() == true)
						{
							// Kick em off for their electric bits
							int amountMissing = InventoryHelper.GetRemainingItemsCost(_purchaseCosts, inventory);
							TormeVexNotifications.RaiseNeedMorePremiumCurrency("market", ItemId, amountMissing);
							confirm = false;
						}
						else
						{
							// Show Keys buy dialog
							PromptBuyStamps();
							confirm = false;
						}
					}
				}

				MarketController.RaiseMarketItemPlaceEvent(ItemId, !confirm);
			});
		}
	}

	/// <summary>
	/// True when every cost is in the hard-cost currency. An empty array also gives true, because
	/// the loop never runs.
	/// </summary>
	bool SoldForKeys()
	{
		string hardCostCurrency = (string) PelneVexDatabase.GetSetting("HardCostCurrency");
		for (int n = 0; n < _purchaseCosts.Length; ++n)
		{
			string currencyId = _purchaseCosts[n].Key;
			if (currencyId != hardCostCurrency)
				return false;
		}
		return true;
	}
	
	/// <summary>
	/// Shows the missing amount on the buy button and calls OnBuyStamps only if the player accepts.
	/// </summary>
	void PromptBuyStamps()
	{
		SVInventory inventory = SVPlayer.Instance.GetInventory("currency");
		int amountMissing = InventoryHelper.GetRemainingItemsCost(_purchaseCosts, inventory);
		
		var protoBoost = (Item as ProtoBoost);
		var itemName = ZLoc.TN(protoBoost.GetItemName(), "masc");

		string dialogTitle = ZLoc.T2("Dialogs", "BuyStamps_Title");
		string dialogBody = ZLoc.T2("Dialogs", "BuyStamps_Body", "itemName", itemName);

		BuyThroughDialog.Open(dialogTitle, dialogBody, ZLoc.T("App", "BuyEm", null), WellezoConvert.ToStringInvariant(amountMissing), 
		() => {
			OnBuyStamps();
		});
	}
	
	void OnBuyStamps()
	{
		SVInventory currencyInventory = SVPlayer.Instance.GetInventory("currency");
		string hardCostCurrency = (string)PelneVexDatabase.GetSetting("HardCostCurrency");

		// Collect data for in-app analytics
		string categoryId = "boosts";

		// Deducts the requirements, collecting how much hard currency was used in usedCrowns and
		// each currency spent. On success it tracks every non-hard currency as economy inflow,
		// reports the crown buyout and activates the boost. On failure it sends the player to get
		// more premium currency.
		System.Action performPurchase = () =>
		{
			int usedCrowns = 0;
			var spentCurrencies = new System.Collections.Generic.Dictionary<string, int>();
			if (InventoryHelper.DeductRequirements(_purchaseCosts, currencyInventory, ref usedCrowns, spentCurrencies, "MarketBuyThrough", 0, null))
			{
				// Fire out a stat for each premium currency we used to fill in gaps
				foreach (var kvp in spentCurrencies)
				{
					if (kvp.Key != hardCostCurrency)
					{
						StatManager.Instance.TrackEconomy(
							kvp.Value, kvp.Key,
							"inflow",
							"out_of_" + kvp.Key + "s",
							categoryId,
							kvp.Key,
							"free_credit");
					}
				}
				MarketController.RaiseMarketCrownBuyout(hardCostCurrency, usedCrowns, categoryId, ItemId);
				ActivateBoost();
			}
			else
			{
				// Hop over to Purchase flow
				int missingAmount = InventoryHelper.GetRemainingItemsCost(_purchaseCosts, currencyInventory);
				TormeVexNotifications.RaiseNeedMorePremiumCurrency("market", ItemId, missingAmount);
			}
		};

		// Dump to real life buy
		int amountMissing = InventoryHelper.GetRemainingItemsCost(_purchaseCosts, currencyInventory);
		// When hard currency covers the gap, the player confirms that deduction first and
		// performPurchase runs as its callback. Otherwise performPurchase runs at once, which
		// includes the failure path when there is not enough.
		if (amountMissing > 0 && currencyInventory.GetCount(hardCostCurrency) >= amountMissing)
		{
			InventoryHelper.ConfirmCurrencyDeduction(hardCostCurrency, amountMissing, currencyInventory, "MarketBuyThrough", performPurchase);
		}
		else
		{
			performPurchase();
		}
	}

	/// <summary>
	/// Closes the market before activating. The buy-complete event is raised last, with a null
	/// category when there is no market.
	/// </summary>
	void ActivateBoost()
	{
		if (market != null)
		{
			market.CloseByGesture();
		}

		// Activate boost
		BoostManager.ActivateBoost(ItemId);

		// Like the close above, this line checks market for null.
		string categoryId = market != null ? market.GetMarketCategoryForItem(Item).categoryId : null;

		SVGameNotifications.RaiseMarketBuyComplete(ItemId, Item, categoryId);
	}

	private void OnDestroy()
	{
		HideTooltip();
	}

	/// <summary>
	/// Clearing the field makes repeated calls harmless, as happens on release, on a buy click and
	/// on destroy.
	/// </summary>
	void HideTooltip()
	{
		if (_tooltip != null)
		{
			_tooltip.Hide();
			_tooltip = null;
		}
	}

	/// <summary>
	/// Skipped for an active boost, so only buyable boosts show their duration tooltip.
	/// </summary>
	void ShowTooltip()
	{
		if (Item is ProtoBoost && buyButton != null && TooltipPrefab != null && BoostManager.GetActiveBoostById(ItemId) == null)
		{
			string tooltipKey = "MarketCardBoost_Tooltip_" + (Item as ProtoBoost).id;
			string durationText = (Item as ProtoBoost).GetLocalizedTempDurationText(tooltipKey, "dhms%");
			GameObject prefabInUse = TooltipPrefab;
			
			if (TooltipPrefabBottomHalf != null)
			{
				// Buttons low on screen get the bottom-half prefab. For example, y = -0.5 uses it
				// and y = 0 keeps the default.
				if (buyButton.transform.position.y < -0.33f)
				{
					prefabInUse = TooltipPrefabBottomHalf;
				}
			}

			_tooltip = SVTooltip.AddTooltip(toolTipContainer, prefabInUse, durationText);
			// The offset is set once the tooltip exists.
			if (_tooltip != null)
			{
				_tooltip.offset = new Vector3(toolTipOffset, 0f);

				// Add scroll forwarding
				UIForwardEvents forwarding = _tooltip.gameObject.GetComponent<UIForwardEvents>();
				if (forwarding == null && market != null && market.draggablePanel != null)
				{
					forwarding = _tooltip.gameObject.AddComponent<UIForwardEvents>();
					forwarding.onDrag = true;
					forwarding.onPress = true;
					forwarding.onClick = true;
					forwarding.target = market.draggablePanel.gameObject;
				}
			}
		}
	}
	
	/// <summary>
	/// Press shows the tooltip and release hides it, so it is visible only while held.
	/// </summary>
	void OnPress(bool pressed)
	{
		if (pressed)
		{
			ShowTooltip();
		}
		else
		{
			HideTooltip();
		}
	}
}
