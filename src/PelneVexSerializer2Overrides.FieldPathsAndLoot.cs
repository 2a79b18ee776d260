/*
 * Applies overrides to loaded definitions by field path. A dotted path such as "6.1.3" is split
 * one number at a time: the leading number picks a field through a switch, and the rest of the
 * path goes down to the nested object's own OverrideValue. Each OverrideValue converts val with
 * the invariant culture, writes the field in place and returns a name for what changed. For nested
 * objects that name is prefixed by the parent's field name. An unknown field number changes
 * nothing and returns null. SplitFieldString splits the same way but keeps the leading part as
 * text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

public static partial class PelneVexSerializer2Overrides
{
	/// <summary>
	/// Takes the leading number off a field path such as "103.1.0": returns 103 and puts "1.0" in
	/// subfield. A path without a dot gives an empty subfield; a leading part that is not a number
	/// gives -1, which no field has.
	/// </summary>
	public static int SplitField(this string field, out string subfield)
	{
		if (field == null)
		{
			subfield = string.Empty;
			return -1;
		}
		// Only the first dot splits: for "103.1.0" the dot is at 3, head is "103" and subfield is
		// "1.0", so each deeper level is split again by the method it is passed to.
		int dot = field.IndexOf('.');
		string head = dot < 0 ? field : field.Substring(0, dot);
		subfield = dot < 0 ? string.Empty : field.Substring(dot + 1);
		int number;
		// NumberStyles.Integer allows surrounding whitespace and a leading sign, so " 7" gives 7
		// and "-2" gives -2, while an empty head such as the one in ".5" fails to parse and gives
		// -1.
		if (!int.TryParse(head, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
		{
			return -1;
		}
		return number;
	}

	/// <summary>
	/// Field 1 is the token stream: "1" replaces it whole (val a string array, or one string of
	/// comma-separated tokens), "1.i" replaces token i. Returns the name of the field changed, or
	/// null when the path names no field.
	/// </summary>
	public static string OverrideValue(this ProtoExpression pd, string field, object val)
	{
		string ret = null;
		string fieldIn;
		// Any number other than 1 leaves ret null, and callers that prefix the result then return
		// just their prefix, such as "filterExpression:".
		switch (SplitField(field, out fieldIn))
		{
			case 1:
				if (string.IsNullOrEmpty(fieldIn))
				{
					string[] tokens = val as string[];
					// A string array is assigned by reference, so later changes to that array show
					// in rpnStream. Any other value is turned into text and split on commas:
					// "a,b,c" gives three tokens and an empty string gives one empty token.
					pd.rpnStream = tokens != null ? tokens : Convert.ToString(val, CultureInfo.InvariantCulture).Split(',');
					ret = "rpnStream";
				}
				else
				{
					// For "1.4" fieldIn is "4", so token 4 is replaced and anything after a
					// further dot is dropped; the index must fall inside the current array, since
					// this branch never resizes it.
					int index = SplitField(fieldIn, out fieldIn);
					pd.rpnStream[index] = Convert.ToString(val, CultureInfo.InvariantCulture);
					ret = "rpnStream." + index;
				}
				break;
		}
		return ret;
	}

	/// <summary>
	/// Like SplitField, for paths whose leading part is a dictionary key rather than a number:
	/// "abc.2" gives "abc" and puts "2" in subfield.
	/// </summary>
	public static string SplitFieldString(this string field, out string subfield)
	{
		// A null path gives a null key, where SplitField gives -1.
		if (field == null)
		{
			subfield = string.Empty;
			return null;
		}
		// "abc.2" splits at index 3; a path with no dot is returned whole as the key, with an
		// empty subfield.
		int dot = field.IndexOf('.');
		subfield = dot < 0 ? string.Empty : field.Substring(dot + 1);
		return dot < 0 ? field : field.Substring(0, dot);
	}

	/// <summary>
	/// A fixed drop of a loot table, by field number; returns the name of the field changed.
	/// </summary>
	public static string OverrideValue(this ProtoFixedLootInfo pd, string field, object val)
	{
		// Fields 1 to 10 carry the same numbers and conversions as fields 1 to 10 of
		// ProtoRandomLootInfo below, so one path means the same thing on either kind of drop.
		string childField = null;
		string subfield;
		switch (field.SplitField(out subfield))
		{
			case 1:
				// Values are converted rather than cast, so "5" or 5.0 both work for an int field
				// while "1.5" throws. A bool field accepts "True" or "false" text, or a numeric
				// value where nonzero means true.
				pd.item = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "item";
				break;
			case 2:
				pd.amount = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "amount";
				break;
			case 3:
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
				// The nested expression gets the rest of the path: "6.1.2" sends "1.2" to the
				// filter expression, which replaces its token 2 and returns "rpnStream.2", so this
				// returns "filterExpression:rpnStream.2".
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
		}
		return childField;
	}

	/// <summary>
	/// A random drop of a loot table: the fixed drop's fields, its drop rate and its xor group.
	/// </summary>
	public static string OverrideValue(this ProtoRandomLootInfo pd, string field, object val)
	{
		string childField = null;
		string subfield;
		// Numbers 11, 12, 14 and 15 are the fields a random drop adds; any other number, 13
		// included, returns null.
		switch (field.SplitField(out subfield))
		{
			case 1:
				pd.item = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "item";
				break;
			case 2:
				pd.amount = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "amount";
				break;
			case 3:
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
				// The invariant format reads a dot as the decimal separator, so "0.25" gives 0.25
				// whatever the machine's culture.
				pd.dropRate = System.Convert.ToSingle(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "dropRate";
				break;
			case 12:
				// The drop-rate expression is reached the same way as the expressions at 6 and 7,
				// for example "12.1" or "12.1.0".
				childField = "dropRateExpression:" + pd.dropRateExpression.OverrideValue(subfield, val);
				break;
			case 14:
				pd.guaranteeWithBigPOISkip = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "guaranteeWithBigPOISkip";
				break;
			case 15:
				pd.xorGroup = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "xorGroup";
				break;
		}
		return childField;
	}

	/// <summary>
	/// A mill recipe; "1.i.0" replaces the item of cost i, "1.i.1" its amount.
	/// </summary>
	public static string OverrideValue(this ProtoMillRecipe pd, string field, object val)
	{
		string childField = null;
		string subfield;
		switch (field.SplitField(out subfield))
		{
			case 1:
				{
					// For "1.2.0" the cost index is 2 and subfield becomes "0"; for "1.2.1" it
					// becomes "1".
					int index = subfield.SplitField(out subfield);
					// Only the exact text "0" selects the item; "1", an empty rest or any other
					// text sets the amount.
					if (subfield == "0")
					{
						// A KeyValuePair cannot be changed in place, so a new pair is built that
						// keeps the other half of the old one. val must already be a string here,
						// because it is cast rather than converted.
						pd.costs[index] = new KeyValuePair<string, int>((string)val, pd.costs[index].Value);
						childField = "costs." + index + ".key";
					}
					else
					{
						pd.costs[index] = new KeyValuePair<string, int>(pd.costs[index].Key, System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat));
						childField = "costs." + index + ".value";
					}
				}
				break;
			case 2:
				pd.waitTime = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "waitTime";
				break;
			case 3:
				pd.lootTableId = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "lootTableId";
				break;
			case 4:
				pd.lootItem = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "lootItem";
				break;
			case 5:
				pd.levelUnlock = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "levelUnlock";
				break;
			case 6:
				childField = "visibleExpression:" + pd.visibleExpression.OverrideValue(subfield, val);
				break;
		}
		return childField;
	}

	/// <summary>
	/// One source of a merchant's offers, by field number.
	/// </summary>
	public static string OverrideValue(this ProtoMerchantSource pd, string field, object val)
	{
		string childField = null;
		string subfield;
		switch (field.SplitField(out subfield))
		{
			case 1:
				pd.merchantId = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "merchantId";
				break;
			case 2:
				pd.itemId = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "itemId";
				break;
			case 3:
				pd.chance = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "chance";
				break;
			case 4:
				pd.maxSlots = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "maxSlots";
				break;
			case 5:
				pd.pikeSpecialChance = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "pikeSpecialChance";
				break;
			case 6:
				pd.points = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "points";
				break;
			case 7:
				pd.minPoints = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "minPoints";
				break;
			case 8:
				pd.pointMultiplier = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "pointMultiplier";
				break;
			case 9:
				pd.maxPoints = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "maxPoints";
				break;
			case 10:
				pd.isJackpot = System.Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "isJackpot";
				break;
			case 11:
				childField = "customRequirement:" + pd.customRequirement.OverrideValue(subfield, val);
				break;
		}
		return childField;
	}

	/// <summary>
	/// One level of a merchant, by field number.
	/// </summary>
	public static string OverrideValue(this ProtoMerchantLevel pd, string field, object val)
	{
		string childField = null;
		string subfield;
		// Every field of a merchant level is a plain value, so the subfield is never used and
		// "3.7" acts like "3".
		switch (field.SplitField(out subfield))
		{
			case 1:
				pd.merchantId = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "merchantId";
				break;
			case 2:
				pd.merchantLevel = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "merchantLevel";
				break;
			case 3:
				pd.totalOrdersCompleted = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "totalOrdersCompleted";
				break;
			case 4:
				pd.rewardItem = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "rewardItem";
				break;
			case 5:
				pd.rewardAmount = System.Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "rewardAmount";
				break;
			case 6:
				pd.powerPinItem = System.Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				childField = "powerPinItem";
				break;
		}
		return childField;
	}
}
