/*
 * Extension methods that write one override value into a boost, boost modifier or crop proto,
 * selected by a numeric field path, and return the name of the field that was written. Each method
 * passes the path to SplitField and switches on the number it returns. It converts val to the
 * field's type using invariant-culture rules, assigns it, and returns the field name. If no case
 * matches, it returns null and nothing changes. For composite fields, ProtoBoost passes the
 * remaining path on to a mods element or a nested object's own OverrideValue. ProtoBoostModifier
 * reads a subtype number first and casts pd to that subtype's overload.
 */
using System;
using System.Globalization;

public static partial class PelneVexSerializer2Overrides
{
    /// <summary>
    /// Sets one field of a BoostModRuinWaitTime from the first number of the path. Numbers 1 to 4
    /// are the fields also handled by the base modifier branch further down, 8 and 9 belong to this
    /// type, and 5 to 7 match nothing and return null. The rest of the path is discarded, so
    /// anything after the field number has no effect.
    /// </summary>
    public static string OverrideValue(this BoostModRuinWaitTime pd, string field, object val)
    {
        var name = (string)null;
        switch (SplitField(field, out var _))
        {
            case 1:
                // Formatting with the invariant number format means a numeric val such as the
                // double 1.5 becomes "1.5" under every thread culture, never "1,5".
                pd.id = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "id";
                break;
            case 2:
                pd.boostId = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "boostId";
                break;
            case 3:
                // This is an unboxing cast, not a conversion. val must be a boxed
                // BoostModifierType or a boxed value of its underlying integer type, otherwise
                // InvalidCastException is thrown. A null val throws NullReferenceException.
                pd.type = (BoostModifierType)val;
                name = "type";
                break;
            case 4:
                // Convert.ToInt32 rounds a double to even, so 2.5 becomes 2 and 3.5 becomes 4. A
                // null val gives 0, and the string "2.5" throws FormatException.
                pd.amount = System.Convert.ToInt32(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "amount";
                break;
            case 8:
                pd.ruinId = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "ruinId";
                break;
            case 9:
                pd.waitTimeType = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "waitTimeType";
                break;
        }
        // A null result means the field number matched no case and pd was left unchanged.
        return name;
    }

    /// <summary>
    /// Same shape as the BoostModRuinWaitTime overload. Number 8 sets itemId, the only field beyond
    /// the four shared ones.
    /// </summary>
    public static string OverrideValue(this BoostModSellItemCoinBonus pd, string field, object val)
    {
        var name = (string)null;
        switch (SplitField(field, out var _))
        {
            case 1:
                pd.id = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "id";
                break;
            case 2:
                pd.boostId = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "boostId";
                break;
            case 3:
                pd.type = (BoostModifierType)val;
                name = "type";
                break;
            case 4:
                pd.amount = System.Convert.ToInt32(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "amount";
                break;
            case 8:
                pd.itemId = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "itemId";
                break;
        }
        return name;
    }

    /// <summary>
    /// Handles only the four shared modifier fields, so any other number, including 8, returns
    /// null.
    /// </summary>
    public static string OverrideValue(this BoostModSocialDailySpins pd, string field, object val)
    {
        var name = (string)null;
        switch (SplitField(field, out var _))
        {
            case 1:
                pd.id = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "id";
                break;
            case 2:
                pd.boostId = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "boostId";
                break;
            case 3:
                pd.type = (BoostModifierType)val;
                name = "type";
                break;
            case 4:
                pd.amount = System.Convert.ToInt32(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "amount";
                break;
        }
        return name;
    }

    /// <summary>
    /// Adds number 8 for heroId on top of the four shared modifier fields.
    /// </summary>
    public static string OverrideValue(this BoostModSpawnHero pd, string field, object val)
    {
        var name = (string)null;
        switch (SplitField(field, out var _))
        {
            case 1:
                pd.id = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "id";
                break;
            case 2:
                pd.boostId = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "boostId";
                break;
            case 3:
                pd.type = (BoostModifierType)val;
                name = "type";
                break;
            case 4:
                pd.amount = System.Convert.ToInt32(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "amount";
                break;
            case 8:
                pd.heroId = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "heroId";
                break;
        }
        return name;
    }

    /// <summary>
    /// Sets one field of a ProtoBoost. Unlike the modifier overloads, it keeps the rest of the path
    /// in remainingField, because list elements and nested objects need more numbers to reach their
    /// target. Number 1 has no case and returns null.
    /// </summary>
    public static string OverrideValue(this ProtoBoost pd, string field, object val)
    {
        var name = (string)null;
        switch (SplitField(field, out var remainingField))
        {
            case 2:
                pd.typeID = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "typeID";
                break;
            case 3:
                pd.icon = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "icon";
                break;
            case 4:
                pd.prefabs = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "prefabs";
                break;
            case 5:
                pd.currency = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "currency";
                break;
            case 6:
                pd.price = System.Convert.ToInt32(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "price";
                break;
            case 7:
                pd.duration = System.Convert.ToInt32(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "duration";
                break;
            case 9:
                pd.color = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "color";
                break;
            case 10:
                // For mods, the next number in the path is the element index, and whatever follows
                // goes to that element's own overload. An index past the end of mods throws.
                var modIndex = SplitField(remainingField, out remainingField);
                OverrideValue(pd.mods[modIndex], remainingField, val);
                // The reported name is fixed and the element's own returned name is dropped, so
                // the result is "mods.10" whichever element or field changed.
                name = "mods.10";
                break;
            case 11:
                pd.consumableItemId = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "consumableItemId";
                break;
            case 12:
                pd.consumableAmount = System.Convert.ToInt32(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "consumableAmount";
                break;
            case 13:
                // Parsing with the invariant format reads "0.25" as 0.25 even when the thread
                // culture uses a comma as its decimal separator.
                pd.buyDiscount = System.Convert.ToSingle(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "buyDiscount";
                break;
            case 14:
                pd.bannerPrefab = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "bannerPrefab";
                break;
            case 15:
                // Convert.ToBoolean accepts "True" or "false" in any letter case, and numbers,
                // where any nonzero value is true. Other strings throw FormatException.
                pd.allowFirstFreeBoost = System.Convert.ToBoolean(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "allowFirstFreeBoost";
                break;
            case 16:
                // Same unboxing rule as the modifier type field: val must already be a boxed
                // BoostCategory or its underlying integer.
                pd.boostCategory = (BoostCategory)val;
                name = "boostCategory";
                break;
            case 17:
                var incompatibleIdsIndex = SplitField(remainingField, out remainingField);
                // Unlike the other string fields, this is a plain cast, so val must be a string or
                // null. A boxed number throws InvalidCastException instead of being formatted.
                pd.incompatibleIds[incompatibleIdsIndex] = (string)val;
                name = "incompatibleIds.17";
                break;
            case 18:
                pd.groupId = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "groupId";
                break;
            case 19:
                // The remaining path goes to the nested object's own OverrideValue and its
                // returned name gets a prefix. An inner name "x" gives "unlockAfterTimestamp:x".
                // An inner null gives just "unlockAfterTimestamp:", since concatenating null adds
                // nothing.
                name = "unlockAfterTimestamp:" + pd.unlockAfterTimestamp.OverrideValue(remainingField, val);
                break;
            case 20:
                name = "requirements:" + pd.requirements.OverrideValue(remainingField, val);
                break;
            case 21:
                pd.purchaseDialog = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "purchaseDialog";
                break;
            case 22:
                pd.applyOrder = System.Convert.ToInt32(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "applyOrder";
                break;
            // Numbering jumps from 22 to 102, so numbers in between have no case and return null.
            case 102:
                pd.marketIcon = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "marketIcon";
                break;
            case 103:
                // After the index, one more piece of the path picks which half of the pair to set.
                // A remainder of exactly "0" sets the key, and any other remainder, such as "1",
                // sets the value.
                var purchaseCostsIndex = SplitField(remainingField, out remainingField);
                if (remainingField == "0")
                {
                    // KeyValuePair cannot be changed in place, so the entry is rebuilt with the
                    // other half kept. With index 2 and val "a", the entry becomes ("a", old
                    // value) and the name is "purchaseCosts.2.key".
                    pd.purchaseCosts[purchaseCostsIndex] = new System.Collections.Generic.KeyValuePair<string, int>(
                        (string)val, pd.purchaseCosts[purchaseCostsIndex].Value);
                    name = "purchaseCosts." + purchaseCostsIndex + ".key";
                }
                else
                {
                    // The key half needs a string val because of the plain cast above. This value
                    // half goes through Convert.ToInt32 and accepts any convertible input.
                    pd.purchaseCosts[purchaseCostsIndex] = new System.Collections.Generic.KeyValuePair<string, int>(
                        pd.purchaseCosts[purchaseCostsIndex].Key, System.Convert.ToInt32(val));
                    name = "purchaseCosts." + purchaseCostsIndex + ".value";
                }
                break;
            case 104:
                pd.levelUnlock = System.Convert.ToInt32(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "levelUnlock";
                break;
            case 105:
                pd.showInMarket = System.Convert.ToBoolean(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "showInMarket";
                break;
            case 106:
                name = "visibleExpression:" + pd.visibleExpression.OverrideValue(remainingField, val);
                break;
            case 107:
                name = "buyableExpression:" + pd.buyableExpression.OverrideValue(remainingField, val);
                break;
            case 108:
                pd.marketPriority = System.Convert.ToInt32(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "marketPriority";
                break;
            case 109:
                pd.maxInstances = System.Convert.ToInt32(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "maxInstances";
                break;
            case 110:
                pd.groupName = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "groupName";
                break;
            case 111:
                pd.groupLimit = System.Convert.ToInt32(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "groupLimit";
                break;
            case 112:
                pd.buildItem = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "buildItem";
                break;
            case 113:
                pd.buildAmount = System.Convert.ToInt32(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "buildAmount";
                break;
            case 114:
                pd.sellPrice = System.Convert.ToInt32(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "sellPrice";
                break;
            case 115:
                pd.suppressAvailabilityAlert = System.Convert.ToBoolean(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "suppressAvailabilityAlert";
                break;
            case 116:
                pd.marketCategory = System.Convert.ToInt32(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "marketCategory";
                break;
            case 117:
                pd.blobLoadLimit = System.Convert.ToInt32(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "blobLoadLimit";
                break;
            case 118:
                pd.isGranted = System.Convert.ToBoolean(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "isGranted";
                break;
            case 119:
                name = "customMarketPrefabExpression:" + pd.customMarketPrefabExpression.OverrideValue(remainingField, val);
                break;
            case 120:
                pd.customMarketPrefab = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "customMarketPrefab";
                break;
            case 121:
                pd.overrideMarketPrefab = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "overrideMarketPrefab";
                break;
            case 122:
                pd.cardDataProtoId = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "cardDataProtoId";
                break;
            case 123:
                name = "visibleEndtimeExpression:" + pd.visibleEndtimeExpression.OverrideValue(remainingField, val);
                break;
            case 124:
                pd.expiringTimeKey = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "expiringTimeKey";
                break;
            case 125:
                name = "expiringEndtimeExpression:" + pd.expiringEndtimeExpression.OverrideValue(remainingField, val);
                break;
            case 126:
                pd.lockedTextOverride = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "lockedTextOverride";
                break;
            case 127:
                pd.peepSpawner = System.Convert.ToBoolean(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "peepSpawner";
                break;
            case 128:
                pd.expiredDialogPath = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "expiredDialogPath";
                break;
            case 129:
                pd.backgroundColorOverride = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "backgroundColorOverride";
                break;
            case 130:
                name = "purchaseCostAmountMultiplierExpression:" + pd.purchaseCostAmountMultiplierExpression.OverrideValue(remainingField, val);
                break;
            case 131:
                name = "overrideMarketPrefabExpression:" + pd.overrideMarketPrefabExpression.OverrideValue(remainingField, val);
                break;
        }
        return name;
    }

    /// <summary>
    /// Dispatches a modifier path. The first number is either a subtype code from 777 to 791, which
    /// casts pd to that subtype and passes the remaining path to its overload, or a shared field
    /// number handled directly. For example, a path starting 782 and then 8 sets ruinId through the
    /// BoostModRuinWaitTime overload.
    /// </summary>
    public static string OverrideValue(this ProtoBoostModifier pd, string field, object val)
    {
        var name = (string)null;
        // subType is kept in a local because the default branch switches on it a second time.
        var subType = SplitField(field, out var remainingField);
        switch (subType)
        {
            case 777:
                // The cast is checked at run time. A subtype code that does not match pd's actual
                // type throws InvalidCastException instead of falling back to the shared fields.
                name = OverrideValue((BoostModLTBonusHeroDropRate)pd, remainingField, val);
                break;
            case 778:
                name = OverrideValue((BoostModLTDropMultiplier)pd, remainingField, val);
                break;
            case 779:
                name = OverrideValue((BoostModLTAddRandomDrop)pd, remainingField, val);
                break;
            case 780:
                name = OverrideValue((BoostModOrderboardOfferBonus)pd, remainingField, val);
                break;
            case 781:
                name = OverrideValue((BoostModSocialDailySpins)pd, remainingField, val);
                break;
            case 782:
                name = OverrideValue((BoostModRuinWaitTime)pd, remainingField, val);
                break;
            case 783:
                name = OverrideValue((BoostModLTDropAmount)pd, remainingField, val);
                break;
            case 784:
                name = OverrideValue((BoostModGrowTime)pd, remainingField, val);
                break;
            case 785:
                name = OverrideValue((BoostModSellItemCoinBonus)pd, remainingField, val);
                break;
            case 786:
                name = OverrideValue((BoostModSpawnHero)pd, remainingField, val);
                break;
            case 787:
                name = OverrideValue((BoostModHelpingHandInterval)pd, remainingField, val);
                break;
            case 788:
                name = OverrideValue((BoostModAsymDrop)pd, remainingField, val);
                break;
            case 789:
                name = OverrideValue((BoostModInstantFinish)pd, remainingField, val);
                break;
            case 790:
                name = OverrideValue((BoostModCraftingFrenzy)pd, remainingField, val);
                break;
            case 791:
                name = OverrideValue((BoostModDoobers)pd, remainingField, val);
                break;
            // Any number outside 777 to 791 is read as a field number of the base modifier. Only 1
            // to 4 exist; others return null.
            default:
                switch (subType)
                {
                    case 1:
                        pd.id = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                        name = "id";
                        break;
                    case 2:
                        pd.boostId = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                        name = "boostId";
                        break;
                    case 3:
                        pd.type = (BoostModifierType)val;
                        name = "type";
                        break;
                    case 4:
                        pd.amount = System.Convert.ToInt32(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                        name = "amount";
                        break;
                }
                break;
        }
        return name;
    }

    /// <summary>
    /// Sets one field of a ProtoCrop. It has no nested fields, so the rest of the path is
    /// discarded, and number 1 has no case.
    /// </summary>
    public static string OverrideValue(this ProtoCrop pd, string field, object val)
    {
        var name = (string)null;
        switch (SplitField(field, out var _))
        {
            case 2:
                pd.levelUnlock = System.Convert.ToInt32(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "levelUnlock";
                break;
            case 3:
                pd.prefab = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "prefab";
                break;
            case 4:
                pd.icon = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "icon";
                break;
            case 5:
                pd.lootTableId = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "lootTableId";
                break;
            case 6:
                pd.lootItem = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "lootItem";
                break;
            case 7:
                pd.collectSound = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "collectSound";
                break;
            case 8:
                // waitTime is an integer, so a double val of 90.5 is rounded to even and stored as
                // 90.
                pd.waitTime = System.Convert.ToInt32(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "waitTime";
                break;
            case 9:
                pd.costType = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "costType";
                break;
            case 10:
                pd.costAmount = System.Convert.ToInt32(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "costAmount";
                break;
            case 11:
                pd.onTapToolInteractSound = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "onTapToolInteractSound";
                break;
            case 12:
                pd.onTapToolCompleteSound = System.Convert.ToString(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "onTapToolCompleteSound";
                break;
            case 13:
                pd.allowKeyBuyout = System.Convert.ToBoolean(val, (IFormatProvider)CultureInfo.InvariantCulture.NumberFormat);
                name = "allowKeyBuyout";
                break;
        }
        return name;
    }
}
