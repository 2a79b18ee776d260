/*
 * Drag tool that plants one crop on the map objects it passes over. Setup stores the crop and its
 * seed cell, picks the icon, colors the count label, and arms a one-time buyout prompt when no
 * seeds remain. With seeds, each accepted plant request records the target as the last planted
 * stage. Without seeds, the out-of-resource dialog offers a hard currency purchase that plants the
 * crop after payment.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class CropSeedTool : CropToolBase
{
    private ProtoCrop _protoCrop;
    private CropSeedCell _parentCropCell;
    /// <summary>
    /// True only after a Setup with zero seeds, and cleared once the dialog opens, so the dialog
    /// appears at most once per setup.
    /// </summary>
    private bool shouldShowBuyout;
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
        TormeVexNotifications.ResourceChanged += HandleResourceChanged;
    }

    private void OnDestroy()
    {
        TormeVexNotifications.ResourceChanged -= HandleResourceChanged;
    }

    public void Setup(ProtoCrop crop, CropSeedCell cropCell, Transform parent, HashSet<GameObject> mapObjects, GameObject targetObject, bool forceHideArrow)
    {
        _protoCrop = crop;
        _parentCropCell = cropCell;
        // The icon comes from the crop's loot item when the database has it, and from the crop's
        // own icon otherwise.
        ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(crop.lootItem);
        if (item != null)
        {
            UIHelper.SetIcon(item.icon, ModelSprite, false);
        }
        else
        {
            UIHelper.SetIcon(_protoCrop.icon, ModelSprite, true);
        }
        _Setup(parent, mapObjects, targetObject, forceHideArrow);
        UpdateCropLabelColor(_parentCropCell.CropCount);
        if (_parentCropCell.CropCount <= 0)
        {
            shouldShowBuyout = true;
        }
    }

    protected override void OnEntityInteraction(IToolInteractDelegate interactDelegate, GameObject targetObject)
    {
        // For an empty cell, the method returns without planting whether or not the dialog is
        // shown, and it leaves shouldInterruptDrag unchanged.
        if (_parentCropCell.CropCount <= 0)
        {
            if (shouldShowBuyout)
            {
                string title = OutOfResourceDialog.GetTitleText(HeroItemExtensions.GetItemNameToken(_protoCrop, 2));
                string message = ZLoc.T2("Dialogs", "NeedMoreItems", new object[] { "itemName", HeroItemExtensions.GetItemNameToken(_protoCrop, 2) });
                int cost = ItemManager.Instance.GetItemCost(ProtoExtensions.GetItemName(_protoCrop), 1);
                OutOfResourceDialog.Open(title, message, _protoCrop.icon, WellezoConvert.ToStringInvariant(OutOfResourceDialog.DEFAULT_AMOUNT), ZLoc.T("App", "BuyEm", null), WellezoConvert.ToStringInvariant(cost), BuyThroughPlant(interactDelegate, cost), () => { });
                shouldShowBuyout = false;
            }
            return;
        }
        if (interactDelegate.OnInteract(_protoCrop.id))
        {
            // The cast requires the accepting delegate to be a GenericCropStage; any other type
            // throws InvalidCastException.
            CropToolBase.lastPlanted = (GenericCropStage)interactDelegate;
        }
    }

    private System.Action BuyThroughPlant(IToolInteractDelegate interactDelegate, int buythroughAmount)
    {
        // The returned action is the dialog's buy callback, and it reads the hard currency name
        // and the currency inventory when it runs.
        return () =>
        {
            string hardCurrency = GameProtoDatabase.GetHardCostCurrencyName();
            SVInventory inventoryToUse = InventoryHelper.Currency;
            string statsClass = "mill";
            string statsFamily = _protoCrop.id;
            System.Action onConfirm = () =>
            {
                // The balance is checked again after confirmation; a shortfall raises the premium
                // currency notice and plants nothing.
                if (inventoryToUse.GetCount(hardCurrency) < buythroughAmount)
                {
                    TormeVexNotifications.RaiseNeedMorePremiumCurrency(statsClass, statsFamily, buythroughAmount, null);
                }
                else
                {
                    inventoryToUse.Remove(hardCurrency, buythroughAmount, statsClass, statsFamily);
                    StatManager.Instance.TrackEconomy(-buythroughAmount, "key", "outflow", "buythrough_resources", statsClass, statsFamily, _protoCrop.id);
                    // After paying, the crop is planted through the same delegate and recorded as
                    // lastPlanted, the same as a normal plant.
                    if (interactDelegate.OnInteract(_protoCrop.id))
                    {
                        CropToolBase.lastPlanted = (GenericCropStage)interactDelegate;
                    }
                    interactDelegate = null;
                }
            };
            InventoryHelper.ConfirmCurrencyDeduction(hardCurrency, buythroughAmount, inventoryToUse, statsClass, onConfirm, null, false, null);
        };
    }

    private void HandleResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
    {
        // Only changes to the crop's loot item recolor the label, and the color is taken from the
        // cell's count.
        if (itemName == _protoCrop.lootItem)
        {
            UpdateCropLabelColor(_parentCropCell.CropCount);
        }
    }

    private void UpdateCropLabelColor(int count)
    {
        UILabel label = CropCount.gameObject.GetComponentInChildren<UILabel>();
        if (null != label)
        {
            // Only an exact zero turns the label red; any other count, negative ones included,
            // gets the default color.
            if (count == 0)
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
