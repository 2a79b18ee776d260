/*
 * Fills a crafting cell with an item's icon, lock icon, drop-multiplier badges and an alert badge.
 * Setup subscribes the cell to CraftingDialog.OnCraftingCellSelected. When this cell's item is
 * selected, the handler hides the alert badge and unsubscribes.
 */
using System.Collections.Generic;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class CraftingCell : MonoBehaviour
{
    public UISprite Icon = null;
    public GameObject LockIcon = null;
    public string ItemId;
    public GameObject WRRBoost;
    public GameObject WRRBoostx2;
    public GameObject WRRBoostx3;
    public GameObject WRRBoostx4;
    public GameObject WRRBoostxx;
    public UILabel WRRBoostxxLabel;
    public GameObject alertBadge;

    public void Show(bool visible)
    {
        // Visible cells are fully opaque; hidden ones are dimmed to 0.25 alpha, not removed.
        FadeGroup.SetAlpha(Icon, (visible ? 1 : 0.25f));
    }

    public void Setup(ProtoInventoryItem item, bool showBadge)
    {
        ItemId = item.id;
        UIHelper.SetIcon(item.Icon, Icon);
        // An item is locked when either the lock flag or the expression lock is set.
        bool locked = item.locked() || item.expressionLocked();
        if (LockIcon != null)
        {
            LockIcon.SetActive(locked);
        }

        Dictionary<Boost, int> boostBreakdown = new Dictionary<Boost, int>();
        // The multiplier starts from a base of 1, so with no boost it stays 1 and no badge shows.
        int multiplier = BoostManager.ApplyBoostOverrideBreakdown(null, 1, BoostModifierType.LootTableGroup_DropMultiplier,
             boostBreakdown, item.craftingLoot, "Weekly_Challenge_Points");

        int boostAmount = multiplier;

        // Example: 3 turns on WRRBoost and WRRBoostx3. 6 turns on WRRBoost and WRRBoostxx, whose
        // label shows 6.
        WRRBoost.SetActive(boostAmount > 1);
        WRRBoostx2.SetActive(boostAmount == 2);
        WRRBoostx3.SetActive(boostAmount == 3);
        WRRBoostx4.SetActive(boostAmount == 4);
        // WRRBoostxx is optional, but the first four boost objects are used without null checks.
        if (WRRBoostxx != null)
        {
            WRRBoostxx.SetActive(boostAmount > 4);
            if (boostAmount > 4)
            {
                WRRBoostxxLabel.text = ZLoc.T2("Dialogs", "WeeklyChallenge_GEM_Leaderboard_Multiplier", "multiplier", boostAmount);
            }
        }
        
        if (alertBadge != null)
        {
            // A locked item never shows the alert badge, even when showBadge is true.
            alertBadge.SetActive(showBadge && !locked);
        }

        CraftingDialog.OnCraftingCellSelected += CraftingDialog_OnCraftingCellSelected;
    }

    private void CraftingDialog_OnCraftingCellSelected(string item)
    {
        // The handler stays subscribed until the selected id matches ItemId and an alert badge
        // exists.
        if (item.Equals(ItemId) && alertBadge != null)
        {
            alertBadge.SetActive(false);
            CraftingDialog.OnCraftingCellSelected -= CraftingDialog_OnCraftingCellSelected;
        }
    }
}
