using System.Collections.Generic;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

/// <summary>
/// One item's card in the market: its name, icon and costs (on the unlocked or the time limited
/// readouts), the lock, quota and placed overlays, and the buy: dragging an unlocked card out of
/// the market closes it and raises the market buy, which places the item on the farm.
/// </summary>
public class MarketCard : MonoBehaviour
{
	/// <summary>
	/// The title, buy button and cost labels and icons of one look of the card.
	/// </summary>
	[System.Serializable]
	public class Readouts
	{
		public GameObject root;
		public UILabel titleLabel;
		public UIButton buyButton;
		public UILabel[] costLabels;
		public GameObject[] costIcons;
	}

	public Readouts unlockedReadouts = new Readouts();
	public Readouts timeLimitedReadouts = new Readouts();

	public UILabel titleLabel;
	public UIButton buyButton;
	public UILabel[] costLabels;
	public GameObject[] costIcons;
	public UILabel freeCostLabel;
	public UITable costTable;

	public GameObject iconContainer;
	public GameObject hintArrowTarget;
	public GameObject HeadContainer;
	public UIWidget drawCallTarget;

	public GameObject lockedOverlay;
	public UILabel lockLabel;
	public SVLocLabel quotaLabel;
	public GameObject placedOverlay;
	public UILabel placedLabel;
	public GameObject storedOverlay;
	public GameObject limitOverlay;

	protected Market market;
	protected UISprite _itemIcon;
	protected bool usePlacedOverlay;

	private IProtoMarketItem _item;
	private bool _isLocked;
	private bool _isDragEnabled = true;
	private bool _isStored;
	private bool _bought;

	public IProtoMarketItem Item
	{
		get { return _item; }
	}

	public string ItemId
	{
		get { return _item is ProtoData ? ((ProtoData)_item).id : null; }
	}

	public bool IsLocked
	{
		get { return _isLocked; }
		set
		{
			_isLocked = value;
			if (lockedOverlay != null)
			{
				lockedOverlay.SetActive(_isLocked && !usePlacedOverlay);
			}
			if (placedOverlay != null)
			{
				placedOverlay.SetActive(_isLocked && usePlacedOverlay);
			}
		}
	}

	/// <summary>
	/// Whether dragging the card out of the market buys it (cards bought with a button turn it off).
	/// </summary>
	public bool IsDragEnabled
	{
		get { return _isDragEnabled; }
		set { _isDragEnabled = value; }
	}

	protected virtual void Start()
	{
	}

	/// <summary>
	/// The market the card is shown in, and its depth order among the cards (as zero padded text).
	/// </summary>
	public virtual void Setup(Market market, string zOrder)
	{
		this.market = market;
		gameObject.name = zOrder + "_" + gameObject.name;
	}

	/// <summary>
	/// Fills the card from the item: the unlocked readouts when the player may buy it, the time
	/// limited ones when it has an end time, the lock text otherwise, then the card's extras.
	/// </summary>
	public virtual void SetMarketItem(IProtoMarketItem marketItem, bool isStored = false)
	{
		_item = marketItem;
		_isStored = isStored;

		bool timeLimited = marketItem.visibleEndtimeExpression != null && timeLimitedReadouts != null && timeLimitedReadouts.buyButton != null;
		Readouts readouts = timeLimited ? timeLimitedReadouts : unlockedReadouts;
		if (readouts != null)
		{
			if (readouts.titleLabel != null)
			{
				titleLabel = readouts.titleLabel;
			}
			if (readouts.buyButton != null)
			{
				buyButton = readouts.buyButton;
			}
			if (readouts.costLabels != null && readouts.costLabels.Length > 0)
			{
				costLabels = readouts.costLabels;
			}
			if (readouts.costIcons != null && readouts.costIcons.Length > 0)
			{
				costIcons = readouts.costIcons;
			}
		}

		if (titleLabel != null)
		{
			titleLabel.text = (marketItem as ProtoData).GetItemName();
		}

		if (iconContainer != null && !string.IsNullOrEmpty(marketItem.marketIcon))
		{
			_itemIcon = UIHelper.SetIcon(marketItem.marketIcon, iconContainer);
		}

		SetCosts(isStored ? null : ItemManager.Instance.GetDiscountPurchaseCosts(marketItem));

		int level = SVLevelManager.Instance.Level;
		bool buyable = marketItem.IsBuyable(level);
		if (!buyable && lockLabel != null)
		{
			if (!string.IsNullOrEmpty(marketItem.lockedTextOverride))
			{
				lockLabel.text = ZLoc.T2("Dialogs", marketItem.lockedTextOverride);
			}
			else if (marketItem.levelUnlock > level)
			{
				lockLabel.text = ZLoc.T2("Dialogs", "MarketCard_Unlock", new object[] { "levelNum", marketItem.levelUnlock });
			}
		}
		IsLocked = !buyable && !isStored;

		foreach (MarketCardExtra extra in GetComponentsInChildren<MarketCardExtra>(true))
		{
			extra.Setup(this, marketItem);
		}
	}

	/// <summary>
	/// One cost on each cost label, in order; labels past the costs are hidden.
	/// </summary>
	private void SetCosts(KeyValuePair<string, int>[] costs)
	{
		if (costLabels == null)
		{
			return;
		}
		for (int i = 0; i < costLabels.Length; i++)
		{
			GameObject costIcon = costIcons != null && i < costIcons.Length ? costIcons[i] : null;
			if (costs != null && i < costs.Length)
			{
				SetCost(costLabels[i], costs[i].Key, costs[i].Value, costIcon, i);
			}
			else if (costs == null && i == 0)
			{
				SetCost(costLabels[i], string.Empty, 0, null, i);
			}
			else
			{
				SetCost(costLabels[i], null, 0, costIcon, i);
			}
		}
	}

	/// <summary>
	/// Shows the amount and currency icon of a cost; no amount is free, and no cost name blanks the
	/// label.
	/// </summary>
	protected virtual void SetCost(UILabel costLabel, string costName, int costAmount, GameObject costIcon, int index)
	{
		if (costLabel == null)
		{
			return;
		}
		if (costName == null)
		{
			costLabel.text = string.Empty;
			return;
		}
		if (costAmount > 0)
		{
			costLabel.text = ((long)costAmount).formatNumber();
			if (costIcon != null)
			{
				CreateCostIcon(costName, costIcon);
			}
		}
		else
		{
			costLabel.text = ZLoc.T("Dialogs", "FREE");
		}
	}

	/// <summary>
	/// Puts the currency's icon on the cost icon anchor, replacing the one there.
	/// </summary>
	protected void CreateCostIcon(string costName, GameObject costIcon)
	{
		ProtoInventoryItem currency = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(costName) as ProtoInventoryItem;
		if (currency == null || string.IsNullOrEmpty(currency.icon))
		{
			return;
		}
		UISprite sprite = costIcon.GetComponent<UISprite>();
		if (sprite != null)
		{
			UIHelper.SetIcon(currency.icon, sprite);
		}
		else
		{
			UIHelper.SetIcon(currency.icon, costIcon);
		}
	}

	/// <summary>
	/// The market's limit for the item's kind is reached: the card shows it and cannot be bought.
	/// </summary>
	public void SetLimit()
	{
		if (limitOverlay != null)
		{
			limitOverlay.SetActive(true);
		}
		if (lockLabel != null)
		{
			lockLabel.text = ZLoc.T2("Dialogs", "MarketCard_QuotaReached");
		}
		IsLocked = true;
	}

	/// <summary>
	/// The player has the item in storage: the card takes it out for free.
	/// </summary>
	public void SetStored()
	{
		_isStored = true;
		if (storedOverlay != null)
		{
			storedOverlay.SetActive(true);
		}
		SetCosts(null);
		IsLocked = false;
	}

	public void CloseMarket()
	{
		if (market != null)
		{
			market.CloseByGesture();
		}
	}

	/// <summary>
	/// Dragging an unlocked card buys it once: the market closes and the market controller places
	/// the item, charging it when the placement is done.
	/// </summary>
	void OnDrag(Vector2 delta)
	{
		if (_bought || !IsDragEnabled || IsLocked || _item == null)
		{
			return;
		}
		_bought = true;
		MarketCategoryInfo category = market != null ? market.GetMarketCategoryForItem(_item) : null;
		CloseMarket();
		SVGameNotifications.RaiseMarketBuy(ItemId, _item, category != null ? category.categoryId : null);
	}
}
