/*
 * Applies override values to the members of game data objects. Most overloads read a field number
 * off the front of a field path through SplitField, convert val to the member's type, write it
 * into pd, and return the member's name as text. When the member is an expression or a collection
 * element, the rest of the path goes to another OverrideValue overload. For expressions, the names
 * are joined with a colon so the result names the whole route. Scalars pass through Convert with
 * the invariant number format, while enum members and some element writes use plain casts that
 * need val boxed as that exact type. A field number with no case leaves pd unchanged and yields
 * null, so a caller can tell the override found no target.
 */
using System.Security.Cryptography;
using System.Collections.Generic;
using System;
using System.Globalization;
using UnityEngine;

public static partial class PelneVexSerializer2Overrides {
  /// <summary>
  /// Handles workshop members numbered 17 to 56 and 102 to 131, with gaps between them. A number
  /// that falls in a gap, such as 20 or 57, has no case, leaves pd unchanged and returns null.
  /// </summary>
  public static string OverrideValue(this ProtoWorkshop pd, string field, object val) {
    string ret = null;
    // The number taken from the front of the path selects the case, and field is overwritten with
    // what SplitField writes back. Only the nested expression and indexed cases read field again
    // afterwards.
    int field_number = (int) SplitField(field, out field);
    switch(field_number) {
      case 17: {
        // Convert.ToString with the invariant number format turns a number such as 1.5 into "1.5"
        // whatever the device culture is. A null val becomes an empty string rather than null.
        pd.prefab = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "prefab";
        break;
      }
      case 18: {
        pd.name = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "name";
        break;
      }
      case 19: {
        pd.icon = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "icon";
        break;
      }
      case 21: {
        // Convert.ToInt32 rounds a floating val to the nearest integer with ties to even, so 2.5
        // gives 2 and 3.5 gives 4. A null val gives 0, but a string such as "2.5" throws
        // FormatException instead of rounding.
        pd.constructionTimeSeconds = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "constructionTimeSeconds";
        break;
      }
      case 22: {
        pd.constructionAccelerationCashCost = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "constructionAccelerationCashCost";
        break;
      }
      case 30: {
        pd.constructionLoot = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "constructionLoot";
        break;
      }
      case 31: {
        pd.spawnName = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "spawnName";
        break;
      }
      case 41: {
        // If the inner call returns null, string concatenation treats null as empty and ret
        // becomes just "openExpression:". In these nested cases a non-null ret alone therefore
        // does not show that a value was written.
        ret = "openExpression:" + OverrideValue(pd.openExpression, field, val);
        break;
      }
      case 46: {
        pd.startingLevel = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "startingLevel";
        break;
      }
      case 47: {
        pd.infoDialog = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "infoDialog";
        break;
      }
      case 48: {
        pd.freeSlots = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "freeSlots";
        break;
      }
      case 51: {
        ret = "gameboardUnlockExpression:" + OverrideValue(pd.gameboardUnlockExpression, field, val);
        break;
      }
      case 52: {
        ret = "gameboardVisibleExpression:" + OverrideValue(pd.gameboardVisibleExpression, field, val);
        break;
      }
      case 53: {
        ret = "gameboardDestroyExpression:" + OverrideValue(pd.gameboardDestroyExpression, field, val);
        break;
      }
      case 54: {
        // A second number taken from the remaining path is the position in the pair collection.
        // Whatever is left after it decides whether the key or the amount is set.
        int idx = (int)SplitField(field, out field);
        if (field == "0") {
          // KeyValuePair is immutable, so the whole pair is rebuilt and the untouched half is
          // copied from the current entry. A remainder of "0" sets the key, and the cast needs val
          // to be a string or null; any other type throws InvalidCastException.
          pd.gameboardUnlockCosts[idx] = new KeyValuePair<string,int>((string)val, pd.gameboardUnlockCosts[idx].Value);
          ret = "gameboardUnlockCosts." + idx + ".key";
        } else {
          // Any remainder other than "0" sets the amount, so "1" and any other text land here
          // alike. This Convert.ToInt32 gets no format provider, so a string val is parsed with
          // the current culture, unlike the other int members.
          pd.gameboardUnlockCosts[idx] = new KeyValuePair<string,int>(pd.gameboardUnlockCosts[idx].Key, Convert.ToInt32(val));
          ret = "gameboardUnlockCosts." + idx + ".value";
        }
        break;
      }
      case 55: {
        pd.gameboardUnlockHeroId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "gameboardUnlockHeroId";
        break;
      }
      case 56: {
        // Convert.ToBoolean accepts a boxed bool, a number (zero is false, anything else true) or
        // "true"/"false" in any letter case. A string such as "1" throws FormatException, and a
        // null val gives false.
        pd.isGameboardBuilding = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "isGameboardBuilding";
        break;
      }
      case 102: {
        pd.marketIcon = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "marketIcon";
        break;
      }
      case 103: {
        int idx = (int)SplitField(field, out field);
        if (field == "0") {
          pd.purchaseCosts[idx] = new KeyValuePair<string,int>((string)val, pd.purchaseCosts[idx].Value);
          ret = "purchaseCosts." + idx + ".key";
        } else {
          pd.purchaseCosts[idx] = new KeyValuePair<string,int>(pd.purchaseCosts[idx].Key, Convert.ToInt32(val));
          ret = "purchaseCosts." + idx + ".value";
        }
        break;
      }
      case 104: {
        pd.levelUnlock = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "levelUnlock";
        break;
      }
      case 105: {
        pd.showInMarket = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "showInMarket";
        break;
      }
      case 106: {
        ret = "visibleExpression:" + OverrideValue(pd.visibleExpression, field, val);
        break;
      }
      case 107: {
        ret = "buyableExpression:" + OverrideValue(pd.buyableExpression, field, val);
        break;
      }
      case 108: {
        pd.marketPriority = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "marketPriority";
        break;
      }
      case 109: {
        pd.maxInstances = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "maxInstances";
        break;
      }
      case 110: {
        pd.groupName = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "groupName";
        break;
      }
      case 111: {
        pd.groupLimit = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "groupLimit";
        break;
      }
      case 112: {
        pd.buildItem = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "buildItem";
        break;
      }
      case 113: {
        pd.buildAmount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "buildAmount";
        break;
      }
      case 114: {
        pd.sellPrice = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "sellPrice";
        break;
      }
      case 115: {
        pd.suppressAvailabilityAlert = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "suppressAvailabilityAlert";
        break;
      }
      case 116: {
        pd.marketCategory = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "marketCategory";
        break;
      }
      case 117: {
        pd.blobLoadLimit = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "blobLoadLimit";
        break;
      }
      case 118: {
        pd.isGranted = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "isGranted";
        break;
      }
      case 119: {
        ret = "customMarketPrefabExpression:" + OverrideValue(pd.customMarketPrefabExpression, field, val);
        break;
      }
      case 120: {
        pd.customMarketPrefab = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "customMarketPrefab";
        break;
      }
      case 121: {
        pd.overrideMarketPrefab = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "overrideMarketPrefab";
        break;
      }
      case 122: {
        pd.cardDataProtoId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "cardDataProtoId";
        break;
      }
      case 123: {
        ret = "visibleEndtimeExpression:" + OverrideValue(pd.visibleEndtimeExpression, field, val);
        break;
      }
      case 124: {
        pd.expiringTimeKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "expiringTimeKey";
        break;
      }
      case 125: {
        ret = "expiringEndtimeExpression:" + OverrideValue(pd.expiringEndtimeExpression, field, val);
        break;
      }
      case 126: {
        pd.lockedTextOverride = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "lockedTextOverride";
        break;
      }
      case 127: {
        pd.peepSpawner = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "peepSpawner";
        break;
      }
      case 128: {
        pd.expiredDialogPath = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "expiredDialogPath";
        break;
      }
      case 129: {
        pd.backgroundColorOverride = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "backgroundColorOverride";
        break;
      }
      case 130: {
        ret = "purchaseCostAmountMultiplierExpression:" + OverrideValue(pd.purchaseCostAmountMultiplierExpression, field, val);
        break;
      }
      case 131: {
        ret = "overrideMarketPrefabExpression:" + OverrideValue(pd.overrideMarketPrefabExpression, field, val);
        break;
      }
      default: {
        break;
      }
    }
    // ret is still null here only when the field number matched no case.
    return ret;
  }

  /// <summary>
  /// Follows the same numbered dispatch for a workshop level: an int limit, a collection of upgrade
  /// cost pairs handled like the workshop's cost pairs, and two float members.
  /// </summary>
  public static string OverrideValue(this ProtoWorkshopLevel pd, string field, object val) {
    string ret = null;
    int field_number = (int) SplitField(field, out field);
    switch(field_number) {
      case 2: {
        pd.limit = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "limit";
        break;
      }
      case 3: {
        int idx = (int)SplitField(field, out field);
        if (field == "0") {
          pd.upgradeCosts[idx] = new KeyValuePair<string,int>((string)val, pd.upgradeCosts[idx].Value);
          ret = "upgradeCosts." + idx + ".key";
        } else {
          pd.upgradeCosts[idx] = new KeyValuePair<string,int>(pd.upgradeCosts[idx].Key, Convert.ToInt32(val));
          ret = "upgradeCosts." + idx + ".value";
        }
        break;
      }
      case 4: {
        // Convert.ToSingle with the invariant format treats a comma as a thousands separator, so
        // the string "0,25" yields 25 rather than 0.25. A boxed double 0.25 converts directly.
        pd.timeDiscount = Convert.ToSingle(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "timeDiscount";
        break;
      }
      case 5: {
        pd.ingredientDiscount = Convert.ToSingle(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "ingredientDiscount";
        break;
      }
      default: {
        break;
      }
    }
    return ret;
  }

  /// <summary>
  /// Numbering restarts at 2 for this type, as it does for most types here, so the same number
  /// means a different member depending on which overload receives the path.
  /// </summary>
  public static string OverrideValue(this ProtoStorageLevel pd, string field, object val) {
    string ret = null;
    int field_number = (int) SplitField(field, out field);
    switch(field_number) {
      case 2: {
        pd.level = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "level";
        break;
      }
      case 3: {
        pd.totalItems = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "totalItems";
        break;
      }
      case 4: {
        int idx = (int)SplitField(field, out field);
        if (field == "0") {
          pd.upgradeCosts[idx] = new KeyValuePair<string,int>((string)val, pd.upgradeCosts[idx].Value);
          ret = "upgradeCosts." + idx + ".key";
        } else {
          pd.upgradeCosts[idx] = new KeyValuePair<string,int>(pd.upgradeCosts[idx].Key, Convert.ToInt32(val));
          ret = "upgradeCosts." + idx + ".value";
        }
        break;
      }
      case 5: {
        // The enum is set by an unboxing cast, not by Convert. val must be boxed as
        // FarmStorageType or as its exact underlying integer type; a string name or a number boxed
        // as another type throws InvalidCastException.
        pd.type = (FarmStorageType)val;
        ret = "type";
        break;
      }
      default: {
        break;
      }
    }
    return ret;
  }

  /// <summary>
  /// Handles in-app purchase members numbered 2 to 37 with gaps. The single pair collection,
  /// currencyAmounts, uses the same key/amount rule as the workshop cost pairs.
  /// </summary>
  public static string OverrideValue(this ProtoInAppPurchase pd, string field, object val) {
    string ret = null;
    int field_number = (int) SplitField(field, out field);
    switch(field_number) {
      case 2: {
        pd.itemCode = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "itemCode";
        break;
      }
      case 9: {
        pd.icon = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "icon";
        break;
      }
      case 10: {
        pd.showToUser = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "showToUser";
        break;
      }
      case 11: {
        int idx = (int)SplitField(field, out field);
        if (field == "0") {
          // As in the other pair cases, remainder "0" replaces the key and keeps the amount, while
          // any other remainder replaces the amount and keeps the key.
          pd.currencyAmounts[idx] = new KeyValuePair<string,int>((string)val, pd.currencyAmounts[idx].Value);
          ret = "currencyAmounts." + idx + ".key";
        } else {
          pd.currencyAmounts[idx] = new KeyValuePair<string,int>(pd.currencyAmounts[idx].Key, Convert.ToInt32(val));
          ret = "currencyAmounts." + idx + ".value";
        }
        break;
      }
      case 12: {
        pd.percentOff = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "percentOff";
        break;
      }
      case 21: {
        pd.value = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "value";
        break;
      }
      case 22: {
        pd.trackAsStarterPack = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "trackAsStarterPack";
        break;
      }
      case 23: {
        pd.repeatBuyerReplacement = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "repeatBuyerReplacement";
        break;
      }
      case 24: {
        pd.recommend = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "recommend";
        break;
      }
      case 25: {
        // The nested result is prefixed with "customRequirement:", so a caller can see which
        // expression member the inner path went into.
        ret = "customRequirement:" + OverrideValue(pd.customRequirement, field, val);
        break;
      }
      case 26: {
        // Like the other enum members, this needs val already boxed as IAPCardType or its
        // underlying type. An integer from a generic parser boxed as a different type fails the
        // cast.
        pd.cardType = (IAPCardType)val;
        ret = "cardType";
        break;
      }
      case 27: {
        pd.isSaleItem = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "isSaleItem";
        break;
      }
      case 28: {
        pd.levelUnlock = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "levelUnlock";
        break;
      }
      case 29: {
        pd.socialBuyReward = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "socialBuyReward";
        break;
      }
      case 30: {
        pd.twiceIsNiceVariant1 = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "twiceIsNiceVariant1";
        break;
      }
      case 31: {
        pd.twiceIsNiceVariant2 = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "twiceIsNiceVariant2";
        break;
      }
      case 32: {
        pd.twiceIsNiceVariant3 = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "twiceIsNiceVariant3";
        break;
      }
      case 33: {
        pd.twiceIsNiceSelect = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "twiceIsNiceSelect";
        break;
      }
      case 34: {
        pd.twiceIsNiceVariant3Reference = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "twiceIsNiceVariant3Reference";
        break;
      }
      case 35: {
        pd.maxPurchasePerMonth = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "maxPurchasePerMonth";
        break;
      }
      case 36: {
        pd.iapThankYouDialog = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "iapThankYouDialog";
        break;
      }
      case 37: {
        pd.newIcon = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "newIcon";
        break;
      }
      default: {
        break;
      }
    }
    return ret;
  }

  /// <summary>
  /// Sets message-of-the-day members. It mixes Convert-based scalars, one enum cast, one indexed
  /// int collection and three nested expression members.
  /// </summary>
  public static string OverrideValue(this ProtoMotd pd, string field, object val) {
    string ret = null;
    int field_number = (int) SplitField(field, out field);
    switch(field_number) {
      case 2: {
        pd.experimentName = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "experimentName";
        break;
      }
      case 3: {
        int idx = (int)SplitField(field, out field);
        // Unlike the pair collections, the element is written with an unboxing cast. val must be a
        // boxed int exactly; a long, a double or a numeric string throws InvalidCastException.
        pd.variants[idx] = (int)val;
        // The returned text carries the field number, not idx, so it is the same whichever element
        // was written.
        ret = "variants.3";
        break;
      }
      case 4: {
        pd.levelRequirement = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "levelRequirement";
        break;
      }
      case 5: {
        // A null result from the inner overload still yields "customRequirements:" because of how
        // concatenation treats null.
        ret = "customRequirements:" + OverrideValue(pd.customRequirements, field, val);
        break;
      }
      case 6: {
        pd.prefab = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "prefab";
        break;
      }
      case 7: {
        pd.cooldownSeconds = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "cooldownSeconds";
        break;
      }
      case 8: {
        pd.limitedTimeSeconds = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "limitedTimeSeconds";
        break;
      }
      case 10: {
        pd.cardType = (MotdCardType)val;
        ret = "cardType";
        break;
      }
      case 13: {
        pd.marketItemId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "marketItemId";
        break;
      }
      case 14: {
        pd.cardDataProtoId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "cardDataProtoId";
        break;
      }
      case 15: {
        pd.heroName = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "heroName";
        break;
      }
      case 16: {
        pd.heroAnimation = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "heroAnimation";
        break;
      }
      case 17: {
        pd.autopopMaxViews = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "autopopMaxViews";
        break;
      }
      case 18: {
        pd.autopopCooldownSeconds = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "autopopCooldownSeconds";
        break;
      }
      case 19: {
        pd.ignoreGlobalCooldown = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "ignoreGlobalCooldown";
        break;
      }
      case 20: {
        pd.genericMotdDataProtoId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "genericMotdDataProtoId";
        break;
      }
      case 21: {
        ret = "limitedTimeSecondsExpression:" + OverrideValue(pd.limitedTimeSecondsExpression, field, val);
        break;
      }
      case 22: {
        ret = "autopopRequirements:" + OverrideValue(pd.autopopRequirements, field, val);
        break;
      }
      default: {
        break;
      }
    }
    return ret;
  }

  /// <summary>
  /// Field numbers here are independent of ProtoWorkshop's even where member names match. prefab is
  /// 2 here but 17 there, and openExpression is 9 here but 41 there, so a path only works for the
  /// type it targets.
  /// </summary>
  public static string OverrideValue(this ProtoBuilding pd, string field, object val) {
    string ret = null;
    int field_number = (int) SplitField(field, out field);
    switch(field_number) {
      case 2: {
        pd.prefab = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "prefab";
        break;
      }
      case 3: {
        pd.constructionTimeSeconds = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "constructionTimeSeconds";
        break;
      }
      case 4: {
        pd.constructionAccelerationCashCost = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "constructionAccelerationCashCost";
        break;
      }
      case 6: {
        pd.constructionLoot = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "constructionLoot";
        break;
      }
      case 8: {
        pd.levelUnlock = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "levelUnlock";
        break;
      }
      case 9: {
        ret = "openExpression:" + OverrideValue(pd.openExpression, field, val);
        break;
      }
      default: {
        break;
      }
    }
    return ret;
  }

  /// <summary>
  /// Sets only two string members; every other number returns null.
  /// </summary>
  public static string OverrideValue(this ProtoTreasureChest pd, string field, object val) {
    string ret = null;
    int field_number = (int) SplitField(field, out field);
    switch(field_number) {
      case 2: {
        pd.prefab = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "prefab";
        break;
      }
      case 3: {
        pd.lootTableId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "lootTableId";
        break;
      }
      default: {
        break;
      }
    }
    return ret;
  }

  /// <summary>
  /// Sets daily bonus reward members. It includes two nested expressions, an enum cast and an
  /// indexed float collection.
  /// </summary>
  public static string OverrideValue(this ProtoSocialDailyBonusReward pd, string field, object val) {
    string ret = null;
    int field_number = (int) SplitField(field, out field);
    switch(field_number) {
      case 2: {
        pd.itemId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "itemId";
        break;
      }
      case 3: {
        pd.amount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "amount";
        break;
      }
      case 4: {
        ret = "filterExpression:" + OverrideValue(pd.filterExpression, field, val);
        break;
      }
      case 5: {
        // The unboxing cast needs val boxed as SocialDailyBonusRewardType or its exact underlying
        // type.
        pd.category = (SocialDailyBonusRewardType)val;
        ret = "category";
        break;
      }
      case 6: {
        pd.spinLevel = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "spinLevel";
        break;
      }
      case 7: {
        int idx = (int)SplitField(field, out field);
        // The (float) cast needs a boxed float. A boxed double such as 0.5 throws here, whereas
        // ProtoRandomCard's chance goes through Convert.ToSingle and accepts it.
        pd.dropRates[idx] = (float)val;
        // The result text is fixed to the field number and does not include idx.
        ret = "dropRates.7";
        break;
      }
      case 12: {
        pd.maxLevel = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "maxLevel";
        break;
      }
      case 13: {
        ret = "amountExpression:" + OverrideValue(pd.amountExpression, field, val);
        break;
      }
      default: {
        break;
      }
    }
    return ret;
  }

  /// <summary>
  /// Sets three string members through Convert.ToString; a null val stores an empty string.
  /// </summary>
  public static string OverrideValue(this ProtoFacebookObject pd, string field, object val) {
    string ret = null;
    int field_number = (int) SplitField(field, out field);
    switch(field_number) {
      case 2: {
        pd.action = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "action";
        break;
      }
      case 3: {
        pd.objtype = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "objtype";
        break;
      }
      case 4: {
        pd.image = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "image";
        break;
      }
      default: {
        break;
      }
    }
    return ret;
  }

  /// <summary>
  /// Only field number 1 is recognised. ProtoTargetedIAP case 2 reaches this overload with the path
  /// that remains after the package index.
  /// </summary>
  public static string OverrideValue(this ProtoTargetedIAPInfo pd, string field, object val) {
    string ret = null;
    int field_number = (int) SplitField(field, out field);
    switch(field_number) {
      case 1: {
        pd.IAPPackageName = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "IAPPackageName";
        break;
      }
      default: {
        break;
      }
    }
    return ret;
  }

  /// <summary>
  /// Sets targeted purchase data, where three members are enums set by unboxing casts and one is a
  /// collection of ProtoTargetedIAPInfo elements.
  /// </summary>
  public static string OverrideValue(this ProtoTargetedIAP pd, string field, object val) {
    string ret = null;
    int field_number = (int) SplitField(field, out field);
    switch(field_number) {
      case 2: {
        int idx = (int)SplitField(field, out field);
        // The element overload's result is discarded and the fixed text is returned either way.
        // For example, a remainder starting with 2 matches nothing in ProtoTargetedIAPInfo, yet
        // "IAPPackages.2" comes back.
        OverrideValue(pd.IAPPackages[idx], field, val);
        ret = "IAPPackages.2";
        break;
      }
      case 3: {
        pd.IAPType = (TargetedIAPType)val;
        ret = "IAPType";
        break;
      }
      case 4: {
        ret = "requirements:" + OverrideValue(pd.requirements, field, val);
        break;
      }
      case 5: {
        // Both this cast and the next need val boxed as the exact enum or its underlying type.
        pd.category = (PlayerPurchaseCategory)val;
        ret = "category";
        break;
      }
      case 6: {
        pd.tier = (PlayerPurchaseTier)val;
        ret = "tier";
        break;
      }
      default: {
        break;
      }
    }
    return ret;
  }

  /// <summary>
  /// A tuning entry holds either a string member (2) or an expression member (3), and the
  /// expression's path goes to its own overload.
  /// </summary>
  public static string OverrideValue(this ProtoTuning pd, string field, object val) {
    string ret = null;
    int field_number = (int) SplitField(field, out field);
    switch(field_number) {
      case 2: {
        pd.stringValue = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "stringValue";
        break;
      }
      case 3: {
        ret = "expressionValue:" + OverrideValue(pd.expressionValue, field, val);
        break;
      }
      default: {
        break;
      }
    }
    return ret;
  }

  /// <summary>
  /// Sets level-up dialog members, including two indexed string collections and an indexed
  /// collection of expressions.
  /// </summary>
  public static string OverrideValue(this ProtoCustomLevelUpDialog pd, string field, object val) {
    string ret = null;
    int field_number = (int) SplitField(field, out field);
    switch(field_number) {
      case 2: {
        pd.level = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "level";
        break;
      }
      case 3: {
        pd.type = (CustomLevelUpDialogType)val;
        ret = "type";
        break;
      }
      case 4: {
        pd.cameraTarget = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "cameraTarget";
        break;
      }
      case 5: {
        pd.buttonLocText = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "buttonLocText";
        break;
      }
      case 6: {
        int idx = (int)SplitField(field, out field);
        // (string)val accepts null or any string and throws InvalidCastException for other types.
        // featureIcons and featureLocTexts are written independently, so nothing here keeps them
        // the same length.
        pd.featureIcons[idx] = (string)val;
        ret = "featureIcons.6";
        break;
      }
      case 7: {
        int idx = (int)SplitField(field, out field);
        pd.featureLocTexts[idx] = (string)val;
        ret = "featureLocTexts.7";
        break;
      }
      case 8: {
        pd.autoTapAfterPan = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "autoTapAfterPan";
        break;
      }
      case 9: {
        // cameraZoom is an int, so a fractional val such as 1.5 is rounded by Convert.ToInt32 to
        // 2, ties going to even.
        pd.cameraZoom = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "cameraZoom";
        break;
      }
      case 10: {
        ret = "cameraPanEnabledExpression:" + OverrideValue(pd.cameraPanEnabledExpression, field, val);
        break;
      }
      case 11: {
        int idx = (int)SplitField(field, out field);
        // As with IAPPackages, the element overload's result is dropped, so
        // "featureEnabledExpressions.11" is returned whether or not the element changed.
        OverrideValue(pd.featureEnabledExpressions[idx], field, val);
        ret = "featureEnabledExpressions.11";
        break;
      }
      case 12: {
        pd.awardItemsLootTable = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "awardItemsLootTable";
        break;
      }
      default: {
        break;
      }
    }
    return ret;
  }

  /// <summary>
  /// Returns null without reading field or val and leaves pd unchanged, so a caller sees the same
  /// result as for an unrecognised field.
  /// </summary>
  public static string OverrideValue(this ProtoDataOverride pd, string field, object val) {
    string ret = null;
    return ret;
  }

  /// <summary>
  /// Behaves the same way: it returns null and nothing in pd is written.
  /// </summary>
  public static string OverrideValue(this ProtoDataOverrideTable pd, string field, object val) {
    string ret = null;
    return ret;
  }

  /// <summary>
  /// Sets one card entry. chance is converted with Convert.ToSingle, so an int, double or
  /// invariant-format string all work.
  /// </summary>
  public static string OverrideValue(this ProtoRandomCard pd, string field, object val) {
    string ret = null;
    int field_number = (int) SplitField(field, out field);
    switch(field_number) {
      case 1: {
        pd.item = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "item";
        break;
      }
      case 2: {
        // A string such as "0.1" parses as 0.1 under the invariant format, while "0,1" parses as 1
        // because the comma is read as a thousands separator.
        pd.chance = Convert.ToSingle(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "chance";
        break;
      }
      case 3: {
        pd.amount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "amount";
        break;
      }
      case 4: {
        ret = "filterExpression:" + OverrideValue(pd.filterExpression, field, val);
        break;
      }
      case 5: {
        pd.chanceGroup = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "chanceGroup";
        break;
      }
      default: {
        break;
      }
    }
    return ret;
  }

  /// <summary>
  /// Sets deck members. The cards collection is reached by an index and then handed to the
  /// element's own overload.
  /// </summary>
  public static string OverrideValue(this ProtoDeckOfCards pd, string field, object val) {
    string ret = null;
    int field_number = (int) SplitField(field, out field);
    switch(field_number) {
      case 2: {
        int idx = (int)SplitField(field, out field);
        // A path whose next parts are an index and then 1 sets that card's item through the
        // ProtoRandomCard-style dispatch. The inner result is discarded and "cards.2" is returned
        // regardless.
        OverrideValue(pd.cards[idx], field, val);
        ret = "cards.2";
        break;
      }
      case 3: {
        pd.deckSize = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "deckSize";
        break;
      }
      case 4: {
        pd.icon = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "icon";
        break;
      }
      case 5: {
        pd.prefab = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "prefab";
        break;
      }
      case 6: {
        pd.isDeterministic = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
        ret = "isDeterministic";
        break;
      }
      case 7: {
        ret = "shufflePruneExpression:" + OverrideValue(pd.shufflePruneExpression, field, val);
        break;
      }
      default: {
        break;
      }
    }
    return ret;
  }
}
