/*
 * Drives a timed merchant order dialog. Setup stores the merchant id, start timestamp and active
 * duration, then builds up to six offer cells and the reward cells, and fills the level cards and
 * progress bar from the merchant's level data. Update counts the remaining time down each frame
 * and closes the dialog once it runs out. Selling an offer, buying all open offers, extending the
 * timer and skipping each run through callbacks that share the fields Setup fills (_offers,
 * _completeOfferCount, _buyThroughCost, _extendCost). When the last offer is sold or all are
 * bought through, the bar animates toward its new fill before the dialog closes.
 */
using System.Collections.Generic;
using System.Linq;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;
using Wellezo.Core.Util;

/// <summary>
/// This class controls a prop seen in the merchant dialog.
/// There are 6 items that the merchant offers to you,
/// but you also get a character prop and a meter to show how many more items until you level up.
/// </summary>
public class LighthouseMerchantDialog : MonoBehaviour
{
    /// <summary>
    /// Instantiated under ItemGrid once per offer by AddOfferCell.
    /// </summary>
    public GameObject MerchantOfferCellPrefab;
    public GameObject ItemGrid;
    public UILabel TimeLabel;
    public SVLocLabel NextLevelLabel;
    public GameObject RewardPrefab;
    public GameObject RewardGrid;
    /// <summary>
    /// Its value runs from 0 to 1 across all merchant levels, so each level takes 1/maxLevel of the
    /// bar.
    /// </summary>
    public UISlider PowerPinBar;
    /// <summary>
    /// The card at index i stands for level i + 1; UpdateLevel marks it reached once the current
    /// level is above i.
    /// </summary>
    public LighthouseShippingLevelCard[] LevelCards;
    public Animation CharacterAnimation;

    /// <summary>
    /// Used for offer positions 0, 1 and 3; the right prefab is used for positions 2, 4 and 5 and
    /// for both reward cells.
    /// </summary>
    public GameObject leftTooltipPrefab;
    public GameObject rightTooltipPrefab;

    public UILabel BuyThroughCostLabel;

    public static Vector3 DoobersFrom = Vector3.zero;
    
    public GameObject SkipButton;
    public GameObject ExtendButton;
    public GameObject FinishButton;
    public UILabel ExtendDescLabel;
    public UILabel ExtendCostLabel;
    public GameObject ExtendedGroup;
  
    /// <summary>
    /// Raised for each sold offer except the one that completes the whole set.
    /// </summary>
    public delegate void LighthouseMerchantOrderCompleteHandler(LighthouseMerchantDialog merchantDialog);
    public static event LighthouseMerchantOrderCompleteHandler OnLighthouseMerchantOrderComplete;
    /// <summary>
    /// Invokes the static event only when at least one handler is subscribed.
    /// </summary>
    public static void LighthouseMerchantOrderComplete(LighthouseMerchantDialog merchantDialog)
    {
        if (LighthouseMerchantDialog.OnLighthouseMerchantOrderComplete != null)
        {
            LighthouseMerchantDialog.OnLighthouseMerchantOrderComplete(merchantDialog);
        }
    }

    /// <summary>
    /// Raised once, when the sold count reaches the offer count, just before the instance Complete
    /// event.
    /// </summary>
    public delegate void LighthouseMerchantAllOrdersHandler(LighthouseMerchantDialog merchantDialog);
    public static event LighthouseMerchantAllOrdersHandler OnLighthouseMerchantAllOrdersComplete;
    public static void LighthouseMerchantAllOrdersComplete(LighthouseMerchantDialog merchantDialog)
    {
        if (LighthouseMerchantDialog.OnLighthouseMerchantAllOrdersComplete != null)
        {
            LighthouseMerchantDialog.OnLighthouseMerchantAllOrdersComplete(merchantDialog);
        }
    }

    /// <summary>
    /// Complete fires on the last sale or a buy through, Skip after the player confirms skipping,
    /// and Extend after a paid extension.
    /// </summary>
    public event System.Action Complete;
    public event System.Action Skip;
    public event System.Action Extend;

    private string _merchantId;
    /// <summary>
    /// Unix seconds at which the merchant's active window began; a paid extension adds to it, which
    /// moves the closing time later.
    /// </summary>
    private long _merchantTimestamp;
    private int _activeSeconds; //Since restarts may happen, we track the dialog's active duration in seconds

    private MerchantManager _merchantManager;
    /// <summary>
    /// Sum of item costs for offers not yet complete, recomputed by UpdateBuyThroughCost after
    /// Setup and after each sale.
    /// </summary>
    private int _buyThroughCost;
    /// <summary>
    /// Set to zero together with _extendDuration after one extension, so the extend button can't be
    /// shown again.
    /// </summary>
    private int _extendCost;
    private int _extendDuration;

    private List<MerchantOffer> _offers;
    public List<MerchantOffer> Offers
    {
        get {return _offers;}
    }
    /// <summary>
    /// Offers in state "complete"; when it equals _offers.Count, the set is finished.
    /// </summary>
    private int _completeOfferCount;

    /// <summary>
    /// True when a non-idle clip played in the previous frame, so Update knows to queue the looping
    /// idle again.
    /// </summary>
    private bool _nonLoopPlayedLastFrame;

    private const string TrackingName = "lighthouse";

    private void Start()
    {
        // Subscribing here records every confirmed skip and also makes Skip non-null, which
        // OrderSkippedCallback checks before opening its confirm dialog.
        Skip += this.TrackSkipped;
        StatManager.Instance.TrackCount(
            "hud_clicks",
            "dialog",
            "lighthouse_orderboard",
            "view");

        // Disperses the HUD over half a second; OnDialogClosing resets it with the same duration.
        HUDTween.RaiseTween(HUDTweenType.disperse, null, .5f);
        _nonLoopPlayedLastFrame = false;

        if (this.PowerPinBar != null)
        {
            // With 100 steps the slider value snaps to hundredths.
            this.PowerPinBar.numberOfSteps = 100;
        }

        // The first-time flow applies only for a player with no completed orders. It disables
        // tap-outside, points arrows at the sell buttons of open offers, hides the parts of
        // completed cells, and disables the skip and finish colliders, so a sale is the only way
        // forward.
        if (LighthouseMerchantBehavior.IsFtueActive())
        {
            if (LighthouseMerchantBehavior.Instance.TotalOrdersCompleted == 0)
            {
                UIHelper.DisableTapOutside(this.gameObject);
                // Reads cells that already exist under ItemGrid, so it finds any only if Setup ran
                // before Start.
                MerchantOfferCell[] orderCells = this.ItemGrid.GetComponentsInChildren<MerchantOfferCell>();
                foreach (MerchantOfferCell orderCell in orderCells)
                {
                    MerchantOffer orderData = orderCell.data;
                    if (orderData != null)
                    {
                        if (orderData.state != "complete")
                        {
                            if (orderCell.SellButton != null)
                            {
                                BouncyArrow.AttachArrow(orderCell.SellButton.gameObject, BouncyArrow.ArrowDirection.Up, 0f, 0f, BouncyArrow.ArrowStyle.TapXL, 0f, BouncyArrow.ArrowFlipping.None);
                            }
                        }
                        else if (orderData.state == "complete")
                        {
                            if (orderCell.DoneBanner != null)
                            {
                                orderCell.DoneBanner.SetActive(false);
                            }

                            if (orderCell.NormalGroup != null)
                            {
                                orderCell.NormalGroup.SetActive(false);
                            }

                            if (orderCell.WaitGroup != null)
                            {
                                orderCell.WaitGroup.SetActive(false);
                            }

                            if (orderCell.SellButton != null)
                            {
                                orderCell.SellButton.gameObject.SetActive(false);
                            }

                            if (orderCell.BuyThroughSellButton != null)
                            {
                                orderCell.BuyThroughSellButton.gameObject.SetActive(false);
                            }
                            if (orderCell.CompleteEffectEdge != null)
                            {
                                orderCell.CompleteEffectEdge.gameObject.SetActive(false);
                            }
                        }
                    }
                }

                if (this.SkipButton != null)
                {
                    // Disabling the collider blocks taps while the button stays visible.
                    Collider col = this.SkipButton.GetComponent<Collider>();
                    if (col != null)
                    {
                        col.enabled = false;
                    }
                }
                if (this.FinishButton != null)
                {
                    Collider col = this.FinishButton.GetComponent<Collider>();
                    if (col != null)
                    {
                        col.enabled = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds semicolon-terminated lists, so offers (a, 2) and (b, 5) give "a;b;" and "2;5;".
    /// Nothing is sent when there are no offers.
    /// </summary>
    private void TrackSkipped()
    {
        if (Offers == null || Offers.Count == 0)
        {
            return;
        }

        string items = string.Empty;
        string qtys = string.Empty;
        foreach ( MerchantOffer offer in Offers )
        {
            items = items + offer.itemId + ';';
            qtys = qtys + offer.amount + ';';
        }

        StatManager.Instance.TrackCount(
            "game_actions",
            TrackingName,
            "skip",
            items,
            qtys);
    }

    /// <summary>
    /// Records the close and undoes the HUD disperse from Start.
    /// </summary>
    private void OnDialogClosing()
    {
        StatManager.Instance.TrackCount(
            "hud_clicks",
            "dialog",
            "lighthouse_orderboard",
            "close");

        HUDTween.RaiseReset(HUDTweenType.disperse, null, .5f);
    }

    private void Update()
    {
        // For example, with timestamp 1000 and 600 active seconds, at time 1300 the label shows
        // 300 seconds left. At 1600 it shows 0, because the test is strictly greater, and from
        // 1601 the dialog closes.
        long timeDiff = SVTime.CurrentUnix() - _merchantTimestamp;
        if (timeDiff > _activeSeconds)
        {
            SVUIManager.Instance.CloseDialog(this.gameObject);
        }
        else
        {
            TimeLabel.text = SVTime.SecondsAsFormattedString(_activeSeconds - (int)timeDiff, 2, "dhms%");
        }

        if (null != this.CharacterAnimation)
        {
            // When idle starts after a non-idle clip, idle is switched to loop and queued again.
            // Any other playing clip sets the flag for the next frame.
            if (this.CharacterAnimation.IsPlaying("idle_01"))
            {
                if (_nonLoopPlayedLastFrame)
                {
                    this.CharacterAnimation.wrapMode = WrapMode.Loop;
                    this.CharacterAnimation.CrossFadeQueued("idle_01");
                }
                _nonLoopPlayedLastFrame = false;
            }
            else if (this.CharacterAnimation.isPlaying)
            {
                _nonLoopPlayedLastFrame = true;
            }
        }
    }

    /// <summary>
    /// Returns early, with no cells built, if the merchant manager, the merchant or the item
    /// manager is missing. The extend button only appears when both extendCost and extendDuration
    /// are positive.
    /// </summary>
    public void Setup(string merchantId, List<MerchantOffer> offers, long timestamp, int activeSeconds, int extendCost = 0, int extendDuration = 0)
    {
        this._merchantId = merchantId;
        this._merchantTimestamp = timestamp;
        this._activeSeconds = activeSeconds;

        // The last argument is the seconds elapsed since the window began.
        StatManager.Instance.TrackCount(
            "game_actions",
            TrackingName,
            "view_dialog",
            null,
            (SVTime.CurrentUnix() - this._merchantTimestamp).ToString());

        _merchantManager = MerchantManager.Instance;
        if (_merchantManager == null)
        {
            return;
        }

        ProtoMerchant merchant = _merchantManager.GetMerchant(merchantId);
        if (merchant == null)
        {
            return;
        }

        ItemManager itemManager = ItemManager.Instance;
        if (itemManager == null)
        {
            return;
        }

        // Only the first six offers are kept for the six-cell layout.
        if (offers.Count > 6)
        {
            this._offers = offers.Take(6).ToList();
        }
        else
        {
            this._offers = offers;
        }

        if (this.RewardGrid != null && this.RewardPrefab != null)
        {
            // The bonus XP amount for this merchant is stored in the variable named level and
            // given to the first reward cell.
            int level = _merchantManager.GetBonusXPAmount(_merchantId);
            GameObject reward = NGUITools.AddChild(this.RewardGrid, this.RewardPrefab);
            MerchantRewardCell cell = reward.GetComponent<MerchantRewardCell>();
            cell.Setup("xp", level, this.rightTooltipPrefab);

            // The second reward cell shows one unit of the item named by the LHCurrency setting,
            // with a fixed label and icon. It is added only when that item exists in the database.
            string stampCurrency = PelneVexDatabase.GetSetting("LHCurrency").stringValue;
            ProtoInventoryItem proto = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(stampCurrency);
            if (proto != null)
            {
                reward = NGUITools.AddChild(this.RewardGrid, this.RewardPrefab);
                cell = reward.GetComponent<MerchantRewardCell>();
                cell.Setup(stampCurrency, 1, this.rightTooltipPrefab);
                cell.XPLabel.text = ZLoc.T2("Dialogs", "LighthouseShipping-SandDollarPile");
                UIHelper.SetIcon("Sand_Dollar_Crate_icon", cell.Icon, true);
            }
        }

        // UpdateLevel reads _merchantManager and _merchantId, so it must come after they are set
        // above.
        this.UpdateLevel();

        // Counts offers already sold, so a reopened dialog resumes with the right buttons and
        // completion count.
        foreach(MerchantOffer data in offers)
        {
            if (data.state == "complete")
            {
                _completeOfferCount++;
            }
        }

        _extendCost = extendCost;
        _extendDuration = extendDuration;
        // Once any offer is sold, skip is hidden and extend is offered. With none sold, only skip
        // is shown.
        if ( _completeOfferCount > 0 )
        {
            this.SkipButton.SetActive(false);
            if (this.ExtendButton != null)
            {
                this.ExtendButton.SetActive(_extendCost > 0 && _extendDuration > 0);
            }
        }
        else
        {
            if (this.ExtendButton != null)
            {
                this.ExtendButton.SetActive(false);
            }
            this.SkipButton.SetActive(true);
        }

        if (this.ExtendDescLabel != null)
        {
            this.ExtendDescLabel.text = ZLoc.T2("Dialogs", "Wholesaler_ExtendLabel", "duration", SVTime.SecondsAsFormattedString(extendDuration, 2, "dhms%"));
        }
        if (this.ExtendCostLabel != null)
        {
            this.ExtendCostLabel.text = _extendCost.ToStringInvariant();
        }

        // Seconds left in the window; for example, 600 active seconds with 200 elapsed gives 400.
        int created = activeSeconds - (int)(SVTime.CurrentUnix() - this._merchantTimestamp);
        StatManager.Instance.TrackCount(
            "game_actions",
            TrackingName,
            "view_dialog",
            activeSeconds.ToStringInvariant(),
            created.ToStringInvariant(),
            string.Empty);

        //Add the 6 item display cells
        int itemCount = 0;
        foreach(MerchantOffer data in _offers)
        {
            // Because at most six offers are kept, index equals itemCount. Positions 0, 1 and 3
            // get left tooltips.
            int index = itemCount % 6;
            GameObject tooltipOverride = (index < 2 || index == 3) ? this.leftTooltipPrefab : this.rightTooltipPrefab;
            AddOfferCell(data, tooltipOverride);
            itemCount++;
        }

        UpdateBuyThroughCost();

        UIGrid grid = this.ItemGrid.GetComponent<UIGrid>();
        // Repositioning after all cells are added lays them out together.
        grid.Reposition();
    }

    /// <summary>
    /// Refreshes the bar, the level cards and the orders-to-next-level label. A card is reached
    /// when currentLevel is above its index, so level 2 marks cards 0 and 1. Its icon comes from
    /// the level's powerPinItem and is left null when that item is missing.
    /// </summary>
    private void UpdateLevel()
    {
        ProtoMerchant merchant = _merchantManager.GetMerchant(_merchantId);
        if (merchant == null)
        {
            return;
        }
        int currentLevel = LighthouseMerchantBehavior.Instance.merchantLevel;

        if(this.PowerPinBar != null)
        {
            this.UpdatePowerPinProgress();
        }

        if (LevelCards != null)
        {
            for(int i = 0; i < LevelCards.Length; ++i)
            {
                LighthouseShippingLevelCard card = LevelCards[i];

                if (card != null)
                {
                    string icon = null;
                    ProtoMerchantLevel level = merchant.GetLevel(i + 1);
                    if (level != null && !string.IsNullOrEmpty(level.powerPinItem))
                    {
                        ProtoInventoryItem iteminfo = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(level.powerPinItem);
                        if (iteminfo != null)
                        {
                            icon = iteminfo.icon;
                        }
                    }

                    card.Setup((currentLevel > i), icon);
                }
            }
        }

        if (this.NextLevelLabel != null)
        {
            // int.MaxValue means there is no next level. Otherwise the value is treated as a
            // cumulative total: 10 needed with 7 done shows 3.
            int ordersNeeded = merchant.GetOrdersNeededToLevelUp(LighthouseMerchantBehavior.Instance.merchantLevel);
            this.NextLevelLabel.gameObject.SetActive(true);
            if (ordersNeeded < int.MaxValue)
            {
                ordersNeeded -= LighthouseMerchantBehavior.Instance.TotalOrdersCompleted;
                this.NextLevelLabel.Localize("orders", ordersNeeded);
            }
            else
            {
                this.NextLevelLabel.LocKey = "LighthouseShipping_MaxLevel";
                this.NextLevelLabel.Localize();
            }
        }
    }

    /// <summary>
    /// MerchantId is assigned before Setup. The Sold subscription routes the cell's sale to
    /// OfferCellSoldCallback, and a null override keeps the prefab's own tooltip.
    /// </summary>
    public void AddOfferCell(MerchantOffer data = null, GameObject tooltipPrefabOverride = null)
    {
       GameObject cellObject = NGUITools.AddChild(this.ItemGrid, this.MerchantOfferCellPrefab);
       MerchantOfferCell itemCell = cellObject.GetComponent<MerchantOfferCell>();
       itemCell.MerchantId = _merchantId;
       itemCell.Setup(data);
       itemCell.Sold += OfferCellSoldCallback;
       if (tooltipPrefabOverride != null)
       {
           itemCell.TooltipPrefab = tooltipPrefabOverride;
       }
    }

    /// <summary>
    /// Marks the offer complete, stores it at its index in the manager, refreshes the cell and
    /// recomputes the buy-through cost without it. The last sale raises the all-orders event and
    /// Complete, then animates and closes; any earlier sale raises the per-order event instead.
    /// </summary>
    public void OfferCellSoldCallback(MerchantOfferCell mo)
    {
        mo.data.state = "complete";
        MerchantManager.Instance.UpdateOfferData(_merchantId, mo.data.index, mo.data);
        mo.Setup(mo.data);

        UpdateBuyThroughCost();

        StatManager.Instance.TrackCount(
            "game_actions",
            "xp",
            TrackingName,
            mo.data.itemId,
            mo.data.amount.ToString(),
            mo.data.xp.ToString());

        // For example, with six offers and five sold earlier, this sale makes six and finishes the
        // set.
        _completeOfferCount += 1;
        //Check to see if we have all orders completed
        if (_completeOfferCount == _offers.Count)
        {
            LighthouseMerchantDialog.LighthouseMerchantAllOrdersComplete(this);
            this.Complete();
            this.AnimateMeterAndClose();
        }
        else
        {
            LighthouseMerchantDialog.LighthouseMerchantOrderComplete(this);
        }

        StatManager.Instance.TrackCount(
                        "game_actions",
                        TrackingName,
                        "sell_items",
                        TuningManager.Instance.GetTuningValue("LHDifficulty").ToStringInvariant(),
                        mo.data.itemId,
                        mo.data.amount.ToStringInvariant());

        // Celebrate plays once right away and idle is queued after it; Update's flag then switches
        // idle back to looping.
        if (null != this.CharacterAnimation && null != this.CharacterAnimation["celebrate_01"])
        {
            AnimationState state = this.CharacterAnimation["celebrate_01"];
            state.wrapMode = WrapMode.Once;
            this.CharacterAnimation.CrossFadeQueued("celebrate_01", .5f, QueueMode.PlayNow);
            this.CharacterAnimation.CrossFadeQueued("idle_01", .5f, QueueMode.CompleteOthers);
        }

        // After any sale, skip goes away and extend appears if an extension is still available;
        // after one extension the zeroed cost keeps it hidden.
        if (this.SkipButton.activeSelf)
        {
            this.SkipButton.SetActive(false);
        }
        if (this.ExtendButton != null && !this.ExtendButton.activeSelf)
        {
            this.ExtendButton.SetActive(_extendCost > 0 && _extendDuration > 0);            
        }

        if (LighthouseMerchantBehavior.IsFtueActive())
        {
            // Any sale during the first-time flow removes the guiding arrow.
            BouncyArrow.RemoveArrow();
        }
    }

    /// <summary>
    /// Leaves the previous total unchanged when ItemManager is missing. For example, open offers
    /// costing 10, 15 and 5 plus a completed one give 30.
    /// </summary>
    private void UpdateBuyThroughCost()
    {
        ItemManager itemManager = ItemManager.Instance;
        if (itemManager == null)
        {
            return;
        }

        _buyThroughCost = 0;
         
        foreach(MerchantOffer offer in _offers)
        {
            _buyThroughCost += offer.state == "complete" ? 0 : itemManager.GetItemCost(offer.itemId, offer.amount);
        }

        if (this.BuyThroughCostLabel != null)
        {
            this.BuyThroughCostLabel.text = WellezoConvert.ToStringInvariant(_buyThroughCost);
        }
    }

    public SVDialog aboutDialogPrefab;
    /// <summary>
    /// Records the help click, then opens the about dialog only if a prefab is assigned.
    /// </summary>
    private void OpenAboutDialog()
    {
        StatManager.Instance.TrackCount(
            "hud_clicks",
            "dialog",
            "lighthouse_orderboard",
            "help");

        if (aboutDialogPrefab != null)
        {
            SVUIManager.Instance.OpenDialog(aboutDialogPrefab, -1);
        }
    }

    /// <summary>
    /// Confirming closes both the confirm dialog and this dialog, then raises Skip, which also runs
    /// TrackSkipped; cancel has no callback.
    /// </summary>
    private void OrderSkippedCallback()
    {
        if (this.Skip != null)
        {
            SVGenericMultifunctionDialog confirmDialog = SVGenericMultifunctionDialog.OpenLocalized(
                "LighthouseShipping-skip",
                "LighthouseShipping-skip-confirm",
                "ExitGameConfirmButton",
                "ExitGameCancelButton");

            if (confirmDialog != null)
            {
                // Points the hardware back button at the second button, the cancel button.
                confirmDialog.HardwareBackButtonIndex = 1;
                confirmDialog.DismissOnFocusOutside = true;
                confirmDialog.SetButtonCallbacks(
                    delegate
                    {
                        confirmDialog.Close();
                        SVUIManager.Instance.CloseDialog(this.gameObject);
                        this.Skip();
                    },
                    null);
            }

            // stat tracking is done via add'l listener
        }
    }

    /// <summary>
    /// Checks the balance of the currency named by the HardCostCurrency setting against
    /// _extendCost; if it is too low, it raises the need-more-currency notification. After
    /// confirmation it removes the cost and moves the timestamp forward by _extendDuration. For
    /// example, 120 seconds left with a 3600-second extension leaves 3720, as counted by Update.
    /// </summary>
    private void OrderExtendedCallback()
    {
        SVPlayer player = SVPlayer.Instance;
        SVInventory inv = player != null ? player.GetInventory("currency") : null;
        string costCurrency = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
        if (inv.GetCount(costCurrency) >= _extendCost)
        {
            InventoryHelper.ConfirmCurrencyDeduction(costCurrency, _extendCost, inv, "LighthouseMerchantExtend",
                delegate()
                {
                    inv.Remove(costCurrency, _extendCost, "LighthouseMerchantExtend");
                    StatManager.Instance.TrackEconomy(-_extendCost, "key", "outflow", "timer_delay", TrackingName, null, (_merchantTimestamp - SVTime.CurrentUnix()).ToStringInvariant());

                    // Computed before the timestamp moves, so it records the time left before the
                    // extension.
                    int created = _activeSeconds - (int)(SVTime.CurrentUnix() - this._merchantTimestamp);
                    StatManager.Instance.TrackCount(
                        "game_actions",
                        TrackingName,
                        "timer_delay",
                        TuningManager.Instance.GetTuningValue("LHDifficulty").ToStringInvariant(),
                        created.ToStringInvariant(),
                        MerchantManager.GenerateIdAndQuantityString(this._offers, ";", ";"));

                    _merchantTimestamp += _extendDuration;
                    this.ExtendButton.SetActive(false);

                    if (this.ExtendedGroup != null)
                    {
                        this.ExtendedGroup.SetActive(true);
                    }

                    // Zeroing both makes the extension a one-time purchase for this dialog.
                    _extendCost = _extendDuration = 0;
                    this.Extend();

                    string ids = string.Empty;
                    foreach (MerchantOffer order in _offers)
                    {
                        ids += order.id + ";";
                    }

                    StatManager.Instance.TrackCount(
                        "game_actions",
                        TrackingName,
                        "timer_delay",
                        ids,
                        created.ToString());
                });
        }
        else
        {
            TormeVexNotifications.RaiseNeedMorePremiumCurrency("merchant", "lighthouse_extend", _extendCost);
        }
    }

    /// <summary>
    /// Same balance check as extending, but against _buyThroughCost, the total of still-open
    /// offers. After confirmation it removes the cost, records the bonus XP and stamp reward, then
    /// raises Complete and animates the bar before closing.
    /// </summary>
    private void OrderBuyThroughCallback()
    {
        SVPlayer player = SVPlayer.Instance;
        SVInventory inv = player != null ? player.GetInventory("currency") : null;
        string costCurrency = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
        if (inv.GetCount(costCurrency) >= _buyThroughCost)
        {
            InventoryHelper.ConfirmCurrencyDeduction(costCurrency, _buyThroughCost, inv, "WholesalerBuyThrough", delegate()
            {
                inv.Remove(costCurrency, _buyThroughCost, "LighthouseMerchantBuyThrough", "offers- " + MerchantManager.GenerateIdAndQuantityString(_offers, ";", ";"));

                int xpReward = _merchantManager.GetBonusXPAmount(_merchantId);
                string stampReward = _merchantManager.PeekStampReward();
                string offers = MerchantManager.GenerateIdAndQuantityString(_offers, ";", ";");

                StatManager.Instance.TrackCount(
                    "game_actions",
                    TrackingName,
                    "buy_through",
                    TuningManager.Instance.GetTuningValue("LHDifficulty").ToStringInvariant(),
                    stampReward + ";" + xpReward,
                    offers);

                StatManager.Instance.TrackEconomy(
                    -_buyThroughCost,
                    "key",
                    "outflow",
                    "buythrough_resources",
                    TrackingName,
                    TuningManager.Instance.GetTuningValue("LHDifficulty").ToStringInvariant(),
                    offers);

                this.Complete();
                this.AnimateMeterAndClose();

            }, null, false, null);
        }
        else
        {
            TormeVexNotifications.RaiseNeedMorePremiumCurrency("merchant", "lighthouse_buythrough", _buyThroughCost);
        }
    }

    /// <summary>
    /// Closes at once if there is no bar or merchant, or if the player is at max level. Otherwise
    /// it disables the skip and finish colliders so no tap interrupts, and starts the meter
    /// animation toward the new fill.
    /// </summary>
    private void AnimateMeterAndClose()
    {
        if (this.PowerPinBar == null)
        {
            SVUIManager.Instance.CloseDialog(this.gameObject);
            return;
        }

        // Update current level for new values
        ProtoMerchant merchant = _merchantManager.GetMerchant(_merchantId);
        if (merchant == null)
        {
            SVUIManager.Instance.CloseDialog(this.gameObject);
            return;
        }
        int currentLevel = LighthouseMerchantBehavior.Instance.merchantLevel;
        int totalOrdersCompleted = LighthouseMerchantBehavior.Instance.TotalOrdersCompleted;
        int maxLevel = merchant.GetMaxLevel();
        // Each full level adds 1/maxLevel. For example, maxLevel 5 and level 2 give 0.4.
        float target = currentLevel / (float)maxLevel;
        bool maxed = target >= 1f;

        // Add orders completed progress
        if (target < 1f && totalOrdersCompleted > 0)
        {
            float maxRewheelRatio = 1f/maxLevel;
            if (currentLevel > 0)
            {
                // Adds the fraction of the current level's span that is done. For example, a level
                // 2 threshold of 10 orders, 8 more needed and 14 completed give 0.4 + 0.2 × 4/8 =
                // 0.5.
                target += maxRewheelRatio * ((totalOrdersCompleted - merchant.GetLevel(currentLevel).totalOrdersCompleted)/(float)merchant.GetAdditionalOrdersNeededToLevelUp(currentLevel));
            }
            else
            {
                // At level 0 there is no earlier threshold, so all completed orders count toward
                // the first level.
                target += maxRewheelRatio*(totalOrdersCompleted/(float)merchant.GetOrdersNeededToLevelUp(currentLevel));
            }
        }

        if (maxed)
        {
            SVUIManager.Instance.CloseDialog(this.gameObject);
        }
        else
        {
            if (this.SkipButton != null)
            {
                Collider col = this.SkipButton.GetComponent<Collider>();
                if (col != null)
                {
                    col.enabled = false;
                }
            }
            if (this.FinishButton != null)
            {
                Collider col = this.FinishButton.GetComponent<Collider>();
                if (col != null)
                {
                    col.enabled = false;
                }
            }

            StartCoroutine(AnimateMeter(target, currentLevel));
        }
    }

    /// <summary>
    /// Eases the bar from its current value to target over one second with SmoothStep, which clamps
    /// its input so the last frame lands on target. It then plays the current level card's alpha,
    /// position and color tweens in turn, waiting each one's delay plus duration. Finally it
    /// unlocks the card and flips its flags, waits one second and closes the dialog.
    /// </summary>
    private System.Collections.IEnumerator AnimateMeter(float target, int level)
    {
        // Animate bar
        float startTime = Time.timeSinceLevelLoad;
        float time = 0;
        float duration = 1f;
        float startLevel = this.PowerPinBar.value;
        while (time <= duration)
        {
            time = Time.timeSinceLevelLoad - startTime;
            float progess = Mathf.SmoothStep(startLevel, target, time/duration);

            this.PowerPinBar.value = progess;
            yield return null;
        }

        // Show new level
        if (level > 0 && LevelCards != null && LevelCards.Length >= level)
        {
            LighthouseShippingLevelCard card = LevelCards[level - 1];

            // Animate new level appearing
            TweenAlpha step1 = card.GetComponentInChildren<TweenAlpha>();
            float stepdur = 0;
            if (step1 != null)
            {
                step1.enabled = true;
                stepdur = step1.delay + step1.duration;
                yield return new WaitForSeconds(stepdur);
            }
            TweenPosition step2 = card.GetComponentInChildren<TweenPosition>();
            if (step2 != null)
            {
                step2.enabled = true;
                stepdur = step2.delay + step2.duration;
                yield return new WaitForSeconds(stepdur);
            }
            TweenColor step3 = card.GetComponentInChildren<TweenColor>();
            if (step3 != null)
            {
                step3.enabled = true;
                stepdur = step3.delay + step3.duration;
                yield return new WaitForSeconds(stepdur);
            }

            if (card.Locked != null)
            {
                card.Locked.SetActive(false);
            }
            // A UnityEngine.Object in a condition is false when it is null or destroyed.
            if (card.FlagOn)
            {
                card.FlagOn.SetActive(true);
            }
            if (card.FlagOff)
            {
                card.FlagOff.SetActive(false);
            }
        }

        yield return new WaitForSeconds(1f);
        SVUIManager.Instance.CloseDialog(this.gameObject);
        yield break;
    }

    /// <summary>
    /// Uses the same formula as AnimateMeterAndClose but sets the bar directly, so after Setup the
    /// bar sits at current progress and AnimateMeter later eases from there.
    /// </summary>
    private void UpdatePowerPinProgress()
    {
        if (this.PowerPinBar == null)
        {
            return;
        }

        ProtoMerchant merchant = _merchantManager.GetMerchant(_merchantId);
        if (merchant == null)
        {
            return;
        }
        int currentLevel = LighthouseMerchantBehavior.Instance.merchantLevel;
        int totalOrdersCompleted = LighthouseMerchantBehavior.Instance.TotalOrdersCompleted;
        int maxLevel = merchant.GetMaxLevel();
        float progress = currentLevel / (float)maxLevel;
        if (progress < 1f && totalOrdersCompleted > 0)
        {
            float maxRewheelRatio = 1f/maxLevel;
            if (currentLevel > 0)
            {
                progress += maxRewheelRatio * ((totalOrdersCompleted - merchant.GetLevel(currentLevel).totalOrdersCompleted)/(float)merchant.GetAdditionalOrdersNeededToLevelUp(currentLevel));
            }
            else
            {
                progress += maxRewheelRatio*(totalOrdersCompleted/(float)merchant.GetOrdersNeededToLevelUp(currentLevel));
            }
        }
        this.PowerPinBar.value = progress;
    }
}
