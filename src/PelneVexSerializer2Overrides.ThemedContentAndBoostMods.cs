/*
 * Writes one override value into a proto config object that a numeric field path picks out. Each
 * OverrideValue extension asks SplitField for the leading field number and switches on it. It
 * converts val to the member's type, assigns it in place, and returns text naming the member it
 * touched. A number with no matching case leaves the object unchanged and returns null. Members
 * that are themselves proto objects get the rest of the path passed to their own OverrideValue,
 * and that result is prefixed with the member name and a colon, so the returned text traces the
 * path taken.
 */
using System.Collections.Generic;
using System.Globalization;
using System;

/// <summary>__WARNING__: These have to be manually maintained if the protocall changes.</summary>
public static partial class PelneVexSerializer2Overrides {
	/// <summary>
	/// Numbers select members of a critter habitat feed. The keyed members take a string key from
	/// the next path segment, and the UI critter list takes an integer index from it.
	/// </summary>
	public static string OverrideValue (this ProtoCritterHabitatFeed pd, string field, object val) {
		string ret = null;
		string fieldIn;
		// fieldIn receives what remains of the path after the leading number; only cases that
		// address a keyed, indexed or nested member read it further.
		switch (SplitField(field, out fieldIn)) {
			case 1: {
				// Convert.ToInt32 accepts a boxed number or a numeric string parsed with invariant
				// culture. A double is rounded half to even, so 2.5 gives 2 and 3.5 gives 4. A
				// value outside int range throws OverflowException.
				pd.waitTime = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "waitTime";
				break;
			}
			case 2: {
				// SplitFieldString hands back the next segment as text so it can serve as a key;
				// the returned text repeats that key, e.g. key k gives
				// "critterWeightExpressions.k".
				string index2 = SplitFieldString(fieldIn, out fieldIn);
				// The cast expects val to already be a ProtoExpression; any other type throws
				// InvalidCastException and nothing is written.
				pd.critterWeightExpressions[index2] = (ProtoExpression) val;
				ret = "critterWeightExpressions." + index2;
				break;
			}
			case 3: {
				string index2 = SplitFieldString(fieldIn, out fieldIn);
				pd.critterFilterExpressions[index2] = (ProtoExpression) val;
				ret = "critterFilterExpressions." + index2;
				break;
			}
			case 4: {
				// Here the next segment is read as an integer index instead of a key; the returned
				// text is the fixed string "uiCritters.4" whatever index was written.
				int index2 = SplitField(fieldIn, out fieldIn);
				pd.uiCritters[index2] = (string) val;
				ret = "uiCritters.4";
				break;
			}
			case 5: {
				pd.uiPhotos = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "uiPhotos";
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Themed content cases start at number 2, so a leading 1 matches nothing and returns null.
	/// Expression members recurse: a path whose first number is 3 continues into
	/// startTimeExpression with the remainder of the path.
	/// </summary>
	public static string OverrideValue (this ProtoThemedContent pd, string field, object val) {
		string ret = null;
		string fieldIn;
		switch (SplitField(field, out fieldIn)) {
			case 2: {
				pd.nameLocKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "nameLocKey";
				break;
			}
			case 3: {
				// The nested call changes pd.startTimeExpression directly. If it matches nothing,
				// its null result concatenates as empty text, giving just "startTimeExpression:".
				ret = "startTimeExpression:" + OverrideValue(pd.startTimeExpression, fieldIn, val);
				break;
			}
			case 4: {
				ret = "endTimeExpression:" + OverrideValue(pd.endTimeExpression, fieldIn, val);
				break;
			}
			case 5: {
				pd.iconName = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "iconName";
				break;
			}
			case 6: {
				pd.eventOverLocKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "eventOverLocKey";
				break;
			}
			case 7: {
				pd.finalFTUEQuestId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "finalFTUEQuestId";
				break;
			}
			case 8: {
				ret = "artOnOffExpression:" + OverrideValue(pd.artOnOffExpression, fieldIn, val);
				break;
			}
			case 9: {
				ret = "questOnOffExpression:" + OverrideValue(pd.questOnOffExpression, fieldIn, val);
				break;
			}
			case 10: {
				pd.socialGiftItemId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "socialGiftItemId";
				break;
			}
			case 11: {
				break;
			}
			case 12: {
				break;
			}
			case 13: {
				// Integer index into topSortedStoredItems; the cast requires val to be a string,
				// and the returned text is fixed at "topSortedStoredItems.13".
				int index2 = SplitField(fieldIn, out fieldIn);
				pd.topSortedStoredItems[index2] = (string) val;
				ret = "topSortedStoredItems.13";
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Phase entries have two overridable members, numbered 1 and 2, and both are written as text.
	/// </summary>
	public static string OverrideValue (this ProtoThemedContentPhase pd, string field, object val) {
		string ret = null;
		string fieldIn;
		switch (SplitField(field, out fieldIn)) {
			case 1: {
				// Convert.ToString with invariant format means a numeric val such as 1.5 becomes
				// "1.5" whatever decimal separator the current culture uses.
				pd.questId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "questId";
				break;
			}
			case 2: {
				pd.iconName = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "iconName";
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Maps 1 to the loot table id text and 2 to the integer count of social gifts needed.
	/// </summary>
	public static string OverrideValue (this ProtoThemedContentSocialGiftLoots pd, string field, object val) {
		string ret = null;
		string fieldIn;
		switch (SplitField(field, out fieldIn)) {
			case 1: {
				pd.lootTableId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "lootTableId";
				break;
			}
			case 2: {
				pd.socialGiftsNeeded = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "socialGiftsNeeded";
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Boost template cases start at 2. The type member is an enum, so val is unboxed rather than
	/// converted.
	/// </summary>
	public static string OverrideValue (this ProtoBoostTemplate pd, string field, object val) {
		string ret = null;
		string fieldIn;
		switch (SplitField(field, out fieldIn)) {
			case 2: {
				// Unboxing needs val to hold a boxed BoostModifierType or a boxed value of the
				// enum's underlying integer type; a string naming the enum member throws
				// InvalidCastException instead of being parsed.
				pd.type = (BoostModifierType) val;
				ret = "type";
				break;
			}
			case 3: {
				string index2 = SplitFieldString(fieldIn, out fieldIn);
				// Template entries are keyed by the text segment after number 3, and val must
				// already be a string.
				pd.template[index2] = (string) val;
				ret = "template." + index2;
				break;
			}
			case 4: {
				// applyOrder uses the same integer conversion as the other counts, so "10" and 10
				// both store 10.
				pd.applyOrder = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "applyOrder";
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Boost config mixes text, integers, three nested enums, a keyed parameter map and a list of
	/// key/value cost pairs. The enum cases at 6, 8 and 10 unbox, so val there must carry an enum
	/// value, not its name.
	/// </summary>
	public static string OverrideValue (this ProtoBoostConfig pd, string field, object val) {
		string ret = null;
		string fieldIn;
		switch (SplitField(field, out fieldIn)) {
			case 2: {
				pd.item = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "item";
				break;
			}
			case 3: {
				pd.target = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "target";
				break;
			}
			case 4: {
				pd.template = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "template";
				break;
			}
			case 5: {
				// templateParams is keyed by the text segment after number 5, and the returned
				// text carries that key.
				string index2 = SplitFieldString(fieldIn, out fieldIn);
				pd.templateParams[index2] = (string) val;
				ret = "templateParams." + index2;
				break;
			}
			case 6: {
				pd.groupType = (ProtoBoostConfig.Group) val;
				ret = "groupType";
				break;
			}
			case 7: {
				pd.duration = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "duration";
				break;
			}
			case 8: {
				pd.rarity = (ProtoBoostConfig.Rarity) val;
				ret = "rarity";
				break;
			}
			case 9: {
				pd.icon = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "icon";
				break;
			}
			case 10: {
				pd.vfxType = (ProtoBoostConfig.VFX_TYPE) val;
				ret = "vfxType";
				break;
			}
			// Each cost entry pairs item text with an integer amount. The segment after 11 picks
			// the entry by index, and what remains after that chooses whether the key or the value
			// is written.
			case 11: {
				int index3 = SplitField(fieldIn, out fieldIn);
				// Only a remainder of exactly "0" writes the key; anything else, such as "1" or an
				// empty remainder, writes the amount.
				if (fieldIn == "0") {
					// KeyValuePair is immutable, so the pair is rebuilt from val and the old
					// amount. E.g. entry 2 holding (a, 5) with val "b" becomes (b, 5) and returns
					// "additionalActivationCosts.2.key".
					pd.additionalActivationCosts[index3] = new KeyValuePair<string, int> ((string) val, pd.additionalActivationCosts[index3].Value);
					ret = "additionalActivationCosts." + index3 + ".key";
				}
				else {
					// The pair is rebuilt with the old key and a new amount, e.g. (b, 5) with val
					// "7" becomes (b, 7). This conversion passes no format provider, so a string
					// val is parsed with the current culture.
					pd.additionalActivationCosts[index3] = new KeyValuePair<string, int> (pd.additionalActivationCosts[index3].Key, Convert.ToInt32(val));
					ret = "additionalActivationCosts." + index3 + ".value";
				}
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Buy offer cases run from 2 to 8. costCountExpression is nested and recurses with the
	/// remaining path, and guaranteedType reuses the ProtoBoostConfig.Rarity enum by unboxing.
	/// </summary>
	public static string OverrideValue (this SocialBoostBuyOffer pd, string field, object val) {
		string ret = null;
		string fieldIn;
		switch (SplitField(field, out fieldIn)) {
			case 2: {
				pd.item = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "item";
				break;
			}
			case 3: {
				pd.costCurrency = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "costCurrency";
				break;
			}
			case 4: {
				// The expression object is changed in place; the returned text is the inner result
				// prefixed with "costCountExpression:".
				ret = "costCountExpression:" + OverrideValue(pd.costCountExpression, fieldIn, val);
				break;
			}
			case 5: {
				pd.cooldown = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "cooldown";
				break;
			}
			case 6: {
				pd.scrollCount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "scrollCount";
				break;
			}
			case 7: {
				pd.guaranteedType = (ProtoBoostConfig.Rarity) val;
				ret = "guaranteedType";
				break;
			}
			case 8: {
				pd.guaranteedCount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "guaranteedCount";
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// A manager path reaches one buy offer through number 2, then the offer index, then the
	/// offer's own field number; e.g. 2, then 0, then 5 sets cooldown on the first offer.
	/// </summary>
	public static string OverrideValue (this ProtoSocialBoostManager pd, string field, object val) {
		string ret = null;
		string fieldIn;
		switch (SplitField(field, out fieldIn)) {
			case 2: {
				int index2 = SplitField(fieldIn, out fieldIn);
				// The nested call writes straight into the indexed offer. Its returned text is not
				// kept, so this case reports the fixed string "buyOffers.2" for any index or inner
				// field.
				OverrideValue(pd.buyOffers[index2], fieldIn, val);
				ret = "buyOffers.2";
				break;
			}
			case 3: {
				pd.levelLock = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "levelLock";
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// News items take an enum type by unboxing, three text members, and a nested requirements
	/// object reached by number 6.
	/// </summary>
	public static string OverrideValue (this ProtoGameNews pd, string field, object val) {
		string ret = null;
		string fieldIn;
		switch (SplitField(field, out fieldIn)) {
			case 2: {
				pd.type = (ProtoGameNews.NEWSTYPE) val;
				ret = "type";
				break;
			}
			case 3: {
				pd.icon = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "icon";
				break;
			}
			case 4: {
				pd.motdId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "motdId";
				break;
			}
			case 5: {
				pd.externalURL = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "externalURL";
				break;
			}
			case 6: {
				// The returned text is "showRequirements:" followed by whatever the nested
				// override reports, or just the prefix when it reports null.
				ret = "showRequirements:" + OverrideValue(pd.showRequirements, fieldIn, val);
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Avatar entries store a currency id, an integer amount, an icon, and a nested unlock
	/// expression at number 5.
	/// </summary>
	public static string OverrideValue (this ProtoAvatar pd, string field, object val) {
		string ret = null;
		string fieldIn;
		switch (SplitField(field, out fieldIn)) {
			case 2: {
				pd.currency = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "currency";
				break;
			}
			case 3: {
				pd.amount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "amount";
				break;
			}
			case 4: {
				pd.icon = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "icon";
				break;
			}
			case 5: {
				ret = "unlockExpression:" + OverrideValue(pd.unlockExpression, fieldIn, val);
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Matchmaking settings cover numbers 2 to 29 with one member each. Most are text, 4, 27 and 28
	/// are 32-bit integers, and 18 and 24 are 64-bit integers.
	/// </summary>
	public static string OverrideValue (this ProtoMatchmaking pd, string field, object val) {
		string ret = null;
		string fieldIn;
		switch (SplitField(field, out fieldIn)) {
			case 2: {
				pd.incentivizedKeyGrantFlag = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "incentivizedKeyGrantFlag";
				break;
			}
			case 3: {
				pd.coOpIncentiveReward = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "coOpIncentiveReward";
				break;
			}
			case 4: {
				pd.coOpIncentiveAmount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "coOpIncentiveAmount";
				break;
			}
			case 5: {
				pd.incentivizedkeyGrantIcon = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "incentivizedkeyGrantIcon";
				break;
			}
			case 6: {
				pd.MADBuckets = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "MADBuckets";
				break;
			}
			case 7: {
				pd.LoginsBuckets = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "LoginsBuckets";
				break;
			}
			case 8: {
				pd.LevelBuckets = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "LevelBuckets";
				break;
			}
			case 9: {
				pd.masterOnOff = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "masterOnOff";
				break;
			}
			case 10: {
				pd.madBucketKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "madBucketKey";
				break;
			}
			case 11: {
				pd.loginBucketKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "loginBucketKey";
				break;
			}
			case 12: {
				pd.levelBucketKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "levelBucketKey";
				break;
			}
			case 13: {
				pd.timestampKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "timestampKey";
				break;
			}
			case 14: {
				pd.dataCollectionExperiment = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "dataCollectionExperiment";
				break;
			}
			case 15: {
				pd.medianMadBucketKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "medianMadBucketKey";
				break;
			}
			case 16: {
				pd.medianLoginBucketKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "medianLoginBucketKey";
				break;
			}
			case 17: {
				pd.medianLevelBucketKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "medianLevelBucketKey";
				break;
			}
			case 18: {
				// Convert.ToInt64 accepts values beyond int range, e.g. 5000000000, which the
				// Int32 cases reject with OverflowException.
				pd.alliancePlayerValuesUpdateFrequency = Convert.ToInt64(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "alliancePlayerValuesUpdateFrequency";
				break;
			}
			case 19: {
				pd.coOpsFTUEID = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "coOpsFTUEID";
				break;
			}
			case 20: {
				pd.MADWeightFallback = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "MADWeightFallback";
				break;
			}
			case 21: {
				pd.LoginsWeightFallback = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "LoginsWeightFallback";
				break;
			}
			case 22: {
				pd.CurrentLevelWeightFallback = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "CurrentLevelWeightFallback";
				break;
			}
			case 23: {
				pd.coOpStateDuringRampFlag = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "coOpStateDuringRampFlag";
				break;
			}
			case 24: {
				pd.keyPickIncentiveCoolDown = Convert.ToInt64(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "keyPickIncentiveCoolDown";
				break;
			}
			case 25: {
				pd.keyPickIncentiveKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "keyPickIncentiveKey";
				break;
			}
			case 26: {
				pd.joinCoOpMOTDExperiment = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "joinCoOpMOTDExperiment";
				break;
			}
			case 27: {
				pd.minimumNumberOfMembers = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "minimumNumberOfMembers";
				break;
			}
			case 28: {
				pd.maximumNumberOfMembers = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "maximumNumberOfMembers";
				break;
			}
			case 29: {
				pd.guildInviteStatus = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "guildInviteStatus";
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Boost modifier records share numbers 1 to 4 for id, boost id, modifier type and amount. The
	/// modifiers further down start their own members at 8.
	/// </summary>
	public static string OverrideValue (this BoostModAsymDrop pd, string field, object val) {
		string ret = null;
		string fieldIn;
		switch (SplitField(field, out fieldIn)) {
			case 1: {
				pd.id = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "id";
				break;
			}
			case 2: {
				pd.boostId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "boostId";
				break;
			}
			case 3: {
				pd.type = (BoostModifierType) val;
				ret = "type";
				break;
			}
			case 4: {
				pd.amount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "amount";
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Crafting frenzy adds an item id at 8 and a wait-time type at 9, both stored as text.
	/// </summary>
	public static string OverrideValue (this BoostModCraftingFrenzy pd, string field, object val) {
		string ret = null;
		string fieldIn;
		switch (SplitField(field, out fieldIn)) {
			case 1: {
				pd.id = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "id";
				break;
			}
			case 2: {
				pd.boostId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "boostId";
				break;
			}
			case 3: {
				pd.type = (BoostModifierType) val;
				ret = "type";
				break;
			}
			case 4: {
				pd.amount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "amount";
				break;
			}
			case 8: {
				pd.itemId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "itemId";
				break;
			}
			case 9: {
				pd.waitTimeType = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "waitTimeType";
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Besides the shared numbers, doobers have an indexed source list, an operation enum, text
	/// members and a float multiplier.
	/// </summary>
	public static string OverrideValue (this BoostModDoobers pd, string field, object val) {
		string ret = null;
		string fieldIn;
		switch (SplitField(field, out fieldIn)) {
			case 1: {
				pd.id = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "id";
				break;
			}
			case 2: {
				pd.boostId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "boostId";
				break;
			}
			case 3: {
				pd.type = (BoostModifierType) val;
				ret = "type";
				break;
			}
			case 4: {
				pd.amount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "amount";
				break;
			}
			case 8: {
				// The index segment chooses the slot in sourceIds; the returned text is the fixed
				// string "sourceIds.8".
				int index2 = SplitField(fieldIn, out fieldIn);
				pd.sourceIds[index2] = (string) val;
				ret = "sourceIds.8";
				break;
			}
			case 9: {
				pd.itemId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "itemId";
				break;
			}
			case 10: {
				// OPERATION is nested in BoostModDoobers; val must be a boxed value of it or of
				// its underlying integer type.
				pd.operation = (BoostModDoobers.OPERATION) val;
				ret = "operation";
				break;
			}
			case 11: {
				pd.amountFromItemId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "amountFromItemId";
				break;
			}
			case 12: {
				// filterExpression here is plain text assigned from val, unlike the
				// ProtoExpression members that recurse.
				pd.filterExpression = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "filterExpression";
				break;
			}
			case 13: {
				// Convert.ToSingle parses strings with invariant culture, so "1.5" gives 1.5 in
				// any locale; a double val is narrowed to float precision.
				pd.multiplier = Convert.ToSingle(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "multiplier";
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Grow time uses the same numbers as crafting frenzy: the shared 1 to 4, the item id at 8 and
	/// the wait-time type at 9.
	/// </summary>
	public static string OverrideValue (this BoostModGrowTime pd, string field, object val) {
		string ret = null;
		string fieldIn;
		switch (SplitField(field, out fieldIn)) {
			case 1: {
				pd.id = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "id";
				break;
			}
			case 2: {
				pd.boostId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "boostId";
				break;
			}
			case 3: {
				pd.type = (BoostModifierType) val;
				ret = "type";
				break;
			}
			case 4: {
				pd.amount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "amount";
				break;
			}
			case 8: {
				pd.itemId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "itemId";
				break;
			}
			case 9: {
				pd.waitTimeType = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "waitTimeType";
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Only the shared numbers 1 to 4 apply; any other number returns null without writing.
	/// </summary>
	public static string OverrideValue (this BoostModHelpingHandInterval pd, string field, object val) {
		string ret = null;
		string fieldIn;
		switch (SplitField(field, out fieldIn)) {
			case 1: {
				pd.id = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "id";
				break;
			}
			case 2: {
				pd.boostId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "boostId";
				break;
			}
			case 3: {
				pd.type = (BoostModifierType) val;
				ret = "type";
				break;
			}
			case 4: {
				pd.amount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "amount";
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Same shape as the helping-hand interval, with only numbers 1 to 4 applying.
	/// </summary>
	public static string OverrideValue (this BoostModInstantFinish pd, string field, object val) {
		string ret = null;
		string fieldIn;
		switch (SplitField(field, out fieldIn)) {
			case 1: {
				pd.id = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "id";
				break;
			}
			case 2: {
				pd.boostId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "boostId";
				break;
			}
			case 3: {
				pd.type = (BoostModifierType) val;
				ret = "type";
				break;
			}
			case 4: {
				pd.amount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "amount";
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Adds a loot table at 8, an item at 9, a drop-rate expression kept as text at 10 and a
	/// first-time flag at 11.
	/// </summary>
	public static string OverrideValue (this BoostModLTAddRandomDrop pd, string field, object val) {
		string ret = null;
		string fieldIn;
		switch (SplitField(field, out fieldIn)) {
			case 1: {
				pd.id = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "id";
				break;
			}
			case 2: {
				pd.boostId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "boostId";
				break;
			}
			case 3: {
				pd.type = (BoostModifierType) val;
				ret = "type";
				break;
			}
			case 4: {
				pd.amount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "amount";
				break;
			}
			case 8: {
				pd.lootTableId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "lootTableId";
				break;
			}
			case 9: {
				pd.itemId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "itemId";
				break;
			}
			case 10: {
				pd.dropRateExpression = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "dropRateExpression";
				break;
			}
			case 11: {
				pd.firstTimeFlag = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "firstTimeFlag";
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Numbers 8 to 11 set the table, item, hero and replacement item ids, all as text.
	/// </summary>
	public static string OverrideValue (this BoostModLTBonusHeroDropRate pd, string field, object val) {
		string ret = null;
		string fieldIn;
		switch (SplitField(field, out fieldIn)) {
			case 1: {
				pd.id = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "id";
				break;
			}
			case 2: {
				pd.boostId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "boostId";
				break;
			}
			case 3: {
				pd.type = (BoostModifierType) val;
				ret = "type";
				break;
			}
			case 4: {
				pd.amount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "amount";
				break;
			}
			case 8: {
				pd.tableId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "tableId";
				break;
			}
			case 9: {
				pd.itemId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "itemId";
				break;
			}
			case 10: {
				pd.heroId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "heroId";
				break;
			}
			case 11: {
				pd.replacementItemId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "replacementItemId";
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Only the table and item ids extend the shared set, at 8 and 9.
	/// </summary>
	public static string OverrideValue (this BoostModLTDropAmount pd, string field, object val) {
		string ret = null;
		string fieldIn;
		switch (SplitField(field, out fieldIn)) {
			case 1: {
				pd.id = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "id";
				break;
			}
			case 2: {
				pd.boostId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "boostId";
				break;
			}
			case 3: {
				pd.type = (BoostModifierType) val;
				ret = "type";
				break;
			}
			case 4: {
				pd.amount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "amount";
				break;
			}
			case 8: {
				pd.tableId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "tableId";
				break;
			}
			case 9: {
				pd.itemId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "itemId";
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Extends the shared set with a table id at 8, item ids at 9 and a percentage switch at 10;
	/// itemIds is written whole as one string, not per element.
	/// </summary>
	public static string OverrideValue (this BoostModLTDropMultiplier pd, string field, object val) {
		string ret = null;
		string fieldIn;
		switch (SplitField(field, out fieldIn)) {
			case 1: {
				pd.id = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "id";
				break;
			}
			case 2: {
				pd.boostId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "boostId";
				break;
			}
			case 3: {
				pd.type = (BoostModifierType) val;
				ret = "type";
				break;
			}
			case 4: {
				pd.amount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "amount";
				break;
			}
			case 8: {
				pd.tableId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "tableId";
				break;
			}
			case 9: {
				pd.itemIds = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "itemIds";
				break;
			}
			case 10: {
				// Convert.ToBoolean accepts "true" and "false" in any letter case and treats any
				// nonzero number as true; text such as "1" throws FormatException.
				pd.amountIsPct = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "amountIsPct";
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Orderboard offer bonus extends the shared set with an orderboard id at 8 and an item id at
	/// 9.
	/// </summary>
	public static string OverrideValue (this BoostModOrderboardOfferBonus pd, string field, object val) {
		string ret = null;
		string fieldIn;
		switch (SplitField(field, out fieldIn)) {
			case 1: {
				pd.id = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "id";
				break;
			}
			case 2: {
				pd.boostId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "boostId";
				break;
			}
			case 3: {
				pd.type = (BoostModifierType) val;
				ret = "type";
				break;
			}
			case 4: {
				pd.amount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "amount";
				break;
			}
			case 8: {
				pd.orderboardId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "orderboardId";
				break;
			}
			case 9: {
				pd.itemId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				ret = "itemId";
				break;
			}
		}
		return ret;
	}
}
