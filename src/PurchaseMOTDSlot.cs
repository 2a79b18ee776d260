/*
 * Fills one purchase-offer slot from an item id. The public Setup stores the offer, then checks
 * the id against several proto types in a fixed order, and the first match supplies the name,
 * description and icon or 3D model to the protected overload. That overload writes the labels, buy
 * button, discount sticker and tooltip. A package icon and percent-off from the IAP data take
 * precedence over the item's own values. Purchased state comes from the owning PurchaseMOTD and is
 * applied by SetupPurchasedState, which shows either the buy button or the check mark. A buy click
 * records a stat and forwards the purchase to PurchaseMOTD, so Setup must run first.
 */
using UnityEngine;
using System;
using Legacy.Wellezo.Dravalin.ZLocalization;
using System.Collections.Generic;

public class PurchaseMOTDSlot : MonoBehaviour {
	/// <summary>
	/// SetUpModel falls back to this single name when AnimationNames is null or empty.
	/// </summary>
	protected const string DEFAULT_ANIMATION_NAME = "idle_01"; //The actual name of the Hero idle animation

	#region Inspector Variables
	public UISprite Icon;
	public UILabel Name;
	public GameObject BuyButton;
	public GameObject PercentOffSticker;
	public UILabel CountLabel;
	/// <summary>
	/// IsReward treats a slot that has neither BuyButton nor CheckMark as a reward.
	/// </summary>
	public GameObject CheckMark;
	public GameObject ModelAnchor;//Makes it possible to set up Hero models within packages
	public string[] AnimationNames; //Array of hero animation names
	#endregion Inspector Variables

	#region Local Variables
	private PurchaseMOTD _purchaseMOTD;
	private ProtoInAppPurchase _iapData;
	private string _itemID;
	private int _itemCount;
	private int _price;
	private PurchaseMOTD.Currency _currency;

	public TooltipComponent Tooltip;
	#endregion Local Variables

	#region Functions
	public string ItemID { get { return _itemID; } }
	/// <summary>
	/// Null when the slot has no IAP data; IsPurchased passes it to PurchaseMOTD together with
	/// ItemID.
	/// </summary>
	public string ItemCode { get { return (_iapData != null) ? _iapData.itemCode : null; } }
	public int ItemCount { get { return _itemCount; } }
	public int Price
	{
		get
		{
			// LOCAL-priced items show only the localized price string given to Setup, so callers
			// must check the currency before reading Price.
			if (_currency == PurchaseMOTD.Currency.LOCAL)
			{
				throw new NotSupportedException(
					"Property Price is not supported in Purchase Collection for items priced as LOCAL currency");
			}

			return _price;
		}
	}

	/// <summary>
	/// Returns false when the id matches none of the six proto types, and the slot's visuals are
	/// then left untouched. Lookup order is inventory item, hero, mill, decoration, workshop, loot
	/// table, so an id found in two tables uses the earlier one. The fields are stored first, so
	/// IsPurchased and OnPurchaseClick work even when the lookup fails.
	/// </summary>
	public bool Setup(PurchaseMOTD purchaseMOTD, ProtoInAppPurchase iapData, 
		string itemID, int itemCount, PurchaseMOTD.Currency currency, int price, string localizedPrice)
	{
		_purchaseMOTD = purchaseMOTD;
		_iapData = iapData;
		_itemID = itemID;
		_itemCount = itemCount;
		_currency = currency;
		_price = price;
		string customIcon = string.Empty;
		string packageSprite = string.Empty;
		int iapPercentOff = 0;
		// Without IAP data the package sprite stays empty and percent-off stays 0, so the item's
		// own icon is shown and the sticker is hidden.
		if (iapData != null)
		{
			packageSprite = iapData.icon;
			iapPercentOff = iapData.percentOff;
		}
		ProtoInventoryItem data = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemID);

		if (data != null)
		{
			Setup(data.GetItemNameToken(itemCount), 
				data.GetItemDescription(), packageSprite, data.Icon, itemCount, currency, localizedPrice, iapPercentOff);
			return true;
		}

		ProtoHero dataHero = PelneVexDatabase.GetDataByTypeAndId<ProtoHero>(itemID);
		// A hero without a prefab, or a slot without ModelAnchor, does not stop here and falls
		// through to the later lookups.
		if (dataHero != null 
		    && !string.IsNullOrEmpty(dataHero.prefab) && ModelAnchor != null )
		{
			// The model path is the hero prefab plus "_ui", so "knight" loads "knight_ui". The
			// sprite passed on is null, so Icon is hidden unless a package sprite exists.
			SetUpModel(dataHero.prefab + "_ui", packageSprite);
			Setup(ZLoc.TK("Item", dataHero.id + "_name", dataHero.gender, itemCount), 
				dataHero.GetItemDescription(), packageSprite, null, itemCount, currency, localizedPrice, iapPercentOff);
			return true;
		}

		ProtoMill dataMill = PelneVexDatabase.GetDataByTypeAndId<ProtoMill>(itemID);
		// A mill with an empty prefab falls through to the decoration lookup. A mill with a prefab
		// shows a model when it has visualUI and an anchor, and otherwise shows its market icon.
		if(dataMill != null && !string.IsNullOrEmpty(dataMill.prefab))
		{
			//same as heroes, and the same as the previous ones now as well
			if(!string.IsNullOrEmpty(dataMill.visualUI) && ModelAnchor != null)
			{
				SetUpModel(dataMill.visualUI, packageSprite);
			}
			else
			{
				customIcon = dataMill.marketIcon;
			}

			Setup(dataMill.GetItemNameToken(itemCount), 
				dataMill.GetItemDescription(), packageSprite, customIcon, itemCount, currency, localizedPrice, iapPercentOff);
			return true;
		}

		ProtoDecoration dataDecoration = PelneVexDatabase.GetDataByTypeAndId<ProtoDecoration>(itemID);
		if (dataDecoration != null)
		{
			Setup(dataDecoration.GetItemNameToken(itemCount),
				dataDecoration.GetItemDescription(), packageSprite, dataDecoration.icon, itemCount, currency, localizedPrice, iapPercentOff);

			return true;
		}

		ProtoWorkshop dataWorkshop = PelneVexDatabase.GetDataByTypeAndId<ProtoWorkshop>(itemID);
		if (dataWorkshop != null)
		{
			Setup(dataWorkshop.GetItemNameToken(itemCount),
				dataWorkshop.GetItemDescription(), packageSprite, dataWorkshop.icon, itemCount, currency, localizedPrice, iapPercentOff);
			return true;
		}

		ProtoLootTable dataLootTable = PelneVexDatabase.GetDataByTypeAndId<ProtoLootTable>(itemID);
		if (dataLootTable != null)
		{
			Setup(dataLootTable.GetItemNameToken(itemCount),
			dataLootTable.GetItemDescription(), packageSprite, dataLootTable.icon, itemCount, currency, localizedPrice, iapPercentOff);
			return true;
		}

		return false;
	}

	/// <summary>
	/// A non-empty packageSpriteName replaces spriteName, and Icon is deactivated when neither is
	/// set.
	/// </summary>
	protected void Setup(ILocalizerToken itemNameToken, string itemDescription, string packageSpriteName, string spriteName, 
		int count, PurchaseMOTD.Currency currency, string localizedPrice, int percentOff)
	{
		if (Tooltip != null)
		{
			Tooltip.TooltipText = itemDescription;
		}

		if (Icon != null)
		{
			if(!string.IsNullOrEmpty(packageSpriteName))
			{
				spriteName = packageSpriteName;
			}

			bool hasSprite = !string.IsNullOrEmpty(spriteName);
			Icon.gameObject.SetActive(hasSprite);
			if (hasSprite)
			{
				Icon.SetSprite(spriteName);
			}
		}

		if (Name != null)
		{
			Name.text = ZLoc.T2("App", "ItemNameToFriendlyItemName", new object[] { "itemName", itemNameToken });
		}

		//only display the count label if there is more than one item in this purchasable slot
		if (CountLabel != null)
		{
			CountLabel.gameObject.SetActive(count > 1);
			// The text is set even when the label is hidden for a count of 0 or 1.
			CountLabel.text = ZLoc.T2("Dialogs", "MOTDcard-Purchase-Collection-Item_Count", new object[] { "count", count });
		}

		if (BuyButton != null)
		{
			var buyButtonText = BuyButton.GetComponentInChildren<UILabel>();
			if(buyButtonText != null)
			{
				buyButtonText.text = localizedPrice;
			}
			var buyButtonSwitch = BuyButton.GetComponentInChildren<GameObjectSwitch>();
			if (buyButtonSwitch != null)
			{
				// The switch state is the enum member's name, so Currency.LOCAL selects the state
				// "LOCAL".
				buyButtonSwitch.SetState(currency.ToString(), null);
			}
		}

		if (PercentOffSticker != null)
		{
			// This code only ever hides the sticker. A positive value leaves its active state as
			// it was and updates only the label text.
			if (percentOff > 0)
			{
				var percentOffSticker = PercentOffSticker.GetComponentInChildren<UILabel>();
				if (percentOffSticker != null)
				{
					percentOffSticker.text = ZLoc.T2("Dialogs", "MOTDcard-Purchase-Collection-PercentOff", new object[] { "percent", percentOff });
				}
			}
			else
			{
				PercentOffSticker.gameObject.SetActive(false);
			}
		}

		// Runs last, so the buy button and check mark reflect the PurchaseMOTD state after the
		// rest of the slot is filled.
		SetupPurchasedState();
	}
		
	protected void SetUpModel(string prefabPath, string packageSpriteName)
	{
		// When a package sprite exists, the sprite is shown instead of a model and nothing is
		// loaded.
		if (!string.IsNullOrEmpty(packageSpriteName)) { return; }

		GameObject model = NGUITools.AddChild(
			ModelAnchor, 
			SVAssetManager.Load<GameObject>(prefabPath));

		// Puts the new model on the anchor's layer so that it is drawn together with the anchor's
		// UI.
		UIHelper.MoveToLayer(model.transform, ModelAnchor.layer);

		HeroUIBehavior behavior = model.GetComponent<HeroUIBehavior>();
		if (behavior == null)
		{
			behavior = model.AddComponent<HeroUIBehavior>();
		}

		// The default is written back into the field, so later SetUpModel calls on this slot reuse
		// it.
		if (AnimationNames == null || AnimationNames.Length < 1)
		{
			AnimationNames = new string[] { DEFAULT_ANIMATION_NAME };
		}

		behavior.AnimationNames = new List<string>(AnimationNames);
		behavior.MinRangeSeconds = 0.0f;
		behavior.MaxRangeSeconds = 1.0f;
		behavior.Setup(AnimationNames[0], AnimationNames);
	}
	
	public bool IsReward()
	{
		// Reward slots count as purchased in IsPurchased, so they never show a buy button.
		return BuyButton == null && CheckMark == null;
	}

	public bool IsPurchased()
	{
		// && binds tighter than ||, so this reads as (PurchaseMOTD reports it purchased) or (this
		// slot is a reward).
		return _purchaseMOTD != null && _purchaseMOTD.IsPurchased(ItemID, ItemCode) || IsReward();
	}

	public void SetupPurchasedState()
	{
		bool purchased = IsPurchased();

		if (BuyButton != null)
		{
			BuyButton.SetActive(!purchased);
		}

		if (CheckMark != null)
		{
			CheckMark.SetActive(purchased);
		}	
	}

	public void OnPurchaseClick()
	{
		StatManager.Instance.TrackCount(
			"game_actions",
			PurchaseMOTD.STAT_TOKEN,
			"purchase_actions",
			"click_buy",
			_itemID,
			"motd",
			1);
		
		// Requires that Setup ran with a non-null purchaseMOTD.
		_purchaseMOTD.Purchase(ItemID, _iapData);
	}
	#endregion Functions
}
