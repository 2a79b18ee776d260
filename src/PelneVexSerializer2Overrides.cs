/*
 * Assigns one field of a proto object from a loosely typed value, picking the field by a path
 * string instead of a member known at compile time. Each OverrideValue overload calls SplitField
 * on the path and switches on the integer it returns. It then converts the value to the field's
 * type and stores it, or hands the remaining path to a nested object's own OverrideValue. The
 * returned string names what was changed, with the parent field prefixed for nested objects, and
 * is null when no case matches. ProtoDecoration and ProtoMill handle tags 102 to 131 identically,
 * so such a path reaches the same-named field in either.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

// Extension methods that implement OverrideValue() for proto objects,
// which allow fields of this object to be modified without knowing their
// type at compile time.
public static partial class PelneVexSerializer2Overrides
{
	/// <summary>
	/// Sets one field of a hero loot entry from val, chosen by the integer tag SplitField takes
	/// from field; expression tags pass the rest of the path on. Returns the changed field's name,
	/// or null with pd left untouched when the tag has no case.
	/// </summary>
	public static string OverrideValue(this ProtoHeroLootInfo pd, string field, System.Object val)
	{
		// Stays null unless a case matches, so a null result tells the caller that nothing was
		// assigned.
		string childField = null;
		string subfield;
		// SplitField returns the tag for this level and writes the remaining path into subfield;
		// only the expression cases read subfield, and the plain field cases ignore it.
		switch (field.SplitField(out subfield))
		{
			case 1:
				// The invariant number format keeps conversion independent of the device culture;
				// Convert.ToString formats a non-string val, so an int 5 is stored as "5".
				pd.item = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "item";
				break;
			case 2:
				// A string such as "12" parses to 12, a double 2.5 is rounded to even by
				// Convert.ToInt32 and becomes 2, and text like "abc" throws FormatException. A
				// value beyond the int range throws OverflowException; either exception leaves the
				// field as it was.
				pd.amount = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "amount";
				break;
			case 3:
				// Convert.ToBoolean takes "True" or "False" in any letter case from a string and
				// treats any nonzero number as true, so 0 gives false and 3 gives true.
				pd.showInUI = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "showInUI";
				break;
			case 4:
				pd.dooberAmount = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "dooberAmount";
				break;
			case 5:
				pd.maxDoober = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "maxDoober";
				break;
			case 6:
				// The nested expression applies the remaining path itself, and its returned name
				// is appended after the colon. If it returns null, the result is just
				// "filterExpression:", because concatenating null adds nothing.
				childField = "filterExpression:" + pd.filterExpression.OverrideValue(subfield, val);
				break;
			case 7:
				childField = "amountExpression:" + pd.amountExpression.OverrideValue(subfield, val);
				break;
			case 8:
				pd.bypassLevelCheck = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "bypassLevelCheck";
				break;
			case 9:
				pd.allowMaxOverflow = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "allowMaxOverflow";
				break;
			case 10:
				pd.isSpecialItem = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "isSpecialItem";
				break;
			case 11:
				// With the invariant format, "0.25" parses to 0.25f even where the current culture
				// uses a comma as the decimal separator.
				pd.dropRate = System.Convert.ToSingle(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "dropRate";
				break;
			case 12:
				childField = "dropRateExpression:" + pd.dropRateExpression.OverrideValue(subfield, val);
				break;
			// Tag 13 has no case, so a path whose tag is 13 changes nothing and returns null.
			case 14:
				pd.guaranteeWithBigPOISkip = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "guaranteeWithBigPOISkip";
				break;
			case 15:
				pd.hero = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "hero";
				break;
			case 16:
				pd.addAmount = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "addAmount";
				break;
			case 17:
				pd.firstTimeGuarantee = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "firstTimeGuarantee";
				break;
			case 18:
				pd.heroType = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "heroType";
				break;
		}
		// The returned name depends only on which case matched, not on whether the new value
		// differs from the old one.
		return childField;
	}
	
	/// <summary>
	/// Sets one field of a loot table. Tags 2 to 4 descend into one element of a drop collection,
	/// and tag 7 edits one purchase cost pair. Tag 1 and any other unlisted tag return null without
	/// changes.
	/// </summary>
	public static string OverrideValue(this ProtoLootTable pd, string field, System.Object val)
	{
		string childField = null;
		string subfield;
		switch (field.SplitField(out subfield))
		{
			case 2:
			{
				// A second SplitField on the remaining path yields the element index and
				// overwrites subfield with what follows it, and that remainder is then applied to
				// the chosen element.
				int index = subfield.SplitField(out subfield);
				// The index goes straight to the collection's indexer with no range check here,
				// and the element's own returned name is discarded.
				pd.fixedDrops[index].OverrideValue(subfield, val);
				// The returned name is the same fixed text whatever the index or the element
				// field, so it does not identify which drop changed.
				childField = "fixedDrops.2";
				break;
			}
			case 3:
			{
				int index = subfield.SplitField(out subfield);
				pd.randomDrops[index].OverrideValue(subfield, val);
				childField = "randomDrops.3";
				break;
			}
			case 4:
			{
				int index = subfield.SplitField(out subfield);
				pd.heroDrops[index].OverrideValue(subfield, val);
				childField = "heroDrops.4";
				break;
			}
			case 5:
				pd.icon = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "icon";
				break;
			case 6:
				pd.prefab = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "prefab";
				break;
			case 7:
			{
				// After the index, the remainder selects half of the pair: exactly "0" selects the
				// key, and any other remainder selects the integer amount.
				int index = subfield.SplitField(out subfield);
				if (subfield == "0")
				{
					// KeyValuePair is immutable, so the whole pair is rebuilt with the new key and
					// the old amount and written back into the same slot. val must already be a
					// string or null, because the direct cast throws InvalidCastException on
					// anything else.
					pd.purchaseCosts[index] = new KeyValuePair<string, int>((string)val, pd.purchaseCosts[index].Value);
					// The name includes the index, so editing the key at index 1 returns
					// "purchaseCosts.1.key".
					childField = "purchaseCosts." + index + ".key";
				}
				else
				{
					// Unlike the other integer fields, this conversion passes no format provider,
					// so a string val is parsed with the current culture. Editing the amount at
					// index 1 returns "purchaseCosts.1.value".
					pd.purchaseCosts[index] = new KeyValuePair<string, int>(pd.purchaseCosts[index].Key, System.Convert.ToInt32(val));
					childField = "purchaseCosts." + index + ".value";
				}
				break;
			}
			case 8:
				pd.groups = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "groups";
				break;
		}
		return childField;
	}
	
	/// <summary>
	/// Sets one field of a decoration. Tags 2 to 4 cover its own display fields and group limit
	/// expression. Tags 102 to 131 are market settings such as price, visibility, limits and
	/// expiry, handled exactly as in the ProtoMill overload. Any other tag returns null.
	/// </summary>
	public static string OverrideValue(this ProtoDecoration pd, string field, System.Object val)
	{
		string childField = null;
		string subfield;
		switch (field.SplitField(out subfield))
		{
			case 2:
				pd.icon = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "icon";
				break;
			case 3:
				pd.prefab = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "prefab";
				break;
			case 4:
				// As with every expression tag, the expression applies the remaining path itself,
				// and its reported name follows "groupLimitExpression:".
				childField = "groupLimitExpression:" + pd.groupLimitExpression.OverrideValue(subfield, val);
				break;
			case 102:
				pd.marketIcon = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "marketIcon";
				break;
			case 103:
			{
				int index = subfield.SplitField(out subfield);
				// The pair is handled as in ProtoLootTable: "0" edits the key by direct cast, and
				// anything else edits the amount through current-culture conversion.
				if (subfield == "0")
				{
					pd.purchaseCosts[index] = new KeyValuePair<string, int>((string)val, pd.purchaseCosts[index].Value);
					childField = "purchaseCosts." + index + ".key";
				}
				else
				{
					pd.purchaseCosts[index] = new KeyValuePair<string, int>(pd.purchaseCosts[index].Key, System.Convert.ToInt32(val));
					childField = "purchaseCosts." + index + ".value";
				}
				break;
			}
			case 104:
				pd.levelUnlock = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "levelUnlock";
				break;
			case 105:
				pd.showInMarket = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "showInMarket";
				break;
			case 106:
				childField = "visibleExpression:" + pd.visibleExpression.OverrideValue(subfield, val);
				break;
			case 107:
				childField = "buyableExpression:" + pd.buyableExpression.OverrideValue(subfield, val);
				break;
			case 108:
				pd.marketPriority = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "marketPriority";
				break;
			case 109:
				pd.maxInstances = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "maxInstances";
				break;
			case 110:
				pd.groupName = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "groupName";
				break;
			case 111:
				pd.groupLimit = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "groupLimit";
				break;
			case 112:
				pd.buildItem = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "buildItem";
				break;
			case 113:
				pd.buildAmount = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "buildAmount";
				break;
			case 114:
				pd.sellPrice = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "sellPrice";
				break;
			case 115:
				pd.suppressAvailabilityAlert = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "suppressAvailabilityAlert";
				break;
			case 116:
				pd.marketCategory = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "marketCategory";
				break;
			case 117:
				pd.blobLoadLimit = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "blobLoadLimit";
				break;
			case 118:
				pd.isGranted = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "isGranted";
				break;
			case 119:
				childField = "customMarketPrefabExpression:" + pd.customMarketPrefabExpression.OverrideValue(subfield, val);
				break;
			case 120:
				pd.customMarketPrefab = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "customMarketPrefab";
				break;
			case 121:
				pd.overrideMarketPrefab = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "overrideMarketPrefab";
				break;
			case 122:
				pd.cardDataProtoId = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "cardDataProtoId";
				break;
			case 123:
				childField = "visibleEndtimeExpression:" + pd.visibleEndtimeExpression.OverrideValue(subfield, val);
				break;
			case 124:
				pd.expiringTimeKey = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "expiringTimeKey";
				break;
			case 125:
				childField = "expiringEndtimeExpression:" + pd.expiringEndtimeExpression.OverrideValue(subfield, val);
				break;
			case 126:
				pd.lockedTextOverride = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "lockedTextOverride";
				break;
			case 127:
				pd.peepSpawner = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "peepSpawner";
				break;
			case 128:
				pd.expiredDialogPath = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "expiredDialogPath";
				break;
			case 129:
				pd.backgroundColorOverride = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "backgroundColorOverride";
				break;
			case 130:
				childField = "purchaseCostAmountMultiplierExpression:" + pd.purchaseCostAmountMultiplierExpression.OverrideValue(subfield, val);
				break;
			case 131:
				childField = "overrideMarketPrefabExpression:" + pd.overrideMarketPrefabExpression.OverrideValue(subfield, val);
				break;
		}
		// Null here means no tag matched and the decoration is unchanged.
		return childField;
	}
	
	/// <summary>
	/// Sets one field of a mill. Tags below 102 cover recipes, construction, sounds and visuals.
	/// Tags 102 to 131 are the market block shared tag for tag with ProtoDecoration. Unlisted tags
	/// such as 1 or 20 return null.
	/// </summary>
	public static string OverrideValue(this ProtoMill pd, string field, System.Object val)
	{
		string childField = null;
		string subfield;
		switch (field.SplitField(out subfield))
		{
			// The recipe element receives the path left after its index, but its returned name is
			// dropped and the fixed text "recipeList.2" is returned instead.
			case 2:
			{
				int index = subfield.SplitField(out subfield);
				pd.recipeList[index].OverrideValue(subfield, val);
				childField = "recipeList.2";
				break;
			}
			case 17:
				pd.prefab = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "prefab";
				break;
			case 19:
				pd.icon = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "icon";
				break;
			case 21:
				// A fractional string such as "1.5" throws FormatException here rather than
				// rounding, while a double 1.5 is rounded to even and gives 2 seconds.
				pd.constructionTimeSeconds = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "constructionTimeSeconds";
				break;
			case 22:
				pd.constructionAccelerationCashCost = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "constructionAccelerationCashCost";
				break;
			case 30:
				pd.constructionLoot = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "constructionLoot";
				break;
			case 45:
				pd.onTapToolInteractSound = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "onTapToolInteractSound";
				break;
			case 46:
				pd.onTapToolCompleteSound = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "onTapToolCompleteSound";
				break;
			case 52:
				pd.collectSound = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "collectSound";
				break;
			case 57:
				pd.allowKeyBuyout = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "allowKeyBuyout";
				break;
			case 58:
				pd.visual = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "visual";
				break;
			case 59:
				pd.visualUI = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "visualUI";
				break;
			case 60:
				// The limited-time expression takes the remaining path, and its reported name
				// follows the colon, just like the other expression fields.
				childField = "limitedTimeExpression:" + pd.limitedTimeExpression.OverrideValue(subfield, val);
				break;
			case 61:
				pd.altVisual = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "altVisual";
				break;
			case 62:
				pd.altVisualUI = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "altVisualUI";
				break;
			case 63:
				childField = "altVisualExpression:" + pd.altVisualExpression.OverrideValue(subfield, val);
				break;
			case 64:
				pd.startHarvestable = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "startHarvestable";
				break;
			case 65:
				pd.finishCostOverride = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "finishCostOverride";
				break;
			case 66:
				pd.ruinId = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "ruinId";
				break;
			case 67:
				pd.groupDisplayName = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "groupDisplayName";
				break;
			case 68:
				// limitedTimeDuration is handled like the expressions: the remaining path goes to
				// its own OverrideValue, and its name is reported after the colon.
				childField = "limitedTimeDuration:" + pd.limitedTimeDuration.OverrideValue(subfield, val);
				break;
			case 69:
				pd.visualHeadUI = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "visualHeadUI";
				break;
			// From here to the end, the cases repeat the ProtoDecoration market block with the
			// same tags, conversions and returned names.
			case 102:
				pd.marketIcon = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "marketIcon";
				break;
			case 103:
			{
				int index = subfield.SplitField(out subfield);
				// Exactly "0" after the index selects the string key; any other remainder selects
				// the integer amount.
				if (subfield == "0")
				{
					// The pair is rebuilt whole because KeyValuePair cannot be changed in place,
					// and the key must already be a string for the cast to succeed.
					pd.purchaseCosts[index] = new KeyValuePair<string, int>((string)val, pd.purchaseCosts[index].Value);
					childField = "purchaseCosts." + index + ".key";
				}
				else
				{
					// This conversion uses the current culture, since no format provider is
					// passed, unlike the other integer fields in this method.
					pd.purchaseCosts[index] = new KeyValuePair<string, int>(pd.purchaseCosts[index].Key, System.Convert.ToInt32(val));
					childField = "purchaseCosts." + index + ".value";
				}
				break;
			}
			case 104:
				pd.levelUnlock = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "levelUnlock";
				break;
			case 105:
				pd.showInMarket = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "showInMarket";
				break;
			case 106:
				childField = "visibleExpression:" + pd.visibleExpression.OverrideValue(subfield, val);
				break;
			case 107:
				childField = "buyableExpression:" + pd.buyableExpression.OverrideValue(subfield, val);
				break;
			case 108:
				pd.marketPriority = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "marketPriority";
				break;
			case 109:
				pd.maxInstances = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "maxInstances";
				break;
			case 110:
				pd.groupName = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "groupName";
				break;
			case 111:
				pd.groupLimit = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "groupLimit";
				break;
			case 112:
				pd.buildItem = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "buildItem";
				break;
			case 113:
				pd.buildAmount = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "buildAmount";
				break;
			case 114:
				pd.sellPrice = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "sellPrice";
				break;
			case 115:
				pd.suppressAvailabilityAlert = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "suppressAvailabilityAlert";
				break;
			case 116:
				pd.marketCategory = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "marketCategory";
				break;
			case 117:
				pd.blobLoadLimit = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "blobLoadLimit";
				break;
			case 118:
				pd.isGranted = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "isGranted";
				break;
			case 119:
				childField = "customMarketPrefabExpression:" + pd.customMarketPrefabExpression.OverrideValue(subfield, val);
				break;
			case 120:
				pd.customMarketPrefab = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "customMarketPrefab";
				break;
			case 121:
				pd.overrideMarketPrefab = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "overrideMarketPrefab";
				break;
			case 122:
				pd.cardDataProtoId = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "cardDataProtoId";
				break;
			case 123:
				childField = "visibleEndtimeExpression:" + pd.visibleEndtimeExpression.OverrideValue(subfield, val);
				break;
			case 124:
				pd.expiringTimeKey = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "expiringTimeKey";
				break;
			case 125:
				childField = "expiringEndtimeExpression:" + pd.expiringEndtimeExpression.OverrideValue(subfield, val);
				break;
			case 126:
				pd.lockedTextOverride = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "lockedTextOverride";
				break;
			case 127:
				pd.peepSpawner = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "peepSpawner";
				break;
			case 128:
				pd.expiredDialogPath = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "expiredDialogPath";
				break;
			case 129:
				pd.backgroundColorOverride = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "backgroundColorOverride";
				break;
			case 130:
				childField = "purchaseCostAmountMultiplierExpression:" + pd.purchaseCostAmountMultiplierExpression.OverrideValue(subfield, val);
				break;
			case 131:
				childField = "overrideMarketPrefabExpression:" + pd.overrideMarketPrefabExpression.OverrideValue(subfield, val);
				break;
		}
		// Returns null when the tag matched none of the cases, leaving the mill unchanged.
		return childField;
	}
}
