/*
 * Shows one trade offer as a Unity UI cell and lets the player buy it. Setup stores the panel and
 * offer, subscribes to buy and delete notifications, and makes the buy button and icon pass
 * presses and drags to the panel's scroll area. It then picks a visual state with FinalizeOffer
 * and lays the coop-only overlay on top. A click checks that the item exists, the coop rule, the
 * lock, currency and storage before PurchaseOffer asks the panel to mark the offer sold. Each Set*
 * state method starts with HideAll, so only one ribbon state shows at a time.
 */
using UnityEngine;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class TradeBuyOfferCell : MonoBehaviour
{
	public UISprite ItemIcon;
	public UILabel Count;
	public UILabel Price;
	public UIButton BuyButton;
	public UISprite Lock;
	public UISprite CurrencyIcon;
	public GameObject EmptyState;
	public GameObject CellBackground;
	public UISprite BuyButtonBackgroundAvailable;
	public UISprite BuyButtonBackgroundUnavailable;

	public GameObject CoopOnlyBannerContainer;
	public UISprite CoopOnlyBannerLogo;
	public UISprite CoopOnlyLockedRibbon;

	public GameObject SimpleTooltipPrefab;
	public GameObject SimpleTooltipAnchor;
	public GameObject TooltipPrefab;
	public GameObject TooltipAnchor;

	public UILabel RibbonText;
	public UISprite RibbonSold;
	public UISprite RibbonLocked;
	public UISprite RibbonBought;

	private SeafarerOffer _offer = null;
	private TradeBuyPanel _panel;
	private bool _isCoopOnlyOfferAndUnavailable = false;

	public void Setup( TradeBuyPanel panel, SeafarerOffer offer )
	{
		_panel = panel;
		_offer = offer;
		// These static events are removed again in OnDestroy. Each Setup call adds one more
		// subscription and one more UIForwardEvents component per target.
		SVGameNotifications.SeafarerBuy += OnSeafarerOfferChange;
		SVGameNotifications.SeafarerDelete += OnSeafarerOfferChange;

		// Add ability for scrollpanel to work when reaching extremes.
		{
			var forwardEvents = BuyButton.gameObject.AddComponent<UIForwardEvents>();
			forwardEvents.onPress = forwardEvents.onDrag = true;
			forwardEvents.target = panel.DragPanel;
		}

		// Add ability for scrollpanel to work when reaching extremes.
		{
			var forwardEvents = IconContainer.gameObject.AddComponent<UIForwardEvents>();
			forwardEvents.onPress = forwardEvents.onDrag = true;
			forwardEvents.target = panel.DragPanel;
		}
		// Order matters: HideAll, run from FinalizeOffer, turns Price and Count on and Lock off,
		// so running the coop overlay first would have it undone. A later notification re-runs
		// only FinalizeOffer, which resets those widgets.
		FinalizeOffer();
		SetupCoopOnlyOffer();
	}

	void OnDestroy()
	{
		SVGameNotifications.SeafarerBuy -= OnSeafarerOfferChange;
		SVGameNotifications.SeafarerDelete -= OnSeafarerOfferChange;
	}

	private void OnSeafarerOfferChange( string id )
	{
		// Notifications carry an offer id, so only the cell showing that offer refreshes; a cell
		// with no offer ignores them.
		if( _offer != null && _offer.id == id )
		{
			FinalizeOffer();
		}
	}

	// Special case for Coop only offers
	// if the Offer seller Is not a member of alliance, it shows a Banner with icon and greyed out buy button. It also grays out details.
	// Tool tip shows on pressing buy button.

	private void SetupCoopOnlyOffer()
	{
		if( _offer != null )
		{
			if( !string.IsNullOrEmpty( _offer.seller ) && _offer.allianceOnly )
			{
				var coopOnlyFeatureOn = PelneVexDatabase.GetSetting( "CoopOnlyFeatureOn" );
				// The feature counts as on only when the setting exists, its expression is
				// non-empty and it evaluates to true; any missing piece means off.
				bool isCoopOnlyFeatureOn = ( coopOnlyFeatureOn != null ) &&
					!coopOnlyFeatureOn.expressionValue.IsNullOrEmpty() &&
					coopOnlyFeatureOn.expressionValue.EvaluateOrDefault( false );

				// This flag is set even when the feature setting is off, and OnClick reads it, so
				// a click from a non-member on a coop-only offer still only shows the tooltip.
				_isCoopOnlyOfferAndUnavailable = !(AllianceManager.InAlliance && AllianceManager.IsAllianceMember( _offer.seller ));
				if( isCoopOnlyFeatureOn )
				{
					if( CoopOnlyBannerContainer != null )
					{
						// Members see the coop banner and the normal buy background; non-members
						// see the locked ribbon instead.
						CoopOnlyBannerContainer.SetActive( !_isCoopOnlyOfferAndUnavailable );
					}

					if( BuyButtonBackgroundAvailable != null )
					{
						BuyButtonBackgroundAvailable.gameObject.SetActive( !_isCoopOnlyOfferAndUnavailable );
					}

					if( CoopOnlyLockedRibbon != null )
					{
						CoopOnlyLockedRibbon.gameObject.SetActive( _isCoopOnlyOfferAndUnavailable );
					}

					if( _isCoopOnlyOfferAndUnavailable )
					{
						if( RibbonText != null )
						{
							RibbonText.gameObject.SetActive( true );
							RibbonText.text = ZLoc.T( "Dialogs", "TradeOfferCoopOnlyBanner" );
						}
						if( CurrencyIcon != null )
						{
							CurrencyIcon.gameObject.SetActive( false );
						}

						if( Price != null )
						{
							Price.gameObject.SetActive( false );
						}

						if( Lock != null )
						{
							Lock.gameObject.SetActive( true );
						}

						if( Count != null )
						{
							Count.gameObject.SetActive( false );
						}
					}
				}
			}
		}
	}

	private void FinalizeOffer()
	{
		if( _offer == null )
		{
			SetEmpty();
		}
		else
		{
			var item = ItemManager.Instance.GetItem( _offer.itemId );
			var costitem = ItemManager.Instance.GetItem( _offer.costItem );
			if( item != null && costitem != null )
			{
				_itemName = item.GetItemName();
				_itemDesc = item.GetItemDescription();
				// Shows the total cost, not the unit price: price 12 and amount 5 show 60. OnClick
				// charges the same product.
				Price.text = LocaleFormatter.formatNumber( _offer.price * _offer.amount, "number" );
				Count.text = _offer.amount.ToStringInvariant();

				UIHelper.SetIcon( item.Icon, ItemIcon, true );

				// Sold to this player gives the bought ribbon; sold to someone else or deleted
				// gives sold out; available gives locked or buyable. Any other status, or a
				// missing item or cost item, leaves the widgets as they were.
				if( _offer.status == "sold" )
				{
					// The buyer is stored as a string, so the player id is turned into an
					// invariant string before comparing.
					if( _offer.buyer == SVGameManager.PlayerID.ToStringInvariant() )
					{
						SetSold();
					}
					else
					{
						SetSoldOut();
					}
				}
				else if( _offer.status == "deleted" )
				{
					SetSoldOut();
				}
				else if( _offer.status == "available" )
				{
					if( item.locked() || item.expressionLocked() )
					{
						SetLocked();
					}
					else
					{
						SetAvailable();
					}
				}
			}
		}
	}

	string _itemName;
	string _itemDesc;
	SVTooltip _offerTooltip = null;
	public void ShowOfferToolTip()
	{
		// Uses the name and description cached by FinalizeOffer; both stay null until an item and
		// cost item were found there.
		_offerTooltip = TitledTooltip.AddTooltip( TooltipAnchor, TooltipPrefab, _itemName, _itemDesc );
	}

	public void HideOfferToolTip()
	{
		if( _offerTooltip != null )
		{
			_offerTooltip.Hide();
		}
	}

	public GameObject IconContainer;

	/// <summary>
	/// Does all the checks on inventory and other stuffs for buying a item in seafarer
	/// </summary>
	void OnClick()
	{
		if( _offer != null )
		{
			ProtoInventoryItem item = ( _offer.itemId != null ) ? ItemManager.Instance.GetItem( _offer.itemId ) : null;
			if( item == null )
			{
				return;
			}

			// Show a tooltip explaining why it can't be bought
			if( _isCoopOnlyOfferAndUnavailable )
			{
				if( SimpleTooltipAnchor != null && SimpleTooltipPrefab != null )
				{
					var tooltip = SVTooltip.AddTooltip( SimpleTooltipAnchor, SimpleTooltipPrefab, ZLoc.T2( "Dialogs", "TradeOfferCoopOnlyTooltip" ) );
					tooltip.autoDismiss = true;
				}

				return;
			}
			else
			{
				// A locked item makes the click do nothing.
				if (!item.locked())
				{
					SVInventory inventory = InventoryHelper.Currency;
					if (inventory == null)
					{
						return;
					}

					if (_panel != null)
					{
						Dictionary<string, int> ingredients = new Dictionary<string, int>();
						if (_offer.costItem == null)
						{
							return;
						}

						// Maps the cost item to the total cost; itemsToAdd holds the bought
						// amount, used only for the barn overflow check.
						ingredients[_offer.costItem] = _offer.price * _offer.amount;

						Dictionary<string, int> itemsToAdd = new Dictionary<string, int>();
						itemsToAdd.Add( _offer.itemId, _offer.amount );

						// Enough currency and storage room lead straight to the purchase. If
						// storage fails, CheckStorage may show the upgrade dialog and the purchase
						// stops there.
						if (InventoryHelper.CheckItems(ingredients, inventory))
						{
							if( CheckStorage( itemsToAdd ) )
							{
								PurchaseOffer( ingredients, inventory );
							}
						}
						else
						{
							// The shortfall value from GetRemainingItemsCost becomes the amount of
							// HardCostCurrency the confirm callback requires the player to hold.
							int cost = InventoryHelper.GetRemainingItemsCost(ingredients, inventory);

							ProtoInventoryItem resource = ItemManager.Instance.GetItem( _offer.costItem );
							string title = OutOfResourceDialog.GetTitleText( resource.GetItemNameToken( 2 ) );
							string hint = resource.GetHintText();
							OutOfResourceDialog.Open(
								title,
								hint,
								resource.icon,
								(_offer.price * _offer.amount).ToStringInvariant(),
								ZLoc.T( "App", "BuyEm" ),
								cost.ToStringInvariant(),
								() =>
								{
									// A destroyed Unity object compares equal to null, so a
									// confirm that arrives after the cell is gone does nothing.
									if (inventory == null || this == null)
									{
										return;
									}

									var premiumCurrency = PelneVexDatabase.GetSetting( "HardCostCurrency" );
									Dictionary<string, int> premiumAmountDict = new Dictionary<string, int>();
									premiumAmountDict[premiumCurrency] = cost;

									if (InventoryHelper.CheckItems(premiumAmountDict, inventory))
									{
										if( CheckStorage( itemsToAdd ) )
										{
											var cogsSinkData = InventoryHelper.GetRemainingItems(ingredients, inventory);
											PurchaseOffer( ingredients, inventory );
										}
									}
									else
									{
										// When even the premium currency falls short, the
										// remaining amount is raised as a need-more event tagged
										// with the seafarer buy source.
										int costAfterRemovingCurrentPremiumCurrency = InventoryHelper.GetRemainingItemsCost(premiumAmountDict, inventory);
										TormeVexNotifications.RaiseNeedMorePremiumCurrency("seafarer", "buy_offer", costAfterRemovingCurrentPremiumCurrency);
									}
								}, () =>
							{

							} );
						}
					}
				}
			}
		}
	}

	private bool CheckStorage( Dictionary<string, int> itemsToAdd )
	{
		StorageCheckResult result = FarmStorageManager.Instance.CheckForOverflow( itemsToAdd );
		// The upgrade dialog opens only when the failure comes with a positive overflow; the
		// result is returned either way.
		if( !result.success && result.totalOverflow > 0 )
		{
			FarmStorageManager.ShowUpgradeDialog( result, FarmStorageType.Barn );
		}
		return result.success;
	}

	private void PurchaseOffer( Dictionary<string, int> ingredients, SVInventory inventory )
	{
		// The panel decides the outcome and reports it through the callback. Currency is deducted
		// only on success, so a failed purchase costs nothing and the cell falls back to sold out.
		_panel.SetSold( this, _offer, ( bool success ) =>
		{
			if( success )
			{
				InventoryHelper.DeductRequirements( ingredients, inventory, "TradePurchase", 0, null );

				SetSold();

				// Play blinking
				var anim = GetComponent<Animation>();
				if( anim != null )
				{
					anim.Play();
				}

				// Force save every successful transaction
				SVGameManager.RequestSaveUserBlob();
			}
			else
			{
				SVGenericDialog.Open( ZLoc.T( "Dialogs", "TradeBuy_Failure_Title" ), ZLoc.T( "Dialogs", "TradeBuy_Failure_Message" ), ZLoc.T( "Dialogs", "Okay" ) );
				SetSoldOut();
			}
			return;
		} );
	}

	void SetSoldOut()
	{
		HideAll();
		RibbonText.text = ZLoc.T( "Dialogs", "seafarer_slot_soldout" );
		RibbonSold.gameObject.SetActive( true );
	}

	void SetSold()
	{
		HideAll();
		RibbonText.text = ZLoc.T( "Dialogs", "seafarer_slot_bought" );
		RibbonBought.gameObject.SetActive( true );
	}

	void SetLocked()
	{
		HideAll();
		RibbonText.text = ZLoc.T( "Dialogs", "seafarer_slot_levelup" );
		RibbonLocked.gameObject.SetActive( true );
		Lock.gameObject.SetActive( true );
		Count.gameObject.SetActive( false );
	}

	void SetAvailable()
	{
		HideAll();
		BuyButton.gameObject.SetActive( true );
	}

	void SetEmpty()
	{
		HideAll( false );

		EmptyState.SetActive( true );
	}

	void HideAll( bool showItemInfo = true )
	{
		// Resets all ribbons, the buy button, the lock and the empty state. With showItemInfo
		// false, as SetEmpty passes, the price, count, icon and background are hidden too.
		RibbonText.text = string.Empty;
		RibbonBought.gameObject.SetActive( false );
		RibbonSold.gameObject.SetActive( false );
		RibbonLocked.gameObject.SetActive( false );
		BuyButton.gameObject.SetActive( false );
		Lock.gameObject.SetActive( false );
		EmptyState.SetActive( false );
		Price.gameObject.SetActive( showItemInfo );
		Count.gameObject.SetActive( showItemInfo );
		ItemIcon.gameObject.SetActive( showItemInfo );

		CellBackground.gameObject.SetActive( showItemInfo );
	}
}
