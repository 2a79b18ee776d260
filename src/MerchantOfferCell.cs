/*
 * Displays one merchant offer of up to three required items, compares the player's stock against
 * each requirement, and lets the player sell, dismiss, pay premium currency to cover a shortfall,
 * or pay to skip a wait timer. Setup must run first: it builds the slot arrays, counts usable
 * slots, stores the offer and, unless the offer is waiting, subscribes to resource changes so
 * every stock change reruns Check and refreshes Checked. Several properties write their value
 * straight into labels when set. Sell removes the items, grants rewards and raises events, then
 * starts an effect coroutine that raises Unveil when it ends. Update runs the wait countdown and
 * its speed-up cost every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wellezo.Core.Util;

public class MerchantOfferCell : SVTouchGridCell
{
	public delegate void MerchantItemDismissHandler(string resourceName);
	public delegate void MerchantItemBuyoutHandler(MerchantOffer offer, string currency, int amount, string merchantName, string resourceName);
	public delegate void MerchantItemSoldHandler(MerchantOffer offerData, string merchantName, string itemId, string itemRequirement);
	
	public static event MerchantItemDismissHandler OnMerchantItemDismiss;
	public static event MerchantItemBuyoutHandler OnMerchantItemBuyout;
	public static event MerchantItemSoldHandler OnMerchantItemSold;
	
	/// <summary>
	/// The static events are shared by every cell; each Raise helper does nothing when no handler
	/// is attached.
	/// </summary>
	public static void RaiseMerchantItemDismiss(string resourceName)
	{
		if (OnMerchantItemDismiss != null)
		{
			OnMerchantItemDismiss(resourceName);
		}
	}

	public static void RaiseMerchantItemBuyout(MerchantOffer offer, string currency, int amount, string merchantName, string resourceName)
	{
		if (OnMerchantItemBuyout != null)
		{
			OnMerchantItemBuyout(offer, currency, amount, merchantName, resourceName);
		}
	}
	
	public static void RaiseMerchantItemSold(MerchantOffer offerData, string merchantName, string itemId, string itemRequirement)
	{
		if (OnMerchantItemSold != null)
		{
			OnMerchantItemSold(offerData, merchantName, itemId, itemRequirement);
		}
	}

	public UISprite Icon1;
	public UISprite Icon2;
	public UISprite Icon3;

	public UILabel InventoryLabel1;
	public UILabel InventoryLabel2;
	public UILabel InventoryLabel3;

	public UILabel InventoryNotEnoughLabel1;
	public UILabel InventoryNotEnoughLabel2;
	public UILabel InventoryNotEnoughLabel3;

	public UILabel RequirementLabel1;
	public UILabel RequirementLabel2;
	public UILabel RequirementLabel3;
	
	/// <summary>
	/// Built in Setup from the three inspector fields of each kind, so index i is slot i.
	/// </summary>
	private UISprite[] Icon;

	private UILabel[] InventoryLabel;

	private UILabel[] InventoryNotEnoughLabel;

	private UILabel[] RequirementLabel;

	/// <summary>
	/// Number of leading slots whose icon and three labels are all assigned; per-slot loops stop at
	/// this count.
	/// </summary>
	private int slotCount;

	public UISprite IconCoin;
	public UISprite IconXP;

    private int[] _theItemInventory;
    private int[] _theItemRequirement;
    private int _theItemOffer;
    private int _itemBonus;
    private int _theItemXP;

	public UILabel XPLabel;
	public UILabel OfferLabel;

	public GameObject DefaultBackground;
	public GameObject FullfilledBackground;

	public GameObject TooltipTarget;
	public GameObject TooltipPrefab;
	private SVTooltip _tooltip;

	public UILabel WaitTimeLabel;

	public SVButtonCallDelegate SellButton;
	public SVButtonCallDelegate BuyThroughSellButton;
	public SVButtonCallDelegate DismissButton;
	public SVButtonCallDelegate BuyThroughButton;
	public UILabel BuyThroughCost;
	public GameObject CompleteCheckmark;
	public GameObject WaitGroup;

	public GameObject NormalGroup;
	public GameObject DoneBanner;
	public GameObject ItemCountBanner;

	public ParticleSystem CompleteEffectEdge;
	public ParticleSystem CompleteEffectCenter;

	public Animation IconAnimation;

	/// <summary>
	/// Null until Setup runs; most methods below read it without checking.
	/// </summary>
	[HideInInspector]
	public string OfferId;
	[HideInInspector]
	public string MerchantId;
	[HideInInspector]
	public MerchantOffer data;
	[HideInInspector]
	public int waitSeconds;

	/// <summary>
	/// Blocks selling, buy-through and icon presses; dismiss checks the global FTUE state instead.
	/// </summary>
	public bool FTUELocked = false;

	/// <summary>
	/// Set when an unveil is scheduled and cleared by UnveilCheck, so each scheduling raises Unveil
	/// once.
	/// </summary>
	private bool havePendingUnveil;
	/// <summary>
	/// Both costs hold these defaults until SetUpBuyThrough or Update recomputes them.
	/// </summary>
	protected int buyThroughCost = 10;
	protected int buyThroughWaitCost = 10;
    private string[] _itemId;
	protected ProtoInventoryItem _item;
	private Animation _animation;

    /// <summary>
    /// For offers that are neither waiting nor complete, each slot shows its count in the
    /// not-enough label when below the requirement, otherwise in the normal label; with requirement
    /// 5, a count of 3 goes to the not-enough label. The requirements must already be set.
    /// </summary>
    private int[] _itemInventory { 
		get { return _theItemInventory; } 
		set { _theItemInventory = value;

			if (data.state == "wait" || data.state == "complete")
			{
				return;
			}

            for (int i = 0; i < Math.Min(_theItemInventory.Length, slotCount); ++i)
            {
                if (InventoryLabel[i] != null && InventoryNotEnoughLabel[i] != null)
                {
                    if (value[i] < _itemRequirement[i])
                    {
                        InventoryNotEnoughLabel[i].text = "" + value[i];
                        InventoryNotEnoughLabel[i].gameObject.SetActive(true);
                        InventoryLabel[i].gameObject.SetActive(false);
                    }
                    else
                    {
                        InventoryLabel[i].text = "" + value[i];
                        InventoryNotEnoughLabel[i].gameObject.SetActive(false);
                        InventoryLabel[i].gameObject.SetActive(true);
                    }
                }
            }
    	} 
    }

    /// <summary>
    /// Writes "/N" into each slot's requirement label, so it reads as "3/5" next to the count.
    /// </summary>
    private int[] _itemRequirement { 
		get { return _theItemRequirement; } 
		set { _theItemRequirement = value;
			for (int i = 0; i < Math.Min(_theItemRequirement.Length, slotCount); ++i)
            {
				if (RequirementLabel[i] != null)
                {
                    RequirementLabel[i].text = "/" + _theItemRequirement[i];
                }
            }
    	} 
    }

    private int _itemOffer
	{
		get { return _theItemOffer; }
		set { _theItemOffer = value;
			if (OfferLabel != null)
			{
				OfferLabel.text = Legacy.Wellezo.Dravalin.ZLocalization.LocaleFormatter.formatNumber(_theItemOffer, "number", false); 
			}
		}
	}

	private int _itemXP
	{
		get { return _theItemXP; }
		set { _theItemXP = value;
			if (XPLabel != null)
			{
				XPLabel.text = "" + _theItemXP;
			}
		}
	}

	private bool _checked = false;
	/// <summary>
	/// True means every slot has enough stock. The value is stored in every state, but the buttons,
	/// backgrounds, checkmark and icon animation only change outside wait and complete, and only
	/// when SellButton is assigned; false swaps the sell button for the buy-through button.
	/// </summary>
	public bool Checked
	{
		get { return _checked; }
		set
		{
			_checked = value;

			if (data.state == "wait" || data.state == "complete")
			{
				return;
			}


			if (SellButton != null)
			{
				if (_checked)
				{
					SellButton.OnActivateMethod = OnSell;
					SellButton.gameObject.SetActive(true);
					if (BuyThroughSellButton != null)
					{
						BuyThroughSellButton.gameObject.SetActive(false);
					}

					DefaultBackground.SetActive(false);
					FullfilledBackground.SetActive(true);

					CompleteCheckmark.SetActive(true);

					if (IconAnimation != null)
					{
						IconAnimation.Play();
					}
				}
				else
				{
					SellButton.gameObject.SetActive(false);

					if (IconAnimation != null)
					{
						IconAnimation.Stop();
					}

					if (BuyThroughSellButton != null)
					{
						BuyThroughSellButton.OnActivateMethod = OnBuyThrough;
						BuyThroughSellButton.gameObject.SetActive(true);
					}

					DefaultBackground.SetActive(true);
					FullfilledBackground.SetActive(false);

					CompleteCheckmark.SetActive(false);
				}
			}
		}
	}


	/// <summary>
	/// Changes only the alpha channel of every UIWidget under the object, keeping each colour's
	/// RGB.
	/// </summary>
	private void SetAlpha(GameObject go, float val)
	{
		UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>();
		if (widgets != null)
		{
			for (int idx = 0, imax = widgets.Length; idx < imax; ++idx)
			{
				UIWidget ww = widgets[idx];
				Color tcol = ww.color;
				tcol.a = val;
				ww.color = tcol;
			}
		}
	}

	/// <summary>
	/// Any press on the cell closes open toasters.
	/// </summary>
	public override void OnPress(bool pressed)
	{
		if (pressed)
		{
			SVToaster.DismissAllToasters();
		}
	}

	public override void OnClick()
	{
	}

	public override void OnHeld()
	{
	}

	private void OnBuyThrough(SVButtonCallDelegate d)
	{
		SetUpBuyThrough(true);
	}

	/// <summary>
	/// Returns without changing buyThroughCost under FTUE or below the minimum level. Otherwise it
	/// prices the missing items and, when asked, tracks a stat and shows the buyout toaster wired
	/// to BuyThroughCallback.
	/// </summary>
	protected virtual void SetUpBuyThrough(bool shouldShowToaster, float percentFullCost = 1.0f)
	{
		// We disallow any buy throughs while the FTUE is active.
		if (FTUELocked)
		{
			return;
		}

		int currentLevel = SVLevelManager.Instance.Level;
		int minimumLevel = (int)PelneVexDatabase.GetSetting("MerchantBuythroughMinLevel");
		if(currentLevel < minimumLevel)
		{
			return;
		}

		SVPlayer player = SVPlayer.Instance;
		SVInventory inventory = player != null ? player.GetInventory("currency") : null;

		Dictionary<string, int> buyThroughRequirements = new Dictionary<string, int>();
		// Keyed by item id, so a repeated id keeps only its last requirement.
		for(int index = 0; index < Math.Min(this.slotCount, _itemId.Length); index++) {
			buyThroughRequirements[_itemId[index]] = _itemRequirement[index];
		}

		// Scales the remaining-items cost, rounds it and never goes below 1: a remaining cost of
		// 37 at full price gives 37, and 0 gives 1.
		this.buyThroughCost = Math.Max(1, UnityEngine.Mathf.RoundToInt(percentFullCost * InventoryHelper.GetRemainingItemsCost(buyThroughRequirements, inventory, 0)));
		string resourceNames = string.Empty;

		// get the string for the resource in this offer for stat tracks
		if (_itemId != null)
		{
			// Every id gets a trailing comma, giving "a,b," for two items.
			foreach (string resource in _itemId)
			{
				resourceNames += resource + ",";
			}
		}

		if (shouldShowToaster)
		{
			StatManager.Instance.TrackCount("game_actions", "merchants", MerchantId, "view_buy_prompt", resourceNames, (data != null ? WellezoConvert.ToStringInvariant(data.amount) : "-1"), 1);

			ToasterHelper.ShowBuyoutToaster(Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T("Dialogs", "Merchant_BuyThrough_Top", null), string.Empty, this.buyThroughCost, BuyThroughCallback, false);
		}
	}

	/// <summary>
	/// Captures the cost before the confirmation prompt, checks funds first and reports a shortfall
	/// under the first item id.
	/// </summary>
	protected void BuyThroughCallback()
	{
		int crownCost = this.buyThroughCost;
		SVPlayer player = SVPlayer.Instance;
        SVInventory inventory = player != null ? player.GetInventory("currency") : null;
		string costCurrency = (string) PelneVexDatabase.GetSetting("HardCostCurrency");

		// if the players does not have the sufficient funds, early out
                if(inventory.GetCount(costCurrency) < this.buyThroughCost) 
                {
                    TormeVexNotifications.RaiseNeedMorePremiumCurrency("merchant", this._itemId[0], this.buyThroughCost);
                    return;
                }

		/*
		 * Adding spend confirmation prompt for gifted items merchant buythroughs
		 */
		InventoryHelper.ConfirmCurrencyDeduction(costCurrency, this.buyThroughCost, inventory, "MerchantOfferBuyThrough", () =>
		                                         {

			string resourceNames = string.Empty;

			// The confirmation callback charges the currency, removes the stock the player holds
			// for each slot up to its requirement, then sells as a buy-through. Sell then skips
			// removing the full requirement.
			inventory.Remove(costCurrency, crownCost, "MerchantOfferBuyThrough", ("merchant id- " + this.MerchantId));

			// loop through all items in the offer
			for (int index = 0; index < Math.Min(this.slotCount, _itemId.Length); index++)
			{
				// get the amounf of items filled in the offer
				int amountFilled = data.amount - this._itemInventory[index];
				
				// append the resource name and amount to be sent for stats
				string tempAppend = resourceNames;
				// Appends one "id,filled/amount;" entry per slot for stats and the buyout event.
				resourceNames = tempAppend + this._itemId[index] + "," + amountFilled + "/" + data.amount + ";";
				// Removes only up to the requirement, using the counts from the last Check:
				// holding 8 of a required 5 removes 5, holding 3 removes 3.
				inventory.Remove(this._itemId[index], Math.Min(this._itemInventory[index], this._itemRequirement[index]), "MerchantOfferBuyThrough", ("merchant id- " + this.MerchantId + ". Resource- " + resourceNames));
			}
			RaiseMerchantItemBuyout(data, (string)PelneVexDatabase.GetSetting("HardCostCurrency"), this.buyThroughCost, this.MerchantId, resourceNames);

			// Passing true skips the Checked gate and the full removal in Sell.
			this.Sell(true);
		} );
	}

    /// <summary>
    /// The slot icon is shown in any case, but the sprite, pixel-perfect size, 0.75 scale and press
    /// handler on the icon's parent are applied only when an atlas holds the sprite.
    /// </summary>
    private void SetItemIcon(string spriteName, int slotNumber = 0)
    {
		if (Icon[slotNumber] == null)
		{
			return;
		}

		Icon[slotNumber].gameObject.SetActive(true);
		
		UIAtlas atlas = SVUIManager.Instance.GetAtlasForSpriteName(spriteName);
		
		if (atlas != null)
		{
			Icon[slotNumber].atlas = atlas;
			Icon[slotNumber].spriteName = spriteName;
			Icon[slotNumber].MakePixelPerfect();
			Icon[slotNumber].transform.localScale *= 0.75f;
			
			UIEventListener.Get(Icon[slotNumber].cachedTransform.parent.gameObject).onPress += IconPressCallback;
		}

    }

	/// <summary>
	/// A null inventory name counts as the currency inventory. Only ids in this offer trigger a
	/// recount and a silent cost update.
	/// </summary>
	private void ResourceChangedCallback(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		if(inventoryName != null && inventoryName != "currency")
		{
			return;
		}

        if (!_itemId.Contains(itemName))
        {
			return;
		}

		Check();
			
		SetUpBuyThrough(false);
	}

	/// <summary>
	/// With no player every count is 0, so Checked becomes false; with zero slots the loop never
	/// runs and Checked becomes true. Counts are written before Checked so the labels and the
	/// buttons agree.
	/// </summary>
	private void Check()
	{
		SVPlayer player = SVPlayer.Instance;
		SVInventory inventory = player != null ? player.GetInventory("currency") : null;

		bool result = true;

        int count = Math.Min(slotCount, Math.Min(_itemId.Length, _itemRequirement.Length));
        int[] numItems = new int[count];

        for (int i = 0; i < count; ++i)
        {
			numItems[i] = inventory != null ? inventory.GetCount(_itemId[i]) : 0;
			result = result && (numItems[i] >= _itemRequirement[i]);
        }

		_itemInventory = numItems;
		Checked = result;
	}

	/// <summary>
	/// Wait-state offers leave Setup early, before the resource subscription and the icon loading.
	/// </summary>
	public virtual void Setup(MerchantOffer mo, bool isDismiss = true)
	{
		Icon = new UISprite[] { Icon1, Icon2, Icon3 };
		InventoryLabel = new UILabel[] { InventoryLabel1, InventoryLabel2, InventoryLabel3 };
		InventoryNotEnoughLabel = new UILabel[] { InventoryNotEnoughLabel1, InventoryNotEnoughLabel2, InventoryNotEnoughLabel3 };
		RequirementLabel = new UILabel[] { RequirementLabel1, RequirementLabel2, RequirementLabel3 };

		// Stops at the first slot missing a widget: with Icon3 unassigned, slotCount is 2.
		slotCount = 3;

		for (int i = 0; i < 3; ++i)
		{
			if (Icon[i] == null 
				|| InventoryLabel[i] == null 
				|| InventoryNotEnoughLabel[i] == null
				|| RequirementLabel[i] == null)
			{
				slotCount = i;
				break;
			}
		}

		data = mo;
		OfferId = mo.id;

		// Ids and requirements cover every offer item, even beyond slotCount.
		_itemId = new string[mo.items.Length];
		int[] req = new int[mo.items.Length];
		for (int i = 0; i < mo.items.Length; ++i)
		{
			_itemId[i] = mo.items[i].itemId;
			req[i] = mo.items[i].amount;
		}
		// Assigned through the property so the labels update; this must come before Check, which
		// compares against it.
		_itemRequirement = req;
		// The displayed offer includes the bonus; the bonus is also kept on its own for sale
		// logging.
		_itemOffer = mo.coinPrice + mo.bonus;
		_itemBonus = mo.bonus;
		_itemXP = mo.xp + mo.xpBonus;

		// A reused cell drops the tooltip left by its previous offer.
		if (_tooltip != null)
		{
			UnityEngine.Object.Destroy(_tooltip.gameObject);
			_tooltip = null;
		}

		if (DismissButton != null)
		{
			if (isDismiss == true)
			{
				DismissButton.OnActivateMethod = OnDismiss;
				DismissButton.gameObject.SetActive(true);
			}
			else
			{
				DismissButton.gameObject.SetActive(false);
			}
		}

		// Shows the wait group at full alpha and the speed-up button. Because data is already set,
		// Checked = false only stores the value here.
		if (mo.state == "wait")
		{
			Checked = false;
			WaitGroup.SetActive(true);

			FadeGroup fadeGroup = WaitGroup.GetComponent<FadeGroup>();
			if (fadeGroup != null)
            {
                fadeGroup.AnimatedAlpha = 1.0f;
            }

            NormalGroup.SetActive(false);
			SellButton.gameObject.SetActive(false);

			if (BuyThroughSellButton != null)
			{
				BuyThroughSellButton.gameObject.SetActive(false);
			}

			DefaultBackground.SetActive(true);
			FullfilledBackground.SetActive(false);
			CompleteCheckmark.SetActive(false);
			BuyThroughButton.gameObject.SetActive(true);
			BuyThroughButton.OnActivateMethod = OnBuyThroughWait;
			BuyThroughButton.gameObject.GetComponent<UIButton>().isEnabled = true;

			return;
		}

		// Engine.Notifications.ResourceChanged
		TormeVexNotifications.ResourceChanged += ResourceChangedCallback;

		ItemManager itemManager = ItemManager.Instance;
		for (int i = 0; i < _itemId.Length; ++i)
        {
			// An unknown item stops Setup here, leaving the rest of the cell unconfigured.
			_item = itemManager.GetItem(mo.items[i].itemId);
			if (_item == null)
			{
				return;
			}
			
			SetItemIcon(_item.Icon, i);
        }

		// As in the wait branch, Checked = false changes no widgets here because the setter
		// returns for complete offers.
		if (mo.state == "complete")
		{
			Checked = false;
			SetWidgetsOnComplete();

			WaitGroup.SetActive(false);

			DefaultBackground.SetActive(false);
			FullfilledBackground.SetActive(true);
			CompleteCheckmark.SetActive(true);
			BuyThroughButton.gameObject.SetActive(false);
		}
		else
		{
			BuyThroughButton.gameObject.SetActive(false);
			SellButton.gameObject.SetActive(true);

			for (int i = 0; i < slotCount; ++i)
			{
				RequirementLabel[i].gameObject.SetActive(true);
			}

			OfferLabel.gameObject.SetActive(true);
			XPLabel.gameObject.SetActive(true);

			IconCoin.gameObject.SetActive(true);
			IconXP.gameObject.SetActive(true);

			WaitGroup.SetActive(false);
			NormalGroup.SetActive(true);
			DoneBanner.SetActive(false);

			if (ItemCountBanner != null)
			{
				ItemCountBanner.SetActive(true);
			}

			// Fills the counts and Checked, which picks between the sell and buy-through buttons.
			Check();

			// The delegate is added only once per icon; tapping an icon then attempts a sale.
			for (int i = 0; i < slotCount; ++i)
			{
				if (Icon[i].GetComponent<SVButtonCallDelegate>() == null)
				{
					Icon[i].gameObject.AddComponent<SVButtonCallDelegate>().OnActivateMethod = IconClickCallback;
				}
			}
		}
	}

	/// <summary>
	/// Hides the per-slot labels, both sell buttons and dismiss, and shows the done banner.
	/// </summary>
	private void SetWidgetsOnComplete()
	{
		for (int i = 0; i < slotCount; ++i)
        {
			InventoryLabel[i].gameObject.SetActive(false);
			InventoryNotEnoughLabel[i].gameObject.SetActive(false);
			RequirementLabel[i].gameObject.SetActive(false);
		}

		SellButton.gameObject.SetActive(false);

		if (BuyThroughSellButton != null)
		{
			BuyThroughSellButton.gameObject.SetActive(false);
		}

		DoneBanner.SetActive(true);

		if (ItemCountBanner != null)
		{
			ItemCountBanner.SetActive(false);
		}

		if (DismissButton != null)
		{
			DismissButton.gameObject.SetActive(false);
		}
	}

	private void OnSell(SVButtonCallDelegate d)
	{
		// We disallow any trades while the FTUE is active.
		if (FTUELocked)
		{
			return;
		}

		Sell();
	}

	/// <summary>
	/// Raises the instance Dismiss event before the static one, which reports only the first item
	/// id.
	/// </summary>
	private void OnDismiss(SVButtonCallDelegate d)
	{
		// We disallow any dismisses while the FTUE is active.
		if (FTUEManager.IsFTUEActive())
		{
			return;
		}
		
		Dismiss(this);
		RaiseMerchantItemDismiss(_itemId[0]);
	}

	/// <summary>
	/// Acts only on waiting offers. The cost is the one Update last computed, captured before the
	/// prompt.
	/// </summary>
	public void OnBuyThroughWait(SVButtonCallDelegate d)
	{

		if (data != null && data.state == "wait")
		{
			int crownCost = this.buyThroughWaitCost;
			SVPlayer player = SVPlayer.Instance;
            SVInventory inventory = player.GetInventory("currency");
			string costCurrency = (string) PelneVexDatabase.GetSetting("HardCostCurrency");

			// if the players does not have the sufficient funds, early out
			if(inventory.GetCount(costCurrency) < buyThroughWaitCost) 
			{
				TormeVexNotifications.RaiseNeedMorePremiumCurrency("merchant", "speedup_offer_timer", this.buyThroughWaitCost);
				return;
			}

			/*
			 * Adding spend confirmation prompt for gifted items speeding up merchant wait offers
			 */
			InventoryHelper.ConfirmCurrencyDeduction(costCurrency, this.buyThroughWaitCost, inventory, "MerchantOfferWaitBuyThrough", () => {
				// The remaining seconds go only to the stats; the merchant id picks the category.
				long waitTime = SVTime.CurrentUnix() - data.dismissTime;
				int instantFinishTimeRemaining = waitSeconds - (int)waitTime;

				StatManager.Instance.TrackEconomy(-this.buyThroughWaitCost, costCurrency, "outflow", "speedup", MerchantId == "DragonMerchant_01" ? "wholesaler" : "merchants", MerchantId, WellezoConvert.ToStringInvariant(instantFinishTimeRemaining));
				StatManager.Instance.TrackCount("game_actions", MerchantId, "speedup", WellezoConvert.ToStringInvariant(instantFinishTimeRemaining), 1);

				inventory.Remove(costCurrency, crownCost, "MerchantOfferWaitBuyThrough", ("merchant id- " + this.MerchantId));
				// The fade coroutine raises Unveil when it ends.
				StartCoroutineWithUnveil(PlayWaitCompleteFade());
			} );

		}
	}

	/// <summary>
	/// Waits for the full clip before raising Unveil.
	/// </summary>
	protected IEnumerator PlayWaitCompleteFade()
	{
		_animation.Play("MerchantWaitComplete");

		yield return new WaitForSeconds(_animation.GetClip("MerchantWaitComplete").length);

		UnveilCheck();
	}

	protected void StartCoroutineWithUnveil(IEnumerator cr)
	{
		havePendingUnveil = true;
		StartCoroutine(cr);
	}

	/// <summary>
	/// Update calls this every frame while the offer state is "unveiling", so Unveil is raised each
	/// of those frames.
	/// </summary>
	public void UnveilNow()
	{
		havePendingUnveil = true;
		UnveilCheck();
	}

	public void UnveilCheck()
	{
		if (havePendingUnveil)
		{
			havePendingUnveil = false;
			if (Unveil != null)
			{
				Unveil(this);
			}
		}
	}

	/// <summary>
	/// Re-enabling the cell does not subscribe again; only Setup does.
	/// </summary>
	private void OnDisable()
	{
		// Engine.Notifications.ResourceChanged
		TormeVexNotifications.ResourceChanged -= ResourceChangedCallback;
	}

	/// <summary>
	/// Starts the cell at the beginning of its animation, with the particle effects stopped until a
	/// sale.
	/// </summary>
	private void Start()
	{
		_animation = this.GetComponent<Animation>();
		_animation.Stop();
		_animation.Rewind();

		if (CompleteEffectEdge != null)
		{
			CompleteEffectEdge.Stop();
		}
		if (CompleteEffectCenter != null)
		{
			CompleteEffectCenter.Stop();
		}
	}

	public virtual void Update()
	{
		if (data != null)
		{
			if (data.state == "unveiling")
			{
				UnveilNow();
			}
			else if (data.state == "wait")
			{
				// With waitSeconds 3600 and a dismissal 600 seconds ago, 3000 remain; the value
				// goes below zero once the wait has passed and is used unchanged.
				long waitTime = SVTime.CurrentUnix() - data.dismissTime;
				// The value is in seconds: waitSeconds minus the Unix seconds
				// elapsed since the dismiss.
				int secondsRemaining = waitSeconds - (int)waitTime;

				WaitTimeLabel.text = SVTime.SecondsAsFormattedString(secondsRemaining, 2, "dhms%");

				// The speed-up cost is recomputed every frame from the time left.
				buyThroughWaitCost = SVFastFinish.GetFastFinishCost(secondsRemaining);
				BuyThroughCost.text = "" + this.buyThroughWaitCost;
			}

		}
	}

	/// <summary>
	/// Finds which slot icon is the pressed object's first child (-1 if none) and shows that item's
	/// name and hint as a tooltip, anchored to TooltipTarget when one is set. Releasing the press
	/// does nothing here.
	/// </summary>
	public void IconPressCallback(GameObject go, bool state)
	{
		// We disallow any trades while the FTUE is active.
		if (FTUELocked)
		{
			return;
		}

		if (state)
		{
			if (go.transform.childCount > 0)
			{
				UISprite buttonIcon = go.transform.GetChild(0).GetComponent<UISprite>();

				int shine = 0;
				for(; shine < Icon.Length; ++shine)
				{
					if(Icon[shine] == buttonIcon)
					{
						break;
					}
				}
				
				if(shine == Icon.Length)
				{
					shine = -1;
				}

				if(shine >= 0 && shine < _itemId.Length)
				{
					ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_itemId[shine]);
					if (item != null)
					{
						var desc = item.GetItemName() + "\n" + item.GetHintText();


                        if (TooltipTarget == null)
						{
							_tooltip = SVTooltip.AddTooltip(go, TooltipPrefab, desc);
						}
						else
						{
							_tooltip = SVTooltip.AddTooltip(TooltipTarget, TooltipPrefab, desc);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Sell still refuses unless every requirement is met.
	/// </summary>
	public void IconClickCallback(SVButtonCallDelegate d)
	{
		// We disallow any trades while the FTUE is active.
		if (FTUELocked)
		{
			return;
		}
		Sell();
	}

	public void Sell(bool isBuyThrough = false)
	{
		/*
		 * Handling for destroy
		 */
        if (this == null || this.gameObject == null || this.transform == null)
        {
			return;
        }

		/*
		 * Prevent Exploits and Garbage in
		 */
		if(!isBuyThrough 
           && !this.Checked)

		{
			return;
		}

		// A completed offer cannot be sold twice.
		if (data != null && data.state == "complete")
		{
			return;
		}

		string itemIds = string.Empty;

		// Joins the ids and the requirements with commas, giving "a,b" and "5,3".
		for (int i = 0; i < _itemId.Length; ++i)
		{
			if (i != 0)
			{
				itemIds += "," + this._itemId[i];
			}
			else
			{
				itemIds = this._itemId[i];
			}

		}

		string itemRequirements = string.Empty;

		for (int i = 0; i < _itemRequirement.Length; ++i)
		{
			if (i != 0)
			{
				itemRequirements += "," + this._itemRequirement[i];
			}
			else
			{
				itemRequirements = WellezoConvert.ToStringInvariant(this._itemRequirement[i]);
			}

		}

		// Raised before any stock is removed.
		RaiseMerchantItemSold(data, MerchantId, itemIds, itemRequirements);

		/*
		 * Normal Transaction - Items are at this location
		 */
		SVPlayer player = SVPlayer.Instance;
        SVInventory inventory = player != null ? player.GetInventory("currency") : null;

		int itemRequirementAmountSold = 0;

		// Buy-throughs skip removal because their callback already took the held stock; the total
		// counts requirements either way: 5 + 3 = 8.
		for (int i = 0; i < Math.Min(_itemId.Length, _itemRequirement.Length); ++i)
		{
			if (isBuyThrough == false)
			{
				inventory.Remove(this._itemId[i], this._itemRequirement[i], "MerchantOfferCell.Sell", "merchant id- " + MerchantId);
			}
			itemRequirementAmountSold += this._itemRequirement[i];
		}

		// Offers with several items are reported as "pairing" with the first requirement.
		string itemType = (this._itemId.Length > 1) ? "pairing" : this._itemId[0];
		
		SVGameNotifications.RaiseMarketSell(itemType, this._itemRequirement[0], MerchantId);
		
		int coinAmount = _itemOffer;
		
		Vector3 coinIconPosition = IconCoin != null ? IconCoin.transform.position : this.transform.position;
		Vector3 xpIconPosition = IconXP != null ? IconXP.transform.position : this.transform.position;

		// Each reward takes the next index: XP 0, the mastery bonus 1 when present, then coins.
		int doozerCount = 0;

		UIHelper.DooberReward("xp", _itemXP, xpIconPosition + new Vector3(0, 0, -1), doozerCount++);

		// player claims Mastery bonus here
		int masteryBonus = MasteryManager.CalculateBonusCoins(data);
		if (masteryBonus > 0)
		{
			UIHelper.DooberReward((string)PelneVexDatabase.GetSetting("SoftCostCurrencyBonus"), masteryBonus, coinIconPosition + new Vector3(0, 0, -1), doozerCount++);
		}
		
		UIHelper.DooberReward((string)PelneVexDatabase.GetSetting("SoftCostCurrency"), coinAmount, coinIconPosition + new Vector3(0, 0, -1), doozerCount++);

		// The flags count coins including the mastery bonus: an offer of 100 with a bonus of 20
		// shows 100 and 20 and records 120.
		coinAmount += masteryBonus;


		string merchantHidToken = "Merchants";
		if (MerchantId == "WholeSaler_01")
		{
			merchantHidToken = "EagleEyeEddie";
		}

		// Multi-item offers add "Bundle" to the flag names, such as "earnedAtMerchantsBundle".
		string itemRequirementPairing = Math.Min(_itemId.Length, _itemRequirement.Length) > 1 ? "Bundle" : string.Empty;

		InventoryHelper.Flags.Add("earnedAt" + merchantHidToken + itemRequirementPairing, coinAmount, "Achievements", false, "Flag", true);
		InventoryHelper.Flags.Add("salesAt" + merchantHidToken + itemRequirementPairing, 1, "Achievements", false, "Flag", true);
		InventoryHelper.Flags.Add("soldAt" + merchantHidToken + itemRequirementPairing, itemRequirementAmountSold, "Achievements", false, "Flag", true);

		for (int i = 0; i < Math.Min(_itemId.Length, _itemRequirement.Length); ++i)
		{
			InventoryHelper.Flags.Add("soldAt" + merchantHidToken + this._itemId[i], this._itemRequirement[i], "Achievements", false, "Flag", true);
		}


		MerchantManager merchantManager = MerchantManager.Instance;
		// Only the first item is logged for the ten-minute sale count.
		merchantManager.LogSale10m(_itemId[0], _itemRequirement[0]);

		if (_itemBonus > 0)
		{
			merchantManager.LogSale1d("special" + merchantHidToken, 1);
		}

		// Recounts after the removal, then switches the cell to its done layout before raising
		// Sold.
		Check();
		SetWidgetsOnComplete();

		Sold(this);

		StartCoroutineWithUnveil(PlaySellEffects());
	}

	/// <summary>
	/// Plays the particles, waits one second, plays the sell clip, waits for its length, then
	/// raises Unveil.
	/// </summary>
	private IEnumerator PlaySellEffects()
	{
		if (CompleteEffectEdge != null)
		{
			CompleteEffectEdge.Play();
		}
		if (CompleteEffectCenter != null)
		{
			CompleteEffectCenter.Play();
		}

		yield return new WaitForSeconds(1.0f);

		_animation.Play("MerchantSellComplete");

 	    yield return new WaitForSeconds(_animation.GetClip("MerchantSellComplete").length);

		UnveilCheck();
	}

	private void OnDestroy()
	{
		SVToaster.DismissAllToasters();
		// Engine.Notifications.ResourceChanged
		TormeVexNotifications.ResourceChanged -= ResourceChangedCallback;
	}

	/// <summary>
	/// Dismiss is raised by OnDismiss, Sold by Sell, and Unveil by UnveilCheck.
	/// </summary>
	public event Action<MerchantOfferCell> Dismiss;
	public event Action<MerchantOfferCell> Sold;
	public event Action<MerchantOfferCell> Unveil;
}
