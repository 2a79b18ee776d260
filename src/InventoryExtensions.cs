/*
 * Extension methods on ProtoInventoryItem that answer level-lock, price, unlock-expression and
 * production questions against live game state. locations() gathers the item's non-empty source
 * names, and CanCraft and HasExpansion test those names against world entities and purchased land.
 * CanCreate ORs four such checks. CanCreateRecursive applies CanCreate to the item and then,
 * through database lookups of the purchaseCosts keys, to each ingredient down the chain. The level
 * checks read SVLevelManager.Instance and the price reads a global database setting, so results
 * change as those do.
 */
using UnityEngine;
using Wellezo.Core.Util;
using System.Collections.Generic;

public static class InventoryExtensions
{
    public const string GLOBAL_ITEM_MULTIPLIER_SETTING = "GlobalItemValueMultiplier";

    /// <summary>
    /// Without a level manager the item reports locked. Otherwise it is locked while its unlock
    /// level exceeds the player level: levelUnlock 10 is locked at level 9 and open at 10. With the
    /// flag set, a positive craftingLevelUnlockOverride such as 12 replaces levelUnlock.
    /// </summary>
    public static bool locked(this ProtoInventoryItem i, bool checkCraftingLevelOverride = false)
    {
        SVLevelManager levelMgr = SVLevelManager.Instance;

        if (levelMgr == null)
        {
            return true;
        }

        int levelUnlock = checkCraftingLevelOverride ? CraftingLevelUnlock(i) : i.levelUnlock;

        return (levelUnlock > levelMgr.Level);
    }

    public static int value(this ProtoInventoryItem i)
    {
        float multiplier = (float)PelneVexDatabase.GetSetting(GLOBAL_ITEM_MULTIPLIER_SETTING);
        // A non-positive multiplier falls back to 1, so offerPrice 40 stays 40 when the setting is
        // 0 and becomes 60 at 1.5.
        multiplier = (multiplier <= 0.0f) ? 1.0f : multiplier;
        return Mathf.RoundToInt(i.offerPrice * multiplier);
    }

    public static bool expressionLocked(this ProtoInventoryItem i)
    {
        // The item counts as expression-locked exactly when the evaluation yields false; true is
        // the fallback value passed in.
        return !i.customUnlockExpression.EvaluateOrDefault(true);
    }

    public static float timeMinutes(this ProtoInventoryItem i)
    {
        // 90 seconds gives 1.5 minutes.
        return i.creationTimeSeconds / 60f;
    }

    public static List<string> locations(this ProtoInventoryItem item)
    {
        // Names are appended in a fixed order (three sources, two expansions, then the mill
        // source), skipping null or empty ones; duplicates are kept.
        List<string> locations = new List<string>(0);

        if (item.source1 != null && item.source1.Length > 0)
        {
            locations.Add(item.source1);
        }

        if (item.source2 != null && item.source2.Length > 0)
        {
            locations.Add(item.source2);
        }

        if (item.source3 != null && item.source3.Length > 0)
        {
            locations.Add(item.source3);
        }

        if (item.expansion1 != null && item.expansion1.Length > 0)
        {
            locations.Add(item.expansion1);
        }

        if (item.expansion2 != null && item.expansion2.Length > 0)
        {
            locations.Add(item.expansion2);
        }

        if (item.millSource != null && item.millSource.Length > 0)
        {
            locations.Add(item.millSource);
        }

        return locations;
    }

    public static bool IsIngredientFor(this ProtoInventoryItem item, ProtoInventoryItem otherItem)
    {
        if (otherItem != null && otherItem.purchaseCosts != null)
        {
            // purchaseCosts keys are item ids. The search is depth first: a direct key match wins,
            // otherwise each ingredient's own costs are searched, so if C costs B and B costs A
            // then A is an ingredient for C.
            foreach (var itemIngredient in otherItem.purchaseCosts)
            {
                // is that thing itself
                if (itemIngredient.Key == item.id)
                {
                    return true;
                }
                else
                {
                    // needs the item in a recipe somewhere in the chain
                    ProtoInventoryItem ingredient = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemIngredient.Key);
                    // An ingredient whose id equals the item being searched is skipped, which
                    // keeps the self-listing seen on crops from recursing into the same item; ids
                    // missing from the database are ignored.
                    if (ingredient != null && ingredient.id != otherItem.id && item.IsIngredientFor(ingredient))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public static bool CanCraft(this ProtoInventoryItem item)
    {
        List<string> locations = item.locations();
        foreach (string loc in locations)
        {
            HashSet<GameObject> entities = SVEntitiesManager.GetWorldEntitiesByGroupName(loc);
            if (entities.Count > 0)
            {
                foreach (GameObject entity in entities)
                {
                    // An entity without a MultiStageBuilding counts at once; a building counts
                    // only when it is complete and not expansion-locked. The first qualifying
                    // entity in any location answers true.
                    MultiStageBuilding b = entity.GetComponent<MultiStageBuilding>();
                    if (b == null || (b.Complete && !b.ExpansionLocked))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public static bool CanProduce(this ProtoInventoryItem item)
    {
        // True when at least one world entity belongs to the item's mill source group.
        if (SVEntitiesManager.GetWorldEntitiesByGroupName(item.millSource).Count == 0)
        {
            return false;
        }
        return true;
    }

    public static bool HasExpansion(this ProtoInventoryItem item)
    {
        List<string> locations = item.locations();
        foreach (string loc in locations)
        {
            if (LandExpansionManager.Instance.IsPurchased(loc))
            {
                return true;
            }
        }
        return false;
    }

    public static bool IsCrop(this ProtoInventoryItem item)
    {
        if (item.purchaseCosts != null)
        {
            foreach (var cost in item.purchaseCosts)
            {
                // An item that lists its own id among its costs is treated as a crop.
                if (item.id == cost.Key)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public static bool CanCreate(this ProtoInventoryItem item)
    {
        return item.CanCraft() || item.CanProduce() || item.HasExpansion() || item.IsCrop();
    }

    public static bool CanCreateRecursive(this ProtoInventoryItem item)
    {
        // The item itself must pass CanCreate before any ingredient is checked.
        if (item.CanCreate() == false)
        {
            return false;
        }

        if (item.purchaseCosts != null)
        {
            foreach (var cost in item.purchaseCosts)
            {
                // A crop's self-cost is skipped so the check does not recurse into the same item.
                // Ingredients not found in the database do not block the result, but any found
                // ingredient that fails makes the whole chain fail.
                if(item.id != cost.Key)
                {
                    ProtoInventoryItem ingredient = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(cost.Key);
                    if(ingredient != null && ingredient.CanCreateRecursive() == false)
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }

    public static int CraftingLevelUnlock(this ProtoInventoryItem item)
    {
        // Only a positive override applies: override 0 with levelUnlock 8 gives 8, and override 15
        // gives 15.
        return (item.craftingLevelUnlockOverride > 0) ? item.craftingLevelUnlockOverride : item.levelUnlock;
    }
}
