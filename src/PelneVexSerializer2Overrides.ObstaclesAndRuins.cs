/*
 * Applies one override to an already loaded proto data object. Each OverrideValue extension asks
 * SplitField for the leading numeric key and the rest of the path, converts the boxed value to the
 * member's type and writes it in place. Nested members such as clearing parts, mastery levels and
 * expression objects are reached by passing the rest of the path to the overload for that member's
 * type, so one path can walk several levels. Each overload returns a tag naming what it changed,
 * or null when the key matches no case, and in that case nothing is written. ProtoObstacles and
 * ProtoRuin use the same keys, 102 to 131, for their shared market fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Globalization;

public static partial class PelneVexSerializer2Overrides
{

    /// <summary>
    /// Obstacle overrides. Keys 5 to 26 set obstacle behaviour and keys 102 to 131 set the market
    /// listing. Any other key leaves pd untouched and returns null. When a conversion throws, the
    /// field keeps its old value and no tag is returned.
    /// </summary>
    public static string OverrideValue(this ProtoObstacles pd, string field, object val)
    {
        // Stays null unless a case below matches. No exception is raised for an unrecognised key,
        // so this null is the only sign of one.
        string fieldTag = null;
        string remainder;
        // SplitField returns the leading key as an int and passes the rest of the path back in
        // remainder. Only the nested and paired cases read remainder; the scalar cases ignore it.
        switch (SplitField(field, out remainder))
        {
            // Obstacle-specific keys start at 5, so keys 1 to 4 and 27 to 101 match nothing here.
            case 5: // removeDurationSeconds
                // ToSingle with the invariant format reads a dot as the decimal point and a comma
                // as a group separator, so "2.5" becomes 2.5 and "2,5" becomes 25 on any device
                // locale.
                pd.removeDurationSeconds = System.Convert.ToSingle(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "removeDurationSeconds";
                break;
            case 6: // finalLootTableId
                // Convert.ToString returns a string val as it is and formats a number with the
                // invariant format, so 1.5 is stored as "1.5" whatever the current culture.
                pd.finalLootTableId = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "finalLootTableId";
                break;
            case 7: // prefab
                pd.prefab = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "prefab";
                break;
            case 8: // allowKeyBuyout
                // For a string val, ToBoolean accepts only "True" or "False", in any letter case
                // and with surrounding spaces; "1" or "yes" throws FormatException. A numeric val
                // converts to true when it is nonzero.
                pd.allowKeyBuyout = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "allowKeyBuyout";
                break;
            case 9: // clearingParts
                // The next segment of the path picks the clearing part. An index outside the
                // collection throws before anything is written.
                int rep9 = SplitField(remainder, out remainder);
                // Edits that element in place through the ProtoObstacleClearingPart overload,
                // using the path left after the index. The tag that overload returns is not used
                // here.
                OverrideValue(pd.clearingParts[rep9], remainder, val);
                // This tag is the same for every part and every inner field. It carries neither
                // the part index nor the name of the inner member.
                fieldTag = "clearingParts.9";
                break;
            case 10: // maxUse
                // ToInt32 of a string needs an integer literal, so "3.0" throws. A boxed double is
                // rounded to even, so 2.5 gives 2 and 3.5 gives 4. A value outside the int range
                // throws OverflowException.
                pd.maxUse = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "maxUse";
                break;
            case 11: // destroyingItems
                // Whatever val holds is stored as a single string; this method does not split it.
                pd.destroyingItems = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "destroyingItems";
                break;
            case 12: // unlockLevel
                // A null val does not throw on the numeric and bool conversions: it writes 0 or
                // false.
                pd.unlockLevel = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "unlockLevel";
                break;
            case 13: // gameboardVisibleExpression
                // The expression member gets the rest of the path from its own overload, and that
                // overload's tag is appended after a colon. If the inner call returns null, the
                // result is just "gameboardVisibleExpression:", because concatenating null adds
                // nothing. A non-null tag here therefore does not show that the inner write
                // happened.
                fieldTag = "gameboardVisibleExpression:" + OverrideValue(pd.gameboardVisibleExpression, remainder, val);
                break;
            case 14: // generateOnExpansion - bool
                pd.generateOnExpansion = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "generateOnExpansion";
                break;
            case 15: // fastFinishCost
                pd.fastFinishCost = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "fastFinishCost";
                break;
            case 16: // coolDownTime
                // coolDownTime is 64-bit, unlike the other integer fields here, so it accepts
                // values above int.MaxValue such as 3000000000.
                pd.coolDownTime = System.Convert.ToInt64(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "coolDownTime";
                break;
            case 17: // useClearingPart
                pd.useClearingPart = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "useClearingPart";
                break;
            case 18: // autoCollect
                pd.autoCollect = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "autoCollect";
                break;
            case 19: // secondsBetweenRespawns
                // Stored as int seconds, so the largest accepted value is int.MaxValue, about 68
                // years.
                pd.secondsBetweenRespawns = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "secondsBetweenRespawns";
                break;
            case 20: // numToRespawnExpression
                fieldTag = "numToRespawnExpression:" + OverrideValue(pd.numToRespawnExpression, remainder, val);
                break;
            case 21: // gameboardLockedExpression
                fieldTag = "gameboardLockedExpression:" + OverrideValue(pd.gameboardLockedExpression, remainder, val);
                break;
            case 22: // collectDialogPath
                pd.collectDialogPath = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "collectDialogPath";
                break;
            case 23: // ignoreExpandedCheck
                pd.ignoreExpandedCheck = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "ignoreExpandedCheck";
                break;
            case 24: // forceShowNameOnSelect
                pd.forceShowNameOnSelect = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "forceShowNameOnSelect";
                break;
            case 25: // useAllClearingParts
                pd.useAllClearingParts = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "useAllClearingParts";
                break;
            case 26: // showNumUsesLeft
                pd.showNumUsesLeft = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "showNumUsesLeft";
                break;
            // Keys 102 to 131 make up the market block. The ruin overload uses the same keys and
            // conversions, so a market path built for one type sets the same field on the other.
            case 102: // marketIcon
                pd.marketIcon = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "marketIcon";
                break;
            // Each purchase cost is a KeyValuePair of an item id and an int amount. The path
            // carries the entry index first, then a selector: exactly "0" means the key and
            // anything else means the amount.
            case 103:// purchaseCosts
                int ri = SplitField(remainder, out remainder);
                // This is an exact string comparison, so "00", "1" or any other selector falls
                // through to the amount branch.
                if(remainder == "0")
                {
                    // KeyValuePair is immutable, so a new pair replaces the entry and copies over
                    // the half that is not being set. For example, entry 2 holding ("gold", 50)
                    // with val "gems" becomes ("gems", 50) with tag "purchaseCosts.2.key". The
                    // hard cast throws InvalidCastException for a non-string val before the entry
                    // is touched.
                    pd.purchaseCosts[ri] = new KeyValuePair<string,int>((string)val, pd.purchaseCosts[ri].Value); 
                    fieldTag =  "purchaseCosts." + ri + ".key";
                }
                else
                {
                    // The amount is converted without a format provider, so a string val is parsed
                    // with the current culture, not the invariant one used elsewhere. For example,
                    // entry 2 holding ("gold", 50) with val 75 becomes ("gold", 75) with tag
                    // "purchaseCosts.2.value".
                    pd.purchaseCosts[ri] = new KeyValuePair<string,int>(pd.purchaseCosts[ri].Key,System.Convert.ToInt32(val));
                    fieldTag = "purchaseCosts." + ri + ".value";
                }
                break;
            case 104: // levelUnlock
                // levelUnlock is a separate field from unlockLevel at key 12; setting one leaves
                // the other unchanged.
                pd.levelUnlock = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "levelUnlock";
                break;
            case 105: // showInMarket
                pd.showInMarket = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "showInMarket";
                break;
            case 106: // visibleExpression
                // Same colon-prefixed tag pattern as the other expression members; the inner
                // overload decides what changes inside the expression.
                fieldTag = "visibleExpression:" + OverrideValue(pd.visibleExpression, remainder, val);
                break;
            case 107: // buyableExpression
                fieldTag = "buyableExpression:" + OverrideValue(pd.buyableExpression, remainder, val);
                break;
            case 108: // marketPriority
                pd.marketPriority = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "marketPriority";
                break;
            case 109: // maxInstances
                pd.maxInstances = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "maxInstances";
                break;
            case 110: // groupName
                pd.groupName = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "groupName";
                break;
            case 111: // groupLimit
                pd.groupLimit = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "groupLimit";
                break;
            case 112: // buildItem
                pd.buildItem = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "buildItem";
                break;
            case 113: // buildAmount
                pd.buildAmount = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "buildAmount";
                break;
            case 114: // sellPrice
                pd.sellPrice = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "sellPrice";
                break;
            case 115: // suppressAvailabilityAlert
                pd.suppressAvailabilityAlert = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "suppressAvailabilityAlert";
                break;
            case 116: // marketCategory
                pd.marketCategory = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "marketCategory";
                break;
            case 117: // blobLoadLimit
                pd.blobLoadLimit = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "blobLoadLimit";
                break;
            case 118: // isGranted
                pd.isGranted = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "isGranted";
                break;
            case 119: // customMarketPrefabExpression
                // The expression and the plain customMarketPrefab string at key 120 are separate
                // members, and each is overridden only through its own key.
                fieldTag = "customMarketPrefabExpression:" + OverrideValue(pd.customMarketPrefabExpression, remainder, val);
                break;
            case 120: // customMarketPrefab
                pd.customMarketPrefab = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "customMarketPrefab";
                break;
            case 121: // overrideMarketPrefab
                pd.overrideMarketPrefab = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "overrideMarketPrefab";
                break;
            case 122: // cardDataProtoId
                pd.cardDataProtoId = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "cardDataProtoId";
                break;
            case 123: // visibleEndtimeExpression
                fieldTag = "visibleEndtimeExpression:" + OverrideValue(pd.visibleEndtimeExpression, remainder, val);
                break;
            case 124: // expiringTimeKey
                pd.expiringTimeKey = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "expiringTimeKey";
                break;
            case 125: // expiringEndtimeExpression
                fieldTag = "expiringEndtimeExpression:" + OverrideValue(pd.expiringEndtimeExpression, remainder, val);
                break;
            case 126: // lockedTextOverride
                pd.lockedTextOverride = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "lockedTextOverride";
                break;
            case 127: // peepSpawner
                pd.peepSpawner = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "peepSpawner";
                break;
            case 128: // expiredDialogPath
                pd.expiredDialogPath = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "expiredDialogPath";
                break;
            case 129: // backgroundColorOverride
                pd.backgroundColorOverride = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "backgroundColorOverride";
                break;
            case 130: // purchaseCostAmountMultiplierExpression
                // This method only passes the path through to the expression's own overload; it
                // does not evaluate the expression or use its result.
                fieldTag = "purchaseCostAmountMultiplierExpression:" + OverrideValue(pd.purchaseCostAmountMultiplierExpression, remainder, val);
                break;
            case 131: // overrideMarketPrefabExpression
                fieldTag = "overrideMarketPrefabExpression:" + OverrideValue(pd.overrideMarketPrefabExpression, remainder, val);
                break;
        }
        // Returns null when no case matched; otherwise returns the tag for the member that was set
        // or descended into.
        return fieldTag;
    }

    /// <summary>
    /// Clearing-part overrides, reached from the obstacle overload with the path left after the
    /// part index. Only keys 1 to 5 match; any other key changes nothing and returns null.
    /// </summary>
    public static string OverrideValue(this ProtoObstacleClearingPart pd, string field, object val)
    {
        string fieldTag = null;
        string remainder;
        switch (SplitField(field, out remainder))
        {
            case 1: // costItem
                // The string conversion passes a string val through unchanged.
                pd.costItem = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "costItem";
                break;
            case 2: // costAmount
                pd.costAmount = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "costAmount";
                break;
            case 3: // multiRollLoottables
                // Uses the same index-then-selector scheme as purchaseCosts. Selector "0" rewrites
                // the string key, and any other selector rewrites the int value while keeping the
                // other half of the pair.
                int ri = SplitField(remainder, out remainder);
                if(remainder == "0")
                {
                    // The hard cast throws InvalidCastException for a non-string val. For example,
                    // entry 0 holding ("tableA", 2) with val "tableB" becomes ("tableB", 2).
                    pd.multiRollLoottables[ri] = new KeyValuePair<string,int>((string)val, pd.multiRollLoottables[ri].Value); 
                    fieldTag =  "multiRollLoottables." + ri + ".key";
                }
                else
                {
                    // Without a provider, a string val is parsed with the current culture. A
                    // double val is rounded to even, so 1.5 gives 2.
                    pd.multiRollLoottables[ri] = new KeyValuePair<string,int>(pd.multiRollLoottables[ri].Key,System.Convert.ToInt32(val));
                    fieldTag = "multiRollLoottables." + ri + ".value";
                }
                break;
            case 4: // showRewardInUiItem
                pd.showRewardInUiItem = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "showRewardInUiItem";
                break;
            case 5: // showRewardTooltipPrefix
                pd.showRewardTooltipPrefix = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "showRewardTooltipPrefix";
                break;
        }
        // Returns null when no case matched.
        return fieldTag;
    }

	/// <summary>
	/// Mastery-level overrides, reached from the ruin overload with the path left after the level
	/// index. Four scalar fields are set with invariant-format conversions, and other keys return
	/// null.
	/// </summary>
	public static string OverrideValue(this ProtoMasteryLevel pd, string field, object val)
	{
		string fieldTag = null;
		string remainder;
		switch (SplitField(field, out remainder))
		{
			case 1: // masteryLevel
				// Integer conversion follows the same rules as elsewhere: integer literals only
				// for strings, and round-to-even for doubles.
				pd.masteryLevel = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				fieldTag = "masteryLevel";
				break;
			case 2: // masteryPointsRequirement
				pd.masteryPointsRequirement = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				fieldTag = "masteryPointsRequirement";
				break;
			case 3: // desiredMins
				pd.desiredMins = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				fieldTag = "desiredMins";
				break;
			case 4: // lootTableId
				pd.lootTableId = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				fieldTag = "lootTableId";
				break;
		}
		return fieldTag;
	}

    /// <summary>
    /// Ruin overrides. Keys 2 to 14, 30, 31, 34, 51, 52 and 54 to 58 are ruin-specific, and 102 to
    /// 131 repeat the obstacle market block case for case. Keys 1, 15 to 29, 32, 33, 35 to 50, 53
    /// and 59 to 101 match nothing and return null.
    /// </summary>
    public static string OverrideValue(this ProtoRuin pd, string field, object val)
    {
        string fieldTag = null;
        string remainder;
        switch (SplitField(field, out remainder))
        {
            case 2: // lootTableId
                pd.lootTableId = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "lootTableId";
                break;
            case 3: // prefab
                pd.prefab = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "prefab";
                break;
            case 4: // icon
                pd.icon = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "icon";
                break;
            // The three entry costs are separate item and amount fields, so setting one half of a
            // cost leaves the other half as it was.
            case 5: // entryCostItem1
                pd.entryCostItem1 = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "entryCostItem1";
                break;
            case 6: // entryCostAmount1
                pd.entryCostAmount1 = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "entryCostAmount1";
                break;
            case 7: // entryCostItem2
                pd.entryCostItem2 = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "entryCostItem2";
                break;
            case 8: // entryCostAmount2
                pd.entryCostAmount2 = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "entryCostAmount2";
                break;
            case 9: // entryCostItem3
                pd.entryCostItem3 = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "entryCostItem3";
                break;
            case 10: // entryCostAmount3
                pd.entryCostAmount3 = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "entryCostAmount3";
                break;
            case 11: // timeRequiredForCompletionSeconds
                // Held as whole int seconds, whereas the obstacle duration at key 5 is a float.
                // Here "90.5" throws instead of being stored.
                pd.timeRequiredForCompletionSeconds = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "timeRequiredForCompletionSeconds";
                break;
            case 12: // fastFinishCost
                pd.fastFinishCost = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "fastFinishCost";
                break;
            case 13: // numHeroSlots
                pd.numHeroSlots = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "numHeroSlots";
                break;
            case 14: // panTarget
                pd.panTarget = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "panTarget";
                break;
            case 30: // constructionTimeSeconds
                pd.constructionTimeSeconds = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "constructionTimeSeconds";
                break;
            case 31: // constructionAccelerationCashCost
                pd.constructionAccelerationCashCost = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "constructionAccelerationCashCost";
                break;
            case 34: // constructionLoot
                pd.constructionLoot = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "constructionLoot";
                break;
            case 51: // ruinType
                // This is a plain cast, not a Convert call. val must already hold a value that the
                // cast to RuinType accepts, or InvalidCastException is thrown. A string name is
                // not parsed.
                pd.ruinType = (RuinType)val;
                fieldTag = "ruinType";
                break;
            case 52: // masteryLevels
                // The next segment of the path picks the mastery level. An index outside the
                // collection throws before any write.
                int ri = SplitField(remainder, out remainder);
                // Edits that level in place through the ProtoMasteryLevel overload. The tag it
                // returns is not used here.
                OverrideValue(pd.masteryLevels[ri], remainder, val);
                // This tag is the same for every level and every inner field; it carries neither
                // the index nor the field name.
                fieldTag = "masteryLevels.52";
                break;
            case 54: // visual
                pd.visual = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "visual";
                break;
            case 55: // visualUI
                pd.visualUI = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "visualUI";
                break;
            case 56: // altVisual
                pd.altVisual = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "altVisual";
                break;
            case 57: // altVisualUI
                pd.altVisualUI = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "altVisualUI";
                break;
            case 58: // altVisualExpression
                fieldTag = "altVisualExpression:" + OverrideValue(pd.altVisualExpression, remainder, val);
                break;
            case 102: // marketIcon
                pd.marketIcon = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "marketIcon";
                break;
            case 103:// purchaseCosts
                // Uses the same key and amount scheme as the obstacle purchaseCosts case. The name
                // is ri2 because all switch sections share one scope, and ri is already declared
                // for key 52.
                int ri2 = SplitField(remainder, out remainder);
                if(remainder == "0")
                {
                    // Key branch: the hard cast requires a string val, and the amount is copied
                    // from the old pair.
                    pd.purchaseCosts[ri2] = new KeyValuePair<string,int>((string)val, pd.purchaseCosts[ri2].Value); 
                    fieldTag =  "purchaseCosts." + ri2 + ".key";
                }
                else
                {
                    // Amount branch: converted with the current culture, and the key is copied
                    // from the old pair.
                    pd.purchaseCosts[ri2] = new KeyValuePair<string,int>(pd.purchaseCosts[ri2].Key,System.Convert.ToInt32(val));
                    fieldTag = "purchaseCosts." + ri2 + ".value";
                }
                break;
            case 104: // levelUnlock
                pd.levelUnlock = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "levelUnlock";
                break;
            case 105: // showInMarket
                pd.showInMarket = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "showInMarket";
                break;
            case 106: // visibleExpression
                fieldTag = "visibleExpression:" + OverrideValue(pd.visibleExpression, remainder, val);
                break;
            case 107: // buyableExpression
                fieldTag = "buyableExpression:" + OverrideValue(pd.buyableExpression, remainder, val);
                break;
            case 108: // marketPriority
                pd.marketPriority = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "marketPriority";
                break;
            case 109: // maxInstances
                pd.maxInstances = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "maxInstances";
                break;
            case 110: // groupName
                pd.groupName = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "groupName";
                break;
            case 111: // groupLimit
                pd.groupLimit = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "groupLimit";
                break;
            case 112: // buildItem
                pd.buildItem = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "buildItem";
                break;
            case 113: // buildAmount
                pd.buildAmount = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "buildAmount";
                break;
            case 114: // sellPrice
                pd.sellPrice = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "sellPrice";
                break;
            case 115: // suppressAvailabilityAlert
                pd.suppressAvailabilityAlert = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "suppressAvailabilityAlert";
                break;
            case 116: // marketCategory
                pd.marketCategory = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "marketCategory";
                break;
            case 117: // blobLoadLimit
                pd.blobLoadLimit = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "blobLoadLimit";
                break;
            case 118: // isGranted
                pd.isGranted = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "isGranted";
                break;
            case 119: // customMarketPrefabExpression
                fieldTag = "customMarketPrefabExpression:" + OverrideValue(pd.customMarketPrefabExpression, remainder, val);
                break;
            case 120: // customMarketPrefab
                pd.customMarketPrefab = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "customMarketPrefab";
                break;
            case 121: // overrideMarketPrefab
                pd.overrideMarketPrefab = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "overrideMarketPrefab";
                break;
            case 122: // cardDataProtoId
                pd.cardDataProtoId = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "cardDataProtoId";
                break;
            case 123: // visibleEndtimeExpression
                // Same colon-prefixed tag as the other expression members. A null inner tag still
                // yields "visibleEndtimeExpression:".
                fieldTag = "visibleEndtimeExpression:" + OverrideValue(pd.visibleEndtimeExpression, remainder, val);
                break;
            case 124: // expiringTimeKey
                pd.expiringTimeKey = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "expiringTimeKey";
                break;
            case 125: // expiringEndtimeExpression
                fieldTag = "expiringEndtimeExpression:" + OverrideValue(pd.expiringEndtimeExpression, remainder, val);
                break;
            case 126: // lockedTextOverride
                pd.lockedTextOverride = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "lockedTextOverride";
                break;
            case 127: // peepSpawner
                pd.peepSpawner = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "peepSpawner";
                break;
            case 128: // expiredDialogPath
                pd.expiredDialogPath = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "expiredDialogPath";
                break;
            case 129: // backgroundColorOverride
                pd.backgroundColorOverride = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "backgroundColorOverride";
                break;
            case 130: // purchaseCostAmountMultiplierExpression
                fieldTag = "purchaseCostAmountMultiplierExpression:" + OverrideValue(pd.purchaseCostAmountMultiplierExpression, remainder, val);
                break;
            case 131: // overrideMarketPrefabExpression
                fieldTag = "overrideMarketPrefabExpression:" + OverrideValue(pd.overrideMarketPrefabExpression, remainder, val);
                break;
        }
        // Returns null when no case matched.
        return fieldTag;
    }

    /// <summary>
    /// Seafaring-offer overrides. Key 2 descends into visibleExpression, and keys 3 to 5 set
    /// scalars. Any other key changes nothing and returns null.
    /// </summary>
    public static string OverrideValue(this ProtoSeafaringOffer pd, string field, object val)
    {
        string fieldTag = null;
        string remainder;
        switch (SplitField(field, out remainder))
        {
            case 2: // visibleExpression
                // The rest of the path goes to the expression's own overload, and its tag follows
                // the colon.
                fieldTag = "visibleExpression:" + OverrideValue(pd.visibleExpression, remainder, val);
                break;
            case 3: // rentable
                pd.rentable = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "rentable";
                break;
            case 4: // forSale
                pd.forSale = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "forSale";
                break;
            case 5: // unlockPrice
                // Integer conversion with the invariant format. A value outside the int range
                // throws OverflowException and leaves the old price in place.
                pd.unlockPrice = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                fieldTag = "unlockPrice";
                break;
        }
        // Returns null when no case matched.
        return fieldTag;
    }
}
