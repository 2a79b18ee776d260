/*
 * Applies one override to a hero, hero-house or merchant proto object by following a field path.
 * Each OverrideValue method asks SplitField to turn the path into an int key plus a remainder
 * (nextField), converts val and writes the member the key selects. It then returns a readable name
 * of what changed, or null when the key matches no case. Keys that point at a nested expression or
 * list element pass the remainder to that member's own OverrideValue, so one path can descend
 * several levels, with the child's result appended after a "name:" prefix. Keys 102 through 131
 * form a block repeated with the same meaning in the ProtoHero, ProtoHeroHouse and ProtoMerchant
 * methods, while lower keys are per type: prefab is 3 for heroes and houses but 17 for merchants.
 * Numeric conversions pass invariant number formatting, so override data reads the same whatever
 * the machine culture.
 */
using System.Collections.Generic;
using System;
using System.Globalization;

public static partial class PelneVexSerializer2Overrides {

	/// <summary>
	/// Sets one member of a hero proto chosen by the int key SplitField takes from field,
	/// converting val to that member's type, and returns the member name so the caller can record
	/// what changed. A key that matches no case falls through the switch and leaves obj untouched.
	/// Conversion errors are not caught here: a val such as "abc" for an int member throws from
	/// Convert before the assignment, so the member keeps its old value.
	/// </summary>
	public static string OverrideValue( this ProtoHero obj, string field, object val ) {
		// Stays null unless a case matches, which is what distinguishes an unknown key from a
		// handled one in the return value.
		string overrideField = null;
		string nextField;
		// nextField receives what SplitField leaves after the key; only the nested and indexed
		// cases read it, and the scalar cases ignore it.
		switch( SplitField(field, out nextField) ) {
			case 2:
				// Passing InvariantCulture.NumberFormat keeps number-to-string output culture
				// independent, so a float val of 1.5 becomes "1.5" even where the machine culture
				// writes a comma separator.
				obj.icon = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "icon";
				break;
			case 3:
				obj.prefab = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "prefab";
				break;
			case 21:
				// Hands the rest of the path to the expression's own OverrideValue and prefixes
				// its result, so a child result of "x" becomes "limitedTimeExpression:x"; a null
				// child result leaves just "limitedTimeExpression:", because string concatenation
				// treats null as empty.
				overrideField = "limitedTimeExpression:" + obj.limitedTimeExpression.OverrideValue( nextField, val );
				break;
			case 22:
				// A second SplitField call consumes the element index from the remaining path, so
				// an index of 1 writes specialItems[1]; the label returned is the fixed
				// "specialItems.22", which carries the case key rather than that index.
				int i = SplitField(nextField, out nextField);
				// A direct cast rather than Convert, so val must already be a string or null; any
				// other type throws InvalidCastException.
				obj.specialItems[i] = (string)val;
				overrideField = "specialItems.22";
				break;
			case 23:
				// The value is not converted here; it reaches whichever member the duration's own
				// OverrideValue selects from the remaining path.
				overrideField = "limitedTimeDuration:" + obj.limitedTimeDuration.OverrideValue( nextField, val );
				break;
			case 24:
				overrideField = "lendingEligibilityExpression:" + obj.lendingEligibilityExpression.OverrideValue( nextField, val );
				break;
			case 25:
				// Convert.ToBoolean accepts a bool, a number (0 is false, anything else true) or
				// the strings "True" and "False" in any letter case; other strings throw
				// FormatException.
				obj.canLend = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "canLend";
				break;
			case 26:
				obj.nameColor = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "nameColor";
				break;
			case 27:
				obj.purchaseConfirmPrefab = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "purchaseConfirmPrefab";
				break;
			case 28:
				// Parsed with invariant rules, so the string "0.75" gives 0.75f on every machine
				// rather than failing where a comma is the decimal separator.
				obj.purchaseConfirmAnchorScale = Convert.ToSingle(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "purchaseConfirmAnchorScale";
				break;
			case 31:
				obj.gender = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "gender";
				break;
			case 32:
				// Unboxing cast: val must be a boxed HeroType or a boxed value of exactly the
				// enum's underlying integer type; a string or an integer of another width throws
				// InvalidCastException.
				obj.heroType = (HeroType)val;
				overrideField = "heroType";
				break;
			case 33:
				// Convert.ToInt32 rounds fractional input to the nearest even integer, so 2.5
				// becomes 2 and 3.5 becomes 4, and values outside the int range throw
				// OverflowException.
				obj.sortPriority = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "sortPriority";
				break;
			case 34:
				obj.unlockWithRuin = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "unlockWithRuin";
				break;
			case 35:
				obj.heroHouse = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "heroHouse";
				break;
			case 36:
				obj.reservedHeroHousePosition = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "reservedHeroHousePosition";
				break;
			case 37:
				obj.visual = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "visual";
				break;
			case 38:
				obj.visualUI = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "visualUI";
				break;
			case 39:
				obj.altVisual = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "altVisual";
				break;
			case 40:
				obj.altVisualUI = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "altVisualUI";
				break;
			case 41:
				overrideField = "altVisualExpression:" + obj.altVisualExpression.OverrideValue( nextField, val );
				break;
			case 42:
				obj.visualHeadUI = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "visualHeadUI";
				break;
			case 43:
				obj.overrideHeroId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "overrideHeroId";
				break;
			case 45:
				obj.expirationMotdId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "expirationMotdId";
				break;
			case 46:
				obj.customPurchaseLocKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "customPurchaseLocKey";
				break;
			case 47:
				obj.isTemp = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "isTemp";
				break;
			// Keys 102 to 131 repeat case for case in the ProtoHeroHouse and ProtoMerchant methods
			// below; keeping the three in step keeps a key pointing at the same member whatever
			// the target type.
			case 102:
				obj.marketIcon = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "marketIcon";
				break;
			case 103:
				// Entries are KeyValuePair values, which cannot be changed in place, so either
				// half is updated by building a new pair that copies the other half from the
				// current entry. After the index is taken, a remainder of exactly "0" selects the
				// key and any other remainder selects the amount. For example, index 2, remainder
				// "1" and val 50 keep entry 2's key, set its amount to 50 and return
				// "purchaseCosts.2.value".
				int j = SplitField(nextField, out nextField);
				if( nextField == "0" ) {
					// (string)val requires a string or null; the entry's existing amount is
					// carried over unchanged.
					obj.purchaseCosts[j] = new KeyValuePair<string, int>((string)val, obj.purchaseCosts[j].Value);
					overrideField = "purchaseCosts." + j + ".key";
				} else {
					// Only the amount changes; the key is copied from the current entry at index
					// j.
					obj.purchaseCosts[j] = new KeyValuePair<string, int>(obj.purchaseCosts[j].Key, Convert.ToInt32(val));
					overrideField = "purchaseCosts." + j + ".value";
				}
				break;
			case 104:
				obj.levelUnlock = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "levelUnlock";
				break;
			case 105:
				obj.showInMarket = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "showInMarket";
				break;
			case 106:
				// Same prefixing as the other nested cases: the label names the expression and
				// then whatever its own OverrideValue reports.
				overrideField = "visibleExpression:" + obj.visibleExpression.OverrideValue( nextField, val );
				break;
			case 107:
				overrideField = "buyableExpression:" + obj.buyableExpression.OverrideValue( nextField, val );
				break;
			case 108:
				obj.marketPriority = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "marketPriority";
				break;
			case 109:
				obj.maxInstances = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "maxInstances";
				break;
			case 110:
				obj.groupName = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "groupName";
				break;
			case 111:
				obj.groupLimit = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "groupLimit";
				break;
			case 112:
				obj.buildItem = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "buildItem";
				break;
			case 113:
				obj.buildAmount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "buildAmount";
				break;
			case 114:
				obj.sellPrice = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "sellPrice";
				break;
			case 115:
				obj.suppressAvailabilityAlert = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "suppressAvailabilityAlert";
				break;
			case 116:
				obj.marketCategory = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "marketCategory";
				break;
			case 117:
				obj.blobLoadLimit = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "blobLoadLimit";
				break;
			case 118:
				obj.isGranted = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "isGranted";
				break;
			case 119:
				overrideField = "customMarketPrefabExpression:" + obj.customMarketPrefabExpression.OverrideValue( nextField, val );
				break;
			case 120:
				obj.customMarketPrefab = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "customMarketPrefab";
				break;
			case 121:
				obj.overrideMarketPrefab = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "overrideMarketPrefab";
				break;
			case 122:
				obj.cardDataProtoId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "cardDataProtoId";
				break;
			case 123:
				overrideField = "visibleEndtimeExpression:" + obj.visibleEndtimeExpression.OverrideValue( nextField, val );
				break;
			case 124:
				obj.expiringTimeKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "expiringTimeKey";
				break;
			case 125:
				overrideField = "expiringEndtimeExpression:" + obj.expiringEndtimeExpression.OverrideValue( nextField, val );
				break;
			case 126:
				obj.lockedTextOverride = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "lockedTextOverride";
				break;
			case 127:
				obj.peepSpawner = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "peepSpawner";
				break;
			case 128:
				obj.expiredDialogPath = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "expiredDialogPath";
				break;
			case 129:
				obj.backgroundColorOverride = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "backgroundColorOverride";
				break;
			case 130:
				overrideField = "purchaseCostAmountMultiplierExpression:" + obj.purchaseCostAmountMultiplierExpression.OverrideValue( nextField, val );
				break;
			case 131:
				overrideField = "overrideMarketPrefabExpression:" + obj.overrideMarketPrefabExpression.OverrideValue( nextField, val );
				break;
		}
		// Holds a member name for scalar keys, a prefixed chain for nested keys, or null when no
		// case matched.
		return overrideField;
	}

	/// <summary>
	/// Same scheme for hero houses. Keys 2 and 3 mean icon and prefab as in ProtoHero, the keys
	/// from 21 to 30 are house-specific, and 102 to 131 repeat the shared market block. A key valid
	/// for a hero, such as 47, matches no case here and returns null.
	/// </summary>
	public static string OverrideValue( this ProtoHeroHouse obj, string field, object val ) {
		string overrideField = null;
		string nextField;
		switch( SplitField(field, out nextField) ) {
			case 2:
				obj.icon = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "icon";
				break;
			case 3:
				obj.prefab = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "prefab";
				break;
			case 21:
				// Numeric strings such as "3600" parse under invariant rules; a fractional double
				// is rounded to even before it is stored.
				obj.constructionTimeSeconds = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "constructionTimeSeconds";
				break;
			case 22:
				obj.constructionAccelerationCashCost = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "constructionAccelerationCashCost";
				break;
			case 24:
				obj.constructionLoot = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "constructionLoot";
				break;
			case 25:
				break;
			case 26:
				// The rest of the path goes to visualUnlockExpression's own OverrideValue, and its
				// result follows the "visualUnlockExpression:" prefix.
				overrideField = "visualUnlockExpression:" + obj.visualUnlockExpression.OverrideValue( nextField, val );
				break;
			case 29:
				obj.customIntroMotd = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "customIntroMotd";
				break;
			case 30:
				obj.isTempHero = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "isTempHero";
				break;
			case 102:
				obj.marketIcon = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "marketIcon";
				break;
			case 103:
				// Same copy-and-replace update of a cost pair as for heroes, with a remainder of
				// "0" selecting the key and anything else the amount.
				int j = SplitField(nextField, out nextField);
				if( nextField == "0" ) {
					obj.purchaseCosts[j] = new KeyValuePair<string, int>((string)val, obj.purchaseCosts[j].Value);
					overrideField = "purchaseCosts." + j + ".key";
				} else {
					obj.purchaseCosts[j] = new KeyValuePair<string, int>(obj.purchaseCosts[j].Key, Convert.ToInt32(val));
					overrideField = "purchaseCosts." + j + ".value";
				}
				break;
			case 104:
				obj.levelUnlock = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "levelUnlock";
				break;
			case 105:
				obj.showInMarket = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "showInMarket";
				break;
			case 106:
				overrideField = "visibleExpression:" + obj.visibleExpression.OverrideValue( nextField, val );
				break;
			case 107:
				overrideField = "buyableExpression:" + obj.buyableExpression.OverrideValue( nextField, val );
				break;
			case 108:
				obj.marketPriority = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "marketPriority";
				break;
			case 109:
				obj.maxInstances = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "maxInstances";
				break;
			case 110:
				obj.groupName = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "groupName";
				break;
			case 111:
				obj.groupLimit = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "groupLimit";
				break;
			case 112:
				obj.buildItem = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "buildItem";
				break;
			case 113:
				obj.buildAmount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "buildAmount";
				break;
			case 114:
				obj.sellPrice = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "sellPrice";
				break;
			case 115:
				obj.suppressAvailabilityAlert = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "suppressAvailabilityAlert";
				break;
			case 116:
				obj.marketCategory = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "marketCategory";
				break;
			case 117:
				obj.blobLoadLimit = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "blobLoadLimit";
				break;
			case 118:
				obj.isGranted = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "isGranted";
				break;
			case 119:
				overrideField = "customMarketPrefabExpression:" + obj.customMarketPrefabExpression.OverrideValue( nextField, val );
				break;
			case 120:
				obj.customMarketPrefab = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "customMarketPrefab";
				break;
			case 121:
				obj.overrideMarketPrefab = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "overrideMarketPrefab";
				break;
			case 122:
				obj.cardDataProtoId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "cardDataProtoId";
				break;
			case 123:
				overrideField = "visibleEndtimeExpression:" + obj.visibleEndtimeExpression.OverrideValue( nextField, val );
				break;
			case 124:
				obj.expiringTimeKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "expiringTimeKey";
				break;
			case 125:
				overrideField = "expiringEndtimeExpression:" + obj.expiringEndtimeExpression.OverrideValue( nextField, val );
				break;
			case 126:
				obj.lockedTextOverride = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "lockedTextOverride";
				break;
			case 127:
				obj.peepSpawner = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "peepSpawner";
				break;
			case 128:
				obj.expiredDialogPath = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "expiredDialogPath";
				break;
			case 129:
				obj.backgroundColorOverride = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "backgroundColorOverride";
				break;
			case 130:
				overrideField = "purchaseCostAmountMultiplierExpression:" + obj.purchaseCostAmountMultiplierExpression.OverrideValue( nextField, val );
				break;
			case 131:
				overrideField = "overrideMarketPrefabExpression:" + obj.overrideMarketPrefabExpression.OverrideValue( nextField, val );
				break;
		}
		return overrideField;
	}

	/// <summary>
	/// Nested target with a single recognized key: 1 sets heroType, and every other key returns
	/// null and leaves obj as it was. As in ProtoHero, val must be a boxed HeroType or a boxed
	/// value of its underlying integer type, or the unboxing cast throws.
	/// </summary>
	public static string OverrideValue( this ProtoHeroHouse.TypeOfHero obj, string field, object val ) {
		string overrideField = null;
		string nextField;
		switch( SplitField(field, out nextField) ) {
			case 1:
				obj.heroType = (HeroType)val;
				overrideField = "heroType";
				break;
		}
		return overrideField;
	}

	/// <summary>
	/// Merchants use their own low keys: prefab is 17 and icon 19 here, not 3 and 2 as for heroes
	/// and houses, so the same numeric path lands on different members depending on the target
	/// type. Keys 102 to 131 repeat the shared market block, and keys 46 and 53 descend into list
	/// elements.
	/// </summary>
	public static string OverrideValue( this ProtoMerchant obj, string field, object val ) {
		string overrideField = null;
		string nextField;
		switch( SplitField(field, out nextField) ) {
			case 17:
				obj.prefab = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "prefab";
				break;
			case 19:
				obj.icon = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "icon";
				break;
			case 21:
				obj.constructionTimeSeconds = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "constructionTimeSeconds";
				break;
			case 22:
				obj.constructionAccelerationCashCost = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "constructionAccelerationCashCost";
				break;
			case 31:
				obj.constructionLoot = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "constructionLoot";
				break;
			case 34:
				obj.maxOffers = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "maxOffers";
				break;
			case 35:
				obj.minOffers = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "minOffers";
				break;
			case 36:
				obj.offerWaitSeconds = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "offerWaitSeconds";
				break;
			case 38:
				obj.activeSeconds = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "activeSeconds";
				break;
			case 39:
				obj.waitSeconds = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "waitSeconds";
				break;
			case 40:
				obj.canDismissLevel = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "canDismissLevel";
				break;
			case 46:
				// The index comes from the path and the rest goes to that source element's own
				// OverrideValue. That call's result is dropped, so "sources.46" is returned
				// whatever member of the element it changed, or if it changed none.
				int j = SplitField(nextField, out nextField);
				obj.sources[j].OverrideValue( nextField, val );
				overrideField = "sources.46";
				break;
			case 49:
				// Multipliers are stored as float; the string "1.25" parses to 1.25f under
				// invariant rules.
				obj.goldBonusMultiplier = Convert.ToSingle(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "goldBonusMultiplier";
				break;
			case 50:
				obj.xpBonusMultiplier = Convert.ToSingle(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "xpBonusMultiplier";
				break;
			case 51:
				obj.checkCraftingAbility = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "checkCraftingAbility";
				break;
			case 52:
				// The opening condition's own OverrideValue interprets the remaining path, and its
				// report follows the "openExpression:" prefix.
				overrideField = "openExpression:" + obj.openExpression.OverrideValue( nextField, val );
				break;
			case 53:
				// Indexed descent like the sources case: k picks the element of levels, and that
				// element's OverrideValue interprets the remaining path, while the returned label
				// stays the fixed "levels.53".
				int k = SplitField(nextField, out nextField);
				obj.levels[k].OverrideValue( nextField, val );
				overrideField = "levels.53";
				break;
			case 102:
				obj.marketIcon = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "marketIcon";
				break;
			case 103:
				// Named m because j and k are already declared in earlier cases, and all sections
				// of one switch share a single variable scope.
				int m = SplitField(nextField, out nextField);
				if( nextField == "0" ) {
					obj.purchaseCosts[m] = new KeyValuePair<string, int>((string)val, obj.purchaseCosts[m].Value);
					overrideField = "purchaseCosts." + m + ".key";
				} else {
					obj.purchaseCosts[m] = new KeyValuePair<string, int>(obj.purchaseCosts[m].Key, Convert.ToInt32(val));
					overrideField = "purchaseCosts." + m + ".value";
				}
				break;
			case 104:
				obj.levelUnlock = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "levelUnlock";
				break;
			case 105:
				obj.showInMarket = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "showInMarket";
				break;
			case 106:
				overrideField = "visibleExpression:" + obj.visibleExpression.OverrideValue( nextField, val );
				break;
			case 107:
				overrideField = "buyableExpression:" + obj.buyableExpression.OverrideValue( nextField, val );
				break;
			case 108:
				obj.marketPriority = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "marketPriority";
				break;
			case 109:
				obj.maxInstances = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "maxInstances";
				break;
			case 110:
				obj.groupName = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "groupName";
				break;
			case 111:
				obj.groupLimit = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "groupLimit";
				break;
			case 112:
				obj.buildItem = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "buildItem";
				break;
			case 113:
				obj.buildAmount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "buildAmount";
				break;
			case 114:
				obj.sellPrice = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "sellPrice";
				break;
			case 115:
				obj.suppressAvailabilityAlert = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "suppressAvailabilityAlert";
				break;
			case 116:
				obj.marketCategory = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "marketCategory";
				break;
			case 117:
				obj.blobLoadLimit = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "blobLoadLimit";
				break;
			case 118:
				obj.isGranted = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "isGranted";
				break;
			case 119:
				overrideField = "customMarketPrefabExpression:" + obj.customMarketPrefabExpression.OverrideValue( nextField, val );
				break;
			case 120:
				obj.customMarketPrefab = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "customMarketPrefab";
				break;
			case 121:
				obj.overrideMarketPrefab = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "overrideMarketPrefab";
				break;
			case 122:
				obj.cardDataProtoId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "cardDataProtoId";
				break;
			case 123:
				overrideField = "visibleEndtimeExpression:" + obj.visibleEndtimeExpression.OverrideValue( nextField, val );
				break;
			case 124:
				obj.expiringTimeKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "expiringTimeKey";
				break;
			case 125:
				overrideField = "expiringEndtimeExpression:" + obj.expiringEndtimeExpression.OverrideValue( nextField, val );
				break;
			case 126:
				obj.lockedTextOverride = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "lockedTextOverride";
				break;
			case 127:
				obj.peepSpawner = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "peepSpawner";
				break;
			case 128:
				obj.expiredDialogPath = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "expiredDialogPath";
				break;
			case 129:
				obj.backgroundColorOverride = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				overrideField = "backgroundColorOverride";
				break;
			case 130:
				overrideField = "purchaseCostAmountMultiplierExpression:" + obj.purchaseCostAmountMultiplierExpression.OverrideValue( nextField, val );
				break;
			case 131:
				overrideField = "overrideMarketPrefabExpression:" + obj.overrideMarketPrefabExpression.OverrideValue( nextField, val );
				break;
		}
		// For keys 46 and 53 the returned label is fixed even when the element's own override
		// matched no key, so a non-null result there does not prove anything was written.
		return overrideField;
	}

}
