/*
 * Drag tool that feeds one inventory item to a critter habitat target. Setup records the feed id
 * and owning cell, sets the icon and label color, and arms a one-time buyout prompt when the cell
 * is empty. When the cell has stock, an interaction sends one item through the interaction
 * delegate and plays a feed animation. When the cell is empty, it opens the out-of-resource dialog
 * instead, whose buy action spends hard currency and then interacts with zero items. Resource
 * change notifications recolor the count label so it shows red while the cell holds nothing.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class CritterHabitatFeedTool : CropToolBase
{
    private string _feedId;
    private CritterHabitatFeedCell _parentCell;
    public AnimalFeedAnim _animalFeedAnimPrefab;
    /// <summary>
    /// Set only in Setup when the cell starts empty, and cleared once the dialog opens, so each
    /// setup offers the buyout dialog at most once.
    /// </summary>
    private bool shouldShowBuyout;
    /// <summary>
    /// Used when the count label has no UILabel child; otherwise Awake replaces it with the label's
    /// own color so UpdateCropLabelColor can restore it.
    /// </summary>
    private Color _defaultLabelColor = Color.black;

    private void Awake()
    {
        UILabel label = CropCount.gameObject.GetComponentInChildren<UILabel>();
        if (null != label)
        {
            _defaultLabelColor = label.color;
        }
    }

    private void Start()
    {
        // Subscribed in Start and removed in OnDestroy so the handler is detached when this
        // component is destroyed.
        TormeVexNotifications.ResourceChanged += HandleResourceChanged;
    }

    private void OnDestroy()
    {
        TormeVexNotifications.ResourceChanged -= HandleResourceChanged;
    }

    public void Setup(string feedId, CritterHabitatFeedCell cell, Transform parent, GameObject targetObject, bool forceHideArrow)
    {
        _feedId = feedId;
        _parentCell = cell;
        ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_feedId);
        if (item != null)
        {
            UIHelper.SetIcon(item.icon, ModelSprite, false);
        }
        // The set holds just the single target object passed in.
        HashSet<GameObject> mapObjects = new HashSet<GameObject>();
        mapObjects.Add(targetObject);
        _Setup(parent, mapObjects, targetObject, forceHideArrow);
        UpdateCropLabelColor(cell.Count);
        if (_parentCell.Count <= 0)
        {
            shouldShowBuyout = true;
        }
    }

    protected override void OnEntityInteraction(IToolInteractDelegate interactDelegate, GameObject targetObject)
    {
        ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_feedId);
        // For an empty cell, the dialog shows on the first try only, and the method returns
        // without interacting even when the dialog is not shown.
        if (_parentCell.Count <= 0)
        {
            if (shouldShowBuyout)
            {
                StatManager.Instance.TrackCount("hud_clicks", "dialog", "critters_feed_OOR", "OOR", _feedId, 1);
                string title = OutOfResourceDialog.GetTitleText(HeroItemExtensions.GetItemNameToken(item, int.MinValue));
                string message = ZLoc.T2("Dialogs", "NeedMoreItems", new object[] { "itemName", HeroItemExtensions.GetItemNameToken(item, int.MinValue) });
                int cost = ItemManager.Instance.GetItemCost(item.id, 1);
                // The buy action is priced at one item from ItemManager, and the decline callback
                // does nothing.
                OutOfResourceDialog.Open(title, message, item.icon, WellezoConvert.ToStringInvariant(OutOfResourceDialog.DEFAULT_AMOUNT), ZLoc.T("App", "BuyEm", null), WellezoConvert.ToStringInvariant(cost), BuyThroughUse(interactDelegate, cost), () => { });
                shouldShowBuyout = false;
                shouldInterruptDrag = true;
            }
            return;
        }
        // The request string is the item id, a colon and the quantity, so an id of hay gives
        // hay:1; the animation and drag interrupt happen only when the delegate accepts it.
        if (item != null && interactDelegate.OnInteract(item.id + ":" + 1))
        {
            if (null != _animalFeedAnimPrefab)
            {
                GameObject animObject = Instantiate(_animalFeedAnimPrefab.gameObject);
                // The animation object is parented under the UI camera and then given the tool
                // sprite and the target's world position.
                animObject.transform.SetParent(UICamera.mainCamera.transform);
                AnimalFeedAnim anim = animObject.GetComponent<AnimalFeedAnim>();
                if (null != anim)
                {
                    anim.Setup(ModelSprite.gameObject, targetObject.transform.position);
                }
            }
            shouldInterruptDrag = true;
        }
    }

    private System.Action BuyThroughUse(IToolInteractDelegate interactDelegate, int buythroughAmount)
    {
        // The returned action is the dialog's buy callback; it looks the item up again when run
        // and asks for confirmation before spending.
        return () =>
        {
            ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_feedId);
            string hardCurrency = GameProtoDatabase.GetHardCostCurrencyName();
            SVInventory inventoryToUse = InventoryHelper.Currency;
            string statsClass = "habitat";
            string statsFamily = item.id;
            System.Action onConfirm = () =>
            {
                // The balance is rechecked inside the confirmation callback, so a shortfall raises
                // the premium currency notice and removes nothing.
                if (inventoryToUse.GetCount(hardCurrency) < buythroughAmount)
                {
                    TormeVexNotifications.RaiseNeedMorePremiumCurrency(statsClass, statsFamily, buythroughAmount, null);
                }
                else
                {
                    inventoryToUse.Remove(hardCurrency, buythroughAmount, statsClass, statsFamily);
                    StatManager.Instance.TrackEconomy(-buythroughAmount, "key", "outflow", "buythrough_resources", statsClass, statsFamily, item.id);
                    // After payment the delegate gets a quantity of 0, so an id of hay gives
                    // hay:0.
                    interactDelegate.OnInteract(item.id + ":0");
                    interactDelegate = null;
                }
            };
            InventoryHelper.ConfirmCurrencyDeduction(hardCurrency, buythroughAmount, inventoryToUse, statsClass, onConfirm, null, false, null);
        };
    }

    private void HandleResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
    {
        if (itemName == _feedId)
        {
            // The label is recolored from the cell's current count, not from the event's amount.
            UpdateCropLabelColor(_parentCell.Count);
        }
    }

    private void UpdateCropLabelColor(int ownedCount)
    {
        UILabel label = CropCount.gameObject.GetComponentInChildren<UILabel>();
        if (null != label)
        {
            // Zero or negative counts turn the label red.
            if (ownedCount < 1)
            {
                label.color = Color.red;
            }
            else
            {
                label.color = _defaultLabelColor;
            }
        }
    }
}
