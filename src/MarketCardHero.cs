/*
 * Sets up a market card for a hero and runs its purchase flow. SetMarketItem works out the final
 * costs into _purchaseCosts, swaps the cost readouts when hard currency is the only cost, shows
 * the 3D head and the temporary-hero duration, and routes the buy button to OnClickBuyHero. It
 * also writes the lock and quota labels. The buy paths, the confirm dialog, the buy-through dialog
 * and OnBuyStamps, all read _purchaseCosts, so SetMarketItem must run before any click. Every
 * successful path ends in PlaceHero, which spawns the hero, starts an intro quest or focuses the
 * camera. Pressing the card shows a tooltip and releasing it hides it.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class MarketCardHero : MarketCard
{
  /// <summary>
  /// Horizontal offset given to the tooltip after ShowTooltip creates it.
  /// </summary>
  public float toolTipOffset = 0.800f;
  
  public GameObject toolTipContainer;
  /// <summary>
  /// Alternate readouts swapped in by OverrideReadouts when the only cost is the hard currency.
  /// Readouts can hold null, so it is a reference type, and swaps change the card's own readouts.
  /// </summary>
  public MarketCard.Readouts unlockedReadoutsKeyOverride = null;
  public MarketCard.Readouts timedReadoutsKeyOverride = null;
  public GameObject TooltipPrefab;
  public GameObject TooltipPrefabBottomHalf;
  /// <summary>
  /// The tooltip currently shown, or null. HideTooltip hides it and clears it.
  /// </summary>
  private SVTooltip _tooltip;

  public GameObject TempHeroReadout;
  public UILabel TempHeroText;
  public GameObject TempHeroPlacedReadout;
  public UILabel TempHeroPlacedLabel;

  /// <summary>
  /// Temporary-hero duration in seconds, read by the tooltip text. It is only set for temporary
  /// heroes, so otherwise it keeps its last value, which is 0 at start.
  /// </summary>
  private int _duration = 0;
  /// <summary>
  /// Currency id and amount pairs that the buy, deduction and missing-cost paths all use.
  /// </summary>
  private KeyValuePair<string, int>[] _purchaseCosts;

  /// <summary>
  /// For each override slot that is set, hides the base object, points the base slot at the
  /// override and shows it. Cost labels and icons are replaced only together with the buy button,
  /// and only when the override arrays are non-empty.
  /// </summary>
  private void OverrideReadouts(MarketCard.Readouts baseReadouts, MarketCard.Readouts overrideReadouts)
  {
    if (overrideReadouts.titleLabel != null)
    {
      baseReadouts.titleLabel.gameObject.SetActive(false);
      baseReadouts.titleLabel = overrideReadouts.titleLabel;
      baseReadouts.titleLabel.gameObject.SetActive(true);
    }

    if (overrideReadouts.buyButton != null)
    {
      baseReadouts.buyButton.gameObject.SetActive(false);
      baseReadouts.buyButton = overrideReadouts.buyButton;
      baseReadouts.buyButton.gameObject.SetActive(true);
      
      if(overrideReadouts.costLabels != null && overrideReadouts.costLabels.Length > 0)
      {
        baseReadouts.costLabels  = overrideReadouts.costLabels;
      }
      if(overrideReadouts.costIcons != null && overrideReadouts.costIcons.Length > 0)
      {
        baseReadouts.costIcons = overrideReadouts.costIcons;
      }
    }
  }

  /// <summary>
  /// Shows or hides the title and buy button of a readout set, skipping null slots.
  /// </summary>
  private void ToggleEnableReadouts(MarketCard.Readouts readouts, bool enable)
  {
    if (readouts.titleLabel != null)
    {
      readouts.titleLabel.gameObject.SetActive(enable);
    }

    if (readouts.buyButton != null)
    {
      readouts.buyButton.gameObject.SetActive(enable);
    }
  }

  public override void SetMarketItem(IProtoMarketItem marketItem, bool isStored = false)
  {
    _purchaseCosts = ItemManager.Instance.GetDiscountPurchaseCosts(marketItem);
    // The multiplier keeps only the first currency. Example: 1.5 × 7 = 10.5 truncates to 10, and
    // 0.1 × 5 = 0.5 truncates to 0, which Max raises to 1, so the price never drops below 1.
    if (marketItem.purchaseCostAmountMultiplierExpression != null)
    {
      float priceMultiplier = marketItem.purchaseCostAmountMultiplierExpression.EvaluateOrDefault(1f);
      int newCost = (int) (priceMultiplier*_purchaseCosts[0].Value);
      newCost = Mathf.Max(newCost, 1);
      _purchaseCosts = new KeyValuePair<string, int>[] {new KeyValuePair<string, int>(_purchaseCosts[0].Key,newCost)};    
    }
     
    string stamp = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
    // A single hard-currency cost switches to the override readouts; any other cost mix hides the
    // overrides and shows the base ones. This runs before base.SetMarketItem, so the swap is
    // already in place when the base class is called.
    if (_purchaseCosts != null && _purchaseCosts.Length == 1 && _purchaseCosts[0].Key == stamp)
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

    base.SetMarketItem(marketItem);

    if (Item is ProtoHero)
    {
      GameObject visualHead = SVAssetManager.Load<GameObject>((Item as ProtoHero).visualHeadUI);
      if (visualHead != null && HeadContainer != null)
      {
        // Setting transform.parent keeps the world pose, so the prefab's local position, rotation
        // and scale are copied back afterwards.
        GameObject headModel = GameObject.Instantiate(visualHead) as GameObject;
        headModel.transform.parent = HeadContainer.transform;
        headModel.transform.localPosition = visualHead.transform.localPosition;
        headModel.transform.localRotation = visualHead.transform.localRotation;
        headModel.transform.localScale = visualHead.transform.localScale;

        Clipped3DModel clipped = headModel.GetComponentInChildren<Clipped3DModel>();
        if (clipped != null)
        {
          clipped.DrawCallTarget = drawCallTarget;
          // Locked cards draw the head gray.
          clipped.tint = IsLocked ? Color.gray : Color.white;
        }

        // The 3D head replaces the flat item icon.
        if (_itemIcon != null)
          _itemIcon.gameObject.SetActive(false);
      }

      if ((Item as ProtoHero).isTemp)
      {
        TempHeroReadout.SetActive(true);
        // -1 is used when the duration can't be evaluated. The days, hours and minutes arguments
        // each express the whole duration in that unit (integer division), not remainders.
        _duration = (Item as ProtoHero).limitedTimeDuration.EvaluateOrDefault(-1);
        TempHeroText.text = ZLoc.T2("Dialogs", "MarketCardHero_TempHeroDuration", new object[]
        {
          "item", (Item as ProtoHero).GetItemName(),
          "time", _duration.SecondsAsFormattedString(2, "dhms%"),
          "days", _duration/SVTime.SECONDS_PER_DAY,
          "hours", _duration/SVTime.SECONDS_PER_HOUR,
          "minutes", _duration/SVTime.SECONDS_PER_MINUTE
        });
      }
      else
      {
        TempHeroReadout.SetActive(false);
      }
    }

    // Register a BuyHero callback for the buy button
    if(buyButton != null)
    {
      // Reuses or adds a UIButtonMessage so that clicks call OnClickBuyHero on this card.
      UIButtonMessage messager = buyButton.gameObject.GetComponent<UIButtonMessage>();
      if(messager == null)
        messager = buyButton.gameObject.AddComponent<UIButtonMessage>();
      if(messager != null)
      {
        messager.target = gameObject;
        messager.functionName = "OnClickBuyHero";
      }

      Transform background = buyButton.transform.Find("Background");
      Transform background2 = buyButton.transform.Find("Background2");

      bool purchaseOnlyWithStamps = false;
      // Checks the first of the item's listed costs, not the discounted or multiplied list.
      if (marketItem.purchaseCosts[0].Key == (string)PelneVexDatabase.GetSetting("HardCostCurrency"))
        purchaseOnlyWithStamps =  true;

      // Up to two costs that are not hard-currency only use the Background2 layout, with the
      // button moved to x = 137. Every other case uses Background.
      if(_purchaseCosts.Length <= 2 && !purchaseOnlyWithStamps)
      {
        if (background != null)
          background.gameObject.SetActive(false);

        if (background2 != null)
        {
          background2.gameObject.SetActive(true);
          buyButton.transform.localPosition = new Vector3(137, buyButton.transform.localPosition.y, buyButton.transform.localPosition.z);

          // If there is one price, shorten the background and move the cost label and icon
          // along the x coordinate.
          if (_purchaseCosts.Length < 2 )
          {
            UISprite background2Sprite = background2.GetComponent<UISprite>();
            background2Sprite.width = 175;
            background2Sprite.MakePixelPerfect();

            costLabels[0].transform.localPosition = new Vector3(45, costLabels[0].transform.localPosition.y, costLabels[0].transform.localPosition.z);
            costIcons[0].transform.localPosition = new Vector3(110, costIcons[0].transform.localPosition.y, costIcons[0].transform.localPosition.z);
          }
        }
      }
      else
      {
        // Change the background of the buybutton
        if (background != null)
          background.gameObject.SetActive(true);

        if (background2 != null)
          background2.gameObject.SetActive(false);
      }
    }

    if (IsLocked && Item is ProtoHero)
    {
      // The lock reasons below apply only to heroes the player doesn't own yet.
      if (HeroManager.Instance.GetHero(ItemId) == null)
      {
        // cannot place, since house absent/not built
        if (lockLabel != null)
        {
          ProtoHero hero = Item as ProtoHero;
          // houseExists starts true, so a house that is not shown in the market can only lead to
          // the level message.
          bool houseExists = true;
          bool houseUnderConstruction = false;
          
          IProtoMarketItem houseAsPlaceable = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(hero.heroHouse);
          if (houseAsPlaceable != null && houseAsPlaceable.showInMarket)
          {
            // The house counts as existing if any world entity has its proto id. Without an active
            // HeroHouse, it is treated as under construction.
            houseExists = SVEntitiesManager.GetWorldEntitiesByProtoId(hero.heroHouse).Count > 0;
            if (houseExists)
            {
              HeroHouse house = HeroManager.Instance.GetHouse(hero.heroHouse);
              if (house == null || !house.gameObject.activeSelf)
              {
                houseUnderConstruction = true;
              }
            }
          }
          
          // The level requirement takes precedence over the house messages.
          if(SVLevelManager.Instance.Level < Item.levelUnlock)
          {
            lockLabel.text = ZLoc.T2("Dialogs", "MarketCard_Unlock", new object[] { "levelNum", Item.levelUnlock });
          }
          else if (!houseExists || houseUnderConstruction)
          {
            // The cast is reached only when houseAsPlaceable was non-null, since both house flags
            // change only inside that branch.
            string houseName = (houseAsPlaceable as ProtoData).GetItemName();
            if (houseExists)
            {
              lockLabel.text = ZLoc.T2("Dialogs", "MarketCardHero_FinishBuilding", new object[] { "item", houseName });
            }
            else
            {
              lockLabel.text = ZLoc.T2("Dialogs", "MarketCardHero_Build", new object[] { "item", houseName });
            }
          }
        }
      }
    }

    // Hidden by default; shown below only for a placed hero with time left.
    TempHeroPlacedReadout.SetActive(false);
    if (Item.maxInstances > 0)
    {
      int count = SVEntitiesManager.GetWorldEntitiesByProtoId(ItemId).Count;
      // An owned hero counts as one instance even when world entities give a different count. For
      // example, with maxInstances 1 and an owned hero, the quota is reached.
      if (Item is ProtoHero && HeroManager.Instance.GetHero(ItemId) != null)
      {
        count = 1;
      }

      if (quotaLabel != null)
      {
        quotaLabel.Localize("amount", count, "maxAmount", Item.maxInstances);
      }

      // Runs after the lock reasons, so the quota message overwrites them. It also forces IsLocked
      // to true.
      if (count >= Item.maxInstances)
      {
        if (lockLabel != null)
        {
          lockLabel.text = ZLoc.T2("Dialogs", "MarketCard_QuotaReached");
        }

        if (placedOverlay != null)
        {
          if (placedLabel != null)
          {
            HeroBehavior hero = HeroManager.Instance.GetHero(ItemId);
            placedLabel.text = ZLoc.T2("Dialogs", "MarketCardHero_OnYourFarm");
            // The countdown is shown only when the hero has an expiry time that is still in the
            // future.
            if (hero != null && hero.ExpirationTime > 0 && (int)hero.ExpirationTime.SecondsUntil() > 0)
            {
              TempHeroPlacedReadout.SetActive(true);
              TempHeroPlacedLabel.text = ((int) hero.ExpirationTime.SecondsUntil()).SecondsAsFormattedString(2, "dhms%");
            }
          }
          // Update reads this flag to keep the countdown live.
          usePlacedOverlay = true;
        }

        IsLocked = true;
      }
    }
  }

  /// <summary>
  /// Positive amounts are formatted and get an icon. A zero or negative amount shows FREE only for
  /// the first cost, either in freeCostLabel or, without it, in the cost label itself; later
  /// zero-cost labels are hidden. A null cost name clears the text.
  /// </summary>
  protected override void SetCost(UILabel costLabel, string costName, int costAmount, GameObject costIcon, int index)
  {
    if (costLabel != null)
    {
      if (costName != null)
      {
        // The label's parent holds the whole cost entry, so it is activated first.
        costLabel.transform.parent.gameObject.SetActive(true);

        if (costAmount > 0)
        {
          costLabel.text = ((long)costAmount).formatNumber();

          if (costIcon != null)
          {
            CreateCostIcon(costName, costIcon);
          }
        }
        else if (freeCostLabel != null)
        {
          costLabel.text = string.Empty;

          if (index == 0)
          {
            freeCostLabel.gameObject.SetActive(true);
            freeCostLabel.text = ZLoc.T("Dialogs", "FREE");
          }
        }
        else
        {
          // The label just stays FREE or is deactivated
          if (index == 0)
          {
            costLabel.text = ZLoc.T("Dialogs", "FREE");
          }
          else
          {
            costLabel.gameObject.SetActive(false);
          }
        }
      }
      else
      {
        costLabel.text = string.Empty;
      }
    }
  }

  /// <summary>
  /// Refreshes the placed temporary hero's countdown each frame, and switches to the expired text
  /// once no time remains.
  /// </summary>
  private void Update()
  {
    if (usePlacedOverlay && Item is ProtoHero && (Item as ProtoHero).isTemp)
    { // is temp hero
      HeroBehavior hero = HeroManager.Instance.GetHero(ItemId);
      if ( hero != null && hero.ExpirationTime > 0 && placedLabel != null)
      {
        int time = (int)SVTime.SecondsUntil(hero.ExpirationTime);
        if (time > 0)
        {
          TempHeroPlacedLabel.text = time.SecondsAsFormattedString(2, "dhms%");
        }
        else
        {
          TempHeroPlacedLabel.text = ZLoc.T2("Dialogs", "MarketCardHero_TimeExpired");
        }
      }
    }
  }

  /// <summary>
  /// Granted items are placed directly. Otherwise a confirm dialog opens, using the hero's own
  /// prefab when it loads and the default dialog otherwise.
  /// </summary>
  private void OnClickBuyHero()
  {
    HideTooltip();

    if (Item.isGranted)
    {
      PlaceHero();
    }
    else
    {
      PremiumPurchaseConfirm purchaseConfirm;
      ProtoHero hero = PelneVexDatabase.GetDataByTypeAndId<ProtoHero>(ItemId);
      if (!hero.purchaseConfirmPrefab.IsNullOrEmpty())
      {
        SVDialog dialog = SVAssetManager.Load<SVDialog>(hero.purchaseConfirmPrefab);
        purchaseConfirm = dialog != null
          ? SVUIManager.Instance.OpenDialog(dialog)
            .GetComponent<PremiumPurchaseConfirm>()
          : SVUIManager.Instance.OpenCustomDialog<PremiumPurchaseConfirm>();
      }      
      else
      {
        purchaseConfirm = SVUIManager.Instance.OpenCustomDialog<PremiumPurchaseConfirm>();
      }

      if (purchaseConfirm != null)
      {
        // The start-place event is raised before the dialog is set up. The callback always raises
        // the matching place event, passing !confirm as its flag.
        MarketController.RaiseMarketItemStartPlace(ItemId);
        purchaseConfirm.Setup(ItemId, (confirm) =>
        {
          if (confirm)
          {
            SVInventory inventory = SVPlayer.Instance.GetInventory("currency");
            if (InventoryHelper.CheckItems(_purchaseCosts, inventory))
            {
              if (inventory.DeductInventory(_purchaseCosts, "MarketBuyHero-" + ItemId))
              {
                PlaceHero();
              }
              else
              {
                int missingTokens = InventoryHelper.GetRemainingItemsCost(_purchaseCosts, inventory);
                TormeVexNotifications.RaiseNeedMorePremiumCurrency("market", ItemId, missingTokens);
              }
            }
            else if(SoldForKeys()) //item is sold only in stamps
            {
              int missingTokens = InventoryHelper.GetRemainingItemsCost(_purchaseCosts, inventory);
              TormeVexNotifications.RaiseNeedMorePremiumCurrency("market", ItemId, missingTokens);
              // Failure paths set confirm to false so the place event reports the purchase as not
              // completed, including when the buy-through dialog is offered.
              confirm = false;
            }
            else
            {
              PromptBuyStamps();
              confirm = false;
            }
          }

          MarketController.RaiseMarketItemPlaceEvent(ItemId, !confirm);
        });
      }
    }
  }

  /// <summary>
  /// True when every cost is in the hard currency, and also for an empty cost list.
  /// </summary>
  private bool SoldForKeys()
  {
    string stamp = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
    for (int i = 0; i < _purchaseCosts.Length; i++)
    {
      string currency = _purchaseCosts[i].Key;
      if (currency != stamp)
      {
        return false;
      }
    }
    return true;
  }

  /// <summary>
  /// Opens the buy-through dialog, showing the missing amount on its button and naming the hero
  /// with a gendered name token. Confirming calls OnBuyStamps.
  /// </summary>
  private void PromptBuyStamps()
  {
    SVInventory inventory = SVPlayer.Instance.GetInventory("currency");
    int missingTokens = InventoryHelper.GetRemainingItemsCost(_purchaseCosts, inventory);

    ProtoHero hero = Item as ProtoHero;
    ILocalizerToken name = ZLoc.TN(hero.GetItemName(), hero.gender);
    string title = ZLoc.T2("Dialogs", "BuyStamps_Title");
    string body = ZLoc.T2("Dialogs", "BuyStamps_Body", new object[] { "itemName", name });
    
    BuyThroughDialog.Open(title, body, 
      ZLoc.T("App", "BuyEm"), missingTokens.ToStringInvariant(), 
      () => OnBuyStamps());
  }

  private void OnBuyStamps()
  {
    SVInventory currencyInventory = SVPlayer.Instance.GetInventory("currency");
    string hardCostCurrency = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
    string categoryId = "pets";
    // DeductRequirements can exchange hard currency for missing currencies. Each non-hard currency
    // in the audit is tracked as an economy inflow, and the exchanged amount is reported before
    // the hero is placed.
    Action performPurchase = () =>
    {
      
      int exchangedHardCostAmount = 0;
      var currencyAudit = new Dictionary<string, int>();
      if (InventoryHelper.DeductRequirements(_purchaseCosts, currencyInventory,
        ref exchangedHardCostAmount, currencyAudit, "MarketBuyThrough"))
      {
        foreach (var audit in currencyAudit)
        {
          if (audit.Key != hardCostCurrency)
          {
            StatManager.Instance.TrackEconomy(audit.Value, audit.Key, "inflow", "out_of_" + audit.Key + "s",
              categoryId, audit.Key, "free_credit");
          }
        }
        
        MarketController.RaiseMarketCrownBuyout(hardCostCurrency, exchangedHardCostAmount, categoryId, ItemId);
        
        PlaceHero();
      }
      else
      {
        int missingTokens = InventoryHelper.GetRemainingItemsCost(_purchaseCosts, currencyInventory);
        TormeVexNotifications.RaiseNeedMorePremiumCurrency("market", ItemId, missingTokens);
      }
    };
    
    int missingStamps = InventoryHelper.GetRemainingItemsCost(_purchaseCosts, currencyInventory);

    // If stamps are missing and the player holds enough to cover them, a confirmation comes first.
    // In every other case the purchase is tried at once, and on failure it raises the need-more
    // notification.
    if (missingStamps > 0 && currencyInventory.GetCount(hardCostCurrency) >= missingStamps)
    {
      InventoryHelper.ConfirmCurrencyDeduction(hardCostCurrency, missingStamps, currencyInventory, "MarketBuyThrough", () =>
      performPurchase(), null);

    }
    else
    {
      performPurchase();
    }
  }

  /// <summary>
  /// Closes the market first. The market reference is still used afterwards for the category of
  /// paid items.
  /// </summary>
  private void PlaceHero()
  {
    if (market != null)
    {
      market.CloseByGesture();
    }

    // Market is closed first but is used again here for paid items; without a market the
    // category is null.
    if (!Item.isGranted)
    {
      string category = market != null ? market.GetMarketCategoryForItem(Item).categoryId : null;
      SVGameNotifications.RaiseMarketBuyComplete(ItemId, Item,category);
    }

    long itemDuration = -1;
    if (Item is ProtoHero && (Item as ProtoHero).limitedTimeDuration != null)
    {
      itemDuration = (Item as ProtoHero).limitedTimeDuration.EvaluateOrDefault(-1);
    }

    // -1 means no expiry and is passed as is; otherwise the expiry is absolute. Example: a
    // duration of 3600 becomes CurrentUnix() + 3600.
    HeroBehavior newHero = HeroManager.Instance.SpawnAndIntroduceLocalHero(ItemId, itemDuration == -1 ? itemDuration : SVTime.CurrentUnix() + itemDuration);

    string FTUE_Intro = "FTUE_Intro_" + ItemId;
    // Counts purchases of this hero in a per-hero flag.
    InventoryHelper.SetFlag(FTUE_Intro + "_Purchased", InventoryHelper.GetFlag(FTUE_Intro + "_Purchased") + 1);

    // Check if you have to do the quest for the new hero introduction
    ProtoQuest heroIntro = SVQuestManager.Instance.GetQuest(FTUE_Intro);
    // An intro quest takes over when one exists. Otherwise the camera focuses on the new hero's
    // slot in its house.
    if (heroIntro != null)
    {
      SVQuestManager.Instance.StartQuest(heroIntro);
    }
    else
    {
      if (newHero != null)
      {
        HeroHouse heroHouse = HeroManager.Instance.GetHouse((Item as ProtoHero).heroHouse);
        if (heroHouse != null)
        {
          int index = heroHouse.GetLocationIndex(newHero);
          SVRtsCameraController.FocusCameraAt(heroHouse.FarmHand_Positions[index].transform.position);
        }
      }
    }
  }

  void OnDestroy()
  {
    // Keeps a shown tooltip from outliving the card.
    HideTooltip();
  }

  void HideTooltip()
  {
    if (_tooltip != null)
    {
      _tooltip.Hide();
      _tooltip = null;
    }
  }

  void ShowTooltip()
  {
    // Shown only for a hero that is not owned yet, and only when a buy button and tooltip prefab
    // are set.
    if (Item is ProtoHero && HeroManager.Instance.GetHero(ItemId) == null && buyButton != null && TooltipPrefab != null)
    {
      string loca = "MarketCardHero_Tooltip_" + (Item as ProtoHero).id;
      string locstr = ZLoc.T2("Item", loca, new object[]
      {
        "item", (Item as ProtoHero).GetItemName(),
        "time", _duration.SecondsAsFormattedString(2, "dhms%"),
        "days", _duration/SVTime.SECONDS_PER_DAY,
        "hours", _duration/SVTime.SECONDS_PER_HOUR,
        "minutes", _duration/SVTime.SECONDS_PER_MINUTE
      });

      // Falls back to the generic text when the hero-specific key yields an empty string or a
      // string containing the key itself.
      if (string.IsNullOrEmpty(locstr) || locstr.Contains(loca))
      {
        locstr = ZLoc.T2("Dialogs", "MarketCardHero_Tooltip", new object[]
          {
            "item", (Item as ProtoHero).GetItemName(),
            "time", _duration.SecondsAsFormattedString(2, "dhms%"),
            "days", _duration/SVTime.SECONDS_PER_DAY,
            "hours", _duration/SVTime.SECONDS_PER_HOUR,
            "minutes", _duration/SVTime.SECONDS_PER_MINUTE
          });
      }

      GameObject selectedPrefab = TooltipPrefab;
      if (TooltipPrefabBottomHalf != null)
      {
        // A buy button whose world y is below -0.33 uses the bottom-half prefab, when one is set.
        if (buyButton.transform.position.y < -0.33f)
        {
          selectedPrefab = TooltipPrefabBottomHalf;
        }
      }

      _tooltip = SVTooltip.AddTooltip(toolTipContainer, selectedPrefab, locstr);

      //Add forward event script for dragging
      if (_tooltip != null)
      {
        _tooltip.offset = new Vector3(toolTipOffset, 0);
        UIForwardEvents forwardEvent = _tooltip.gameObject.GetComponent<UIForwardEvents>();
        // Forwards drag, press and click from the tooltip to the market's scroll panel, so
        // scrolling still works over the tooltip.
        if (forwardEvent == null && market != null && market.draggablePanel != null)
        {
          forwardEvent = _tooltip.gameObject.AddComponent<UIForwardEvents>();
          forwardEvent.onDrag = true;
          forwardEvent.onPress = true;
          forwardEvent.onClick = true;
          forwardEvent.target = market.draggablePanel.gameObject;
        }
      }
    }
  }

  /// <summary>
  /// The tooltip shows while the card is pressed and hides on release.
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
