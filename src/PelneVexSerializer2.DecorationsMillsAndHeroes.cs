/*
 * Decodes protobuf-net wire data into four market-item types and the hero-type entry that hero
 * houses list, by calling ProtoReader directly. Each reader loops over field headers until the
 * current message or sub-item ends. Scalar fields are assigned directly, and nested messages go to
 * other readers between StartSubItem and EndSubItem. The four item readers share the 102–131 block
 * of market fields. Each also accepts 1001 for base market-item data and one number that re-enters
 * its own reader, so layered sub-messages merge into a single instance. Unknown fields are
 * skipped, so data carrying extra fields still decodes.
 */
using System.Collections.Generic;
using UnityEngine;
using Readers = ProtoBuf.ProtoReader;
using Writers = ProtoBuf.ProtoWriter;
using Meta = ProtoBuf.Meta;
using Helpers = ProtoBuf.Serializers;

public partial class PelneVexSerializer2 : Meta.TypeModel
{
	/// <summary>
	/// Reads a decoration message from the reader's current position until ReadFieldHeader returns
	/// 0, which happens at the end of the stream or of the enclosing sub-item. It returns the
	/// filled object. Passing an existing retval merges into it: fields present in the data
	/// overwrite, and absent ones keep their values. The recursive 202 and 1001 cases rely on this
	/// to layer data onto one instance.
	/// </summary>
	static ProtoDecoration ReadProtoDecoration(Readers reader, ProtoDecoration retval = null)
	{
		// Null means a fresh object is wanted; the recursive and base-type cases pass the current
		// one so fields already read are kept.
		if (retval == null)
		{
			retval = new ProtoDecoration();
		}
		int num;
		// A field number that appears twice is assigned twice, so for scalar fields the last value
		// on the wire wins.
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			// Case order here only affects readability; fields may arrive in any order, and each
			// header is dispatched on its number alone.
			switch (num)
			{
				case 2:
					{
						retval.icon = reader.ReadString();
						break;
					}
				case 3:
					{
						retval.prefab = reader.ReadString();
						break;
					}
				case 202:
					{
						// Field 202 holds a length-prefixed nested message that is decoded into
						// this same object. StartSubItem limits the reader to that length, so the
						// recursive call's loop stops at the sub-message's end, and EndSubItem
						// restores the outer limit. Dropping either call would let the inner loop
						// consume the parent's remaining fields.
						ProtoBuf.SubItemToken subItemToken1 = Readers.StartSubItem(reader);
						retval = ReadProtoDecoration(reader, retval);
						Readers.EndSubItem(subItemToken1, reader);
						break;
					}
				case 1001:
					{
						ProtoBuf.SubItemToken subItemToken5 = Readers.StartSubItem(reader);
						// Field 1001 carries base market-item fields. The current object is passed
						// in so those fields land on it, and the returned value is cast back to
						// ProtoDecoration and replaces retval.
						retval = (ProtoDecoration)ReadProtoMarketItem(reader, retval);
						Readers.EndSubItem(subItemToken5, reader);
						break;
					}
				case 4:
					{
						ProtoBuf.SubItemToken subItemToken2 = Readers.StartSubItem(reader);
						// Expressions are read with a null target, so a repeated field 4 builds a
						// new expression that replaces the earlier one instead of merging into it.
						retval.groupLimitExpression = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken2, reader);
						break;
					}
				case 102:
					{
						// Fields 102 to 131 form the market block that appears with the same
						// numbers and targets in all four item readers of this class; a change to
						// one has to be mirrored in the other three.
						retval.marketIcon = reader.ReadString();
						break;
					}
				case 103:
					{
						// Repeated field: each element is its own sub-message holding one
						// string/int pair. The list starts at capacity 0 because the element count
						// is not known up front.
						List<KeyValuePair<string, int>> retval1 = new List<KeyValuePair<string, int>>(0);
						// The current number is saved so the loop keeps reading only while the
						// very next header repeats it. For example, headers 103, 103, 103, 104
						// give three pairs, and 104 is left for the outer switch.
						int fieldNumber = reader.FieldNumber;
						// The first element's header was already consumed by the outer loop, so
						// the body runs once before TryReadFieldHeader is ever asked.
						do
						{
							ProtoBuf.SubItemToken subItemToken19 = Readers.StartSubItem(reader);
							retval1.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
							Readers.EndSubItem(subItemToken19, reader);
						}
						while (reader.TryReadFieldHeader(fieldNumber));
						// The array holds only this contiguous run; if 103 appears again after
						// some other field, that later run builds a new array that replaces this
						// one.
						retval.purchaseCosts = retval1.ToArray();
						break;
					}
				case 104:
					{
						retval.levelUnlock = reader.ReadInt32();
						break;
					}
				case 105:
					{
						// ReadBoolean takes the varint as written, and the protobuf convention
						// reads any non-zero value as true.
						retval.showInMarket = reader.ReadBoolean();
						break;
					}
				case 106:
					{
						ProtoBuf.SubItemToken subItemToken17 = Readers.StartSubItem(reader);
						retval.visibleExpression = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken17, reader);
						break;
					}
				case 107:
					{
						ProtoBuf.SubItemToken subItemToken18 = Readers.StartSubItem(reader);
						retval.buyableExpression = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken18, reader);
						break;
					}
				case 108:
					{
						retval.marketPriority = reader.ReadInt32();
						break;
					}
				case 109:
					{
						retval.maxInstances = reader.ReadInt32();
						break;
					}
				case 110:
					{
						retval.groupName = reader.ReadString();
						break;
					}
				case 111:
					{
						retval.groupLimit = reader.ReadInt32();
						break;
					}
				case 112:
					{
						retval.buildItem = reader.ReadString();
						break;
					}
				case 113:
					{
						retval.buildAmount = reader.ReadInt32();
						break;
					}
				case 114:
					{
						retval.sellPrice = reader.ReadInt32();
						break;
					}
				case 115:
					{
						retval.suppressAvailabilityAlert = reader.ReadBoolean();
						break;
					}
				case 116:
					{
						retval.marketCategory = reader.ReadInt32();
						break;
					}
				case 117:
					{
						// Integer fields such as this one are read as plain int32 with no range
						// check, so zero or negative values pass through as read.
						retval.blobLoadLimit = reader.ReadInt32();
						break;
					}
				case 118:
					{
						retval.isGranted = reader.ReadBoolean();
						break;
					}
				case 119:
					{
						ProtoBuf.SubItemToken subItemToken23 = Readers.StartSubItem(reader);
						retval.customMarketPrefabExpression = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken23, reader);
						break;
					}
				case 120:
					{
						retval.customMarketPrefab = reader.ReadString();
						break;
					}
				case 121:
					{
						retval.overrideMarketPrefab = reader.ReadString();
						break;
					}
				case 122:
					{
						retval.cardDataProtoId = reader.ReadString();
						break;
					}
				case 123:
					{
						ProtoBuf.SubItemToken subItemToken21 = Readers.StartSubItem(reader);
						retval.visibleEndtimeExpression = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken21, reader);
						break;
					}
				case 124:
					{
						retval.expiringTimeKey = reader.ReadString();
						break;
					}
				case 125:
					{
						ProtoBuf.SubItemToken subItemToken20 = Readers.StartSubItem(reader);
						retval.expiringEndtimeExpression = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken20, reader);
						break;
					}
				case 126:
					{
						retval.lockedTextOverride = reader.ReadString();
						break;
					}
				case 127:
					{
						retval.peepSpawner = reader.ReadBoolean();
						break;
					}
				case 128:
					{
						retval.expiredDialogPath = reader.ReadString();
						break;
					}
				case 129:
					{
						retval.backgroundColorOverride = reader.ReadString();
						break;
					}
				case 130:
					{
						ProtoBuf.SubItemToken subItemToken6 = Readers.StartSubItem(reader);
						retval.purchaseCostAmountMultiplierExpression = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken6, reader);
						break;
					}
				case 131:
					{
						ProtoBuf.SubItemToken subItemToken7 = Readers.StartSubItem(reader);
						retval.overrideMarketPrefabExpression = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken7, reader);
						break;
					}
				default:
					{
						// Unhandled field numbers are skipped according to their wire type, which
						// keeps the loop aligned on the next header instead of misreading payload
						// bytes as a header.
						reader.SkipField();
						break;
					}
			}
		}
		// This is the same instance that was passed in, or the one created above, after every
		// field of this message level has been consumed.
		return retval;
	}

	/// <summary>
	/// Reads a mill message with the same loop, merge and sub-item rules as the decoration reader.
	/// Its own numbers differ, though: prefab is 17, icon is 19, and 2 is the recipe list. A field
	/// number therefore means nothing outside its own reader.
	/// </summary>
	static ProtoMill ReadProtoMill(Readers reader, ProtoMill retval = null)
	{
		if (retval == null)
		{
			retval = new ProtoMill();
		}
		int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
				case 17:
					{
						retval.prefab = reader.ReadString();
						break;
					}
				case 19:
					{
						retval.icon = reader.ReadString();
						break;
					}
				case 21:
					{
						// Seconds are stored as a plain int32; a zero or negative value is kept
						// exactly as decoded.
						retval.constructionTimeSeconds = reader.ReadInt32();
						break;
					}
				case 22:
					{
						retval.constructionAccelerationCashCost = reader.ReadInt32();
						break;
					}
				case 30:
					{
						retval.constructionLoot = reader.ReadString();
						break;
					}
				case 45:
					{
						retval.onTapToolInteractSound = reader.ReadString();
						break;
					}
				case 46:
					{
						retval.onTapToolCompleteSound = reader.ReadString();
						break;
					}
				case 52:
					{
						retval.collectSound = reader.ReadString();
						break;
					}
				case 57:
					{
						retval.allowKeyBuyout = reader.ReadBoolean();
						break;
					}
				case 58:
					{
						retval.visual = reader.ReadString();
						break;
					}
				case 59:
					{
						retval.visualUI = reader.ReadString();
						break;
					}
				case 60:
					{
						ProtoBuf.SubItemToken subItemToken14 = Readers.StartSubItem(reader);
						// Like every expression in these readers, this is decoded into a new
						// object, so a repeated 60 replaces the earlier expression.
						retval.limitedTimeExpression = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken14, reader);
						break;
					}
				case 61:
					{
						retval.altVisual = reader.ReadString();
						break;
					}
				case 62:
					{
						retval.altVisualUI = reader.ReadString();
						break;
					}
				case 63:
					{
						ProtoBuf.SubItemToken subItemToken13 = Readers.StartSubItem(reader);
						retval.altVisualExpression = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken13, reader);
						break;
					}
				case 64:
					{
						retval.startHarvestable = reader.ReadBoolean();
						break;
					}
				case 65:
					{
						retval.finishCostOverride = reader.ReadInt32();
						break;
					}
				case 66:
					{
						retval.ruinId = reader.ReadString();
						break;
					}
				case 67:
					{
						retval.groupDisplayName = reader.ReadString();
						break;
					}
				case 68:
					{
						ProtoBuf.SubItemToken subItemToken12 = Readers.StartSubItem(reader);
						// This duration is decoded as an expression rather than a number, so it is
						// evaluated elsewhere and replaced wholesale when the field repeats.
						retval.limitedTimeDuration = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken12, reader);
						break;
					}
				case 69:
					{
						retval.visualHeadUI = reader.ReadString();
						break;
					}
				case 102:
					{
						retval.marketIcon = reader.ReadString();
						break;
					}
				case 103:
					{
						// Same contiguous-run rule as the other purchase-cost lists: the run ends
						// at the first header that is not 103.
						List<KeyValuePair<string, int>> retval1 = new List<KeyValuePair<string, int>>(0);
						int fieldNumber = reader.FieldNumber;
						do
						{
							ProtoBuf.SubItemToken subItemToken24 = Readers.StartSubItem(reader);
							retval1.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
							Readers.EndSubItem(subItemToken24, reader);
						}
						while (reader.TryReadFieldHeader(fieldNumber));
						retval.purchaseCosts = retval1.ToArray();
						break;
					}
				case 104:
					{
						retval.levelUnlock = reader.ReadInt32();
						break;
					}
				case 105:
					{
						retval.showInMarket = reader.ReadBoolean();
						break;
					}
				case 106:
					{
						ProtoBuf.SubItemToken subItemToken10 = Readers.StartSubItem(reader);
						retval.visibleExpression = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken10, reader);
						break;
					}
				case 107:
					{
						ProtoBuf.SubItemToken subItemToken11 = Readers.StartSubItem(reader);
						retval.buyableExpression = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken11, reader);
						break;
					}
				case 108:
					{
						retval.marketPriority = reader.ReadInt32();
						break;
					}
				case 109:
					{
						retval.maxInstances = reader.ReadInt32();
						break;
					}
				case 110:
					{
						retval.groupName = reader.ReadString();
						break;
					}
				case 111:
					{
						retval.groupLimit = reader.ReadInt32();
						break;
					}
				case 112:
					{
						retval.buildItem = reader.ReadString();
						break;
					}
				case 113:
					{
						retval.buildAmount = reader.ReadInt32();
						break;
					}
				case 114:
					{
						retval.sellPrice = reader.ReadInt32();
						break;
					}
				case 115:
					{
						retval.suppressAvailabilityAlert = reader.ReadBoolean();
						break;
					}
				case 116:
					{
						retval.marketCategory = reader.ReadInt32();
						break;
					}
				case 117:
					{
						retval.blobLoadLimit = reader.ReadInt32();
						break;
					}
				case 118:
					{
						retval.isGranted = reader.ReadBoolean();
						break;
					}
				case 119:
					{
						ProtoBuf.SubItemToken subItemToken8 = Readers.StartSubItem(reader);
						retval.customMarketPrefabExpression = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken8, reader);
						break;
					}
				case 120:
					{
						retval.customMarketPrefab = reader.ReadString();
						break;
					}
				case 121:
					{
						retval.overrideMarketPrefab = reader.ReadString();
						break;
					}
				case 122:
					{
						retval.cardDataProtoId = reader.ReadString();
						break;
					}
				case 123:
					{
						ProtoBuf.SubItemToken subItemToken9 = Readers.StartSubItem(reader);
						retval.visibleEndtimeExpression = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken9, reader);
						break;
					}
				case 124:
					{
						retval.expiringTimeKey = reader.ReadString();
						break;
					}
				case 125:
					{
						ProtoBuf.SubItemToken subItemToken2 = Readers.StartSubItem(reader);
						retval.expiringEndtimeExpression = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken2, reader);
						break;
					}
				case 126:
					{
						retval.lockedTextOverride = reader.ReadString();
						break;
					}
				case 127:
					{
						retval.peepSpawner = reader.ReadBoolean();
						break;
					}
				case 128:
					{
						retval.expiredDialogPath = reader.ReadString();
						break;
					}
				case 129:
					{
						retval.backgroundColorOverride = reader.ReadString();
						break;
					}
				case 130:
					{
						ProtoBuf.SubItemToken subItemToken6 = Readers.StartSubItem(reader);
						retval.purchaseCostAmountMultiplierExpression = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken6, reader);
						break;
					}
				case 131:
					{
						ProtoBuf.SubItemToken subItemToken7 = Readers.StartSubItem(reader);
						retval.overrideMarketPrefabExpression = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken7, reader);
						break;
					}
				case 204:
					{
						ProtoBuf.SubItemToken subItemToken1 = Readers.StartSubItem(reader);
						// Field 204 is the mill's self-nesting field, merged into the current
						// object like 202 for decorations, 205 for heroes and 231 for hero houses.
						// Since each type uses its own number, a 202 arriving here falls to the
						// default and is skipped.
						retval = ReadProtoMill(reader, retval);
						Readers.EndSubItem(subItemToken1, reader);
						break;
					}
				case 1001:
					{
						ProtoBuf.SubItemToken subItemToken12 = Readers.StartSubItem(reader);
						// Base market-item fields are read onto this mill, and the returned value
						// is cast back to ProtoMill.
						retval = (ProtoMill)ReadProtoMarketItem(reader, retval);
						Readers.EndSubItem(subItemToken12, reader);
						break;
					}
				case 2:
					{
						// Each recipe is a length-prefixed sub-message decoded into a fresh
						// ProtoMillRecipe. Three consecutive 2 headers followed by 17 yield a
						// three-element recipeList, and 17 is then handled by the outer loop.
						List<ProtoMillRecipe> retval1 = new List<ProtoMillRecipe>(0);
						int fieldNumber = reader.FieldNumber;
						do
						{
							ProtoBuf.SubItemToken subItemToken25 = Readers.StartSubItem(reader);
							retval1.Add(ReadProtoMillRecipe(reader, null));
							Readers.EndSubItem(subItemToken25, reader);
						}
						while (reader.TryReadFieldHeader(fieldNumber));
						// A second, separate run of field 2 replaces this array instead of
						// extending it.
						retval.recipeList = retval1.ToArray();
						break;
					}
				default:
					{
						reader.SkipField();
						break;
					}
			}
		}
		return retval;
	}

	/// <summary>
	/// Reads a hero message. Besides the shared market block, fields 21–47 cover visuals, lending,
	/// purchase confirmation and hero-house placement, and 205 and 1001 merge nested and base data
	/// into the same instance.
	/// </summary>
	static ProtoHero ReadProtoHero(Readers reader, ProtoHero retval = null)
	{
		if (retval == null)
		{
			retval = new ProtoHero();
		}
		int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
				case 2:
					{
						retval.icon = reader.ReadString();
						break;
					}
				case 3:
					{
						retval.prefab = reader.ReadString();
						break;
					}
				case 21:
					{
						ProtoBuf.SubItemToken subItemToken11 = Readers.StartSubItem(reader);
						retval.limitedTimeExpression = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken11, reader);
						break;
					}
				case 22:
					{
						// Strings carry their own length prefix, so unlike the pair and recipe
						// lists no StartSubItem is needed per element.
						List<string> retval1 = new List<string>(0);
						int fieldNumber = reader.FieldNumber;
						do
						{
							retval1.Add(reader.ReadString());
						}
						while (reader.TryReadFieldHeader(fieldNumber));
						// As with the other repeated fields, only the contiguous run ending here
						// is kept in specialItems.
						retval.specialItems = retval1.ToArray();
						break;
					}
				case 23:
					{
						ProtoBuf.SubItemToken subItemToken10 = Readers.StartSubItem(reader);
						retval.limitedTimeDuration = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken10, reader);
						break;
					}
				case 24:
					{
						ProtoBuf.SubItemToken subItemToken9 = Readers.StartSubItem(reader);
						retval.lendingEligibilityExpression = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken9, reader);
						break;
					}
				case 25:
					{
						retval.canLend = reader.ReadBoolean();
						break;
					}
				case 26:
					{
						retval.nameColor = reader.ReadString();
						break;
					}
				case 27:
					{
						retval.purchaseConfirmPrefab = reader.ReadString();
						break;
					}
				case 28:
					{
						// The float goes through the class's ReadFloat helper instead of a
						// ProtoReader method, so its decoding lives there.
						retval.purchaseConfirmAnchorScale = ReadFloat(reader);
						break;
					}
				case 31:
					{
						retval.gender = reader.ReadString();
						break;
					}
				case 32:
					{
						// The ReadHeroType helper decodes this value, as it does for the
						// TypeOfHero entries below, so heroes and hero houses read hero types the
						// same way.
						retval.heroType = ReadHeroType(reader);
						break;
					}
				case 33:
					{
						retval.sortPriority = reader.ReadInt32();
						break;
					}
				case 34:
					{
						retval.unlockWithRuin = reader.ReadString();
						break;
					}
				case 35:
					{
						retval.heroHouse = reader.ReadString();
						break;
					}
				case 36:
					{
						// Stored as an int32 without a bounds check against any house size.
						retval.reservedHeroHousePosition = reader.ReadInt32();
						break;
					}
				case 37:
					{
						retval.visual = reader.ReadString();
						break;
					}
				case 38:
					{
						retval.visualUI = reader.ReadString();
						break;
					}
				case 39:
					{
						retval.altVisual = reader.ReadString();
						break;
					}
				case 40:
					{
						retval.altVisualUI = reader.ReadString();
						break;
					}
				case 41:
					{
						ProtoBuf.SubItemToken subItemToken8 = Readers.StartSubItem(reader);
						retval.altVisualExpression = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken8, reader);
						break;
					}
				case 42:
					{
						retval.visualHeadUI = reader.ReadString();
						break;
					}
				case 43:
					{
						retval.overrideHeroId = reader.ReadString();
						break;
					}
				case 45:
					{
						retval.expirationMotdId = reader.ReadString();
						break;
					}
				case 46:
					{
						retval.customPurchaseLocKey = reader.ReadString();
						break;
					}
				case 47:
					{
						retval.isTemp = reader.ReadBoolean();
						break;
					}
				case 102:
					{
						retval.marketIcon = reader.ReadString();
						break;
					}
				case 103:
					{
						List<KeyValuePair<string, int>> retval1 = new List<KeyValuePair<string, int>>(0);
						int fieldNumber = reader.FieldNumber;
						do
						{
							ProtoBuf.SubItemToken subItemToken12 = Readers.StartSubItem(reader);
							retval1.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
							Readers.EndSubItem(subItemToken12, reader);
						}
						while (reader.TryReadFieldHeader(fieldNumber));
						// Purchase costs for heroes follow the same pair-per-sub-item layout as in
						// the other item readers.
						retval.purchaseCosts = retval1.ToArray();
						break;
					}
				case 104:
					{
						retval.levelUnlock = reader.ReadInt32();
						break;
					}
				case 105:
					{
						retval.showInMarket = reader.ReadBoolean();
						break;
					}
				case 106:
					{
						ProtoBuf.SubItemToken subItemToken6 = Readers.StartSubItem(reader);
						retval.visibleExpression = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken6, reader);
						break;
					}
				case 107:
					{
						ProtoBuf.SubItemToken subItemToken7 = Readers.StartSubItem(reader);
						retval.buyableExpression = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken7, reader);
						break;
					}
				case 108:
					{
						retval.marketPriority = reader.ReadInt32();
						break;
					}
				case 109:
					{
						retval.maxInstances = reader.ReadInt32();
						break;
					}
				case 110:
					{
						retval.groupName = reader.ReadString();
						break;
					}
				case 111:
					{
						retval.groupLimit = reader.ReadInt32();
						break;
					}
				case 112:
					{
						retval.buildItem = reader.ReadString();
						break;
					}
				case 113:
					{
						retval.buildAmount = reader.ReadInt32();
						break;
					}
				case 114:
					{
						retval.sellPrice = reader.ReadInt32();
						break;
					}
				case 115:
					{
						retval.suppressAvailabilityAlert = reader.ReadBoolean();
						break;
					}
				case 116:
					{
						retval.marketCategory = reader.ReadInt32();
						break;
					}
				case 117:
					{
						retval.blobLoadLimit = reader.ReadInt32();
						break;
					}
				case 118:
					{
						retval.isGranted = reader.ReadBoolean();
						break;
					}
				case 119:
					{
						ProtoBuf.SubItemToken subItemToken4 = Readers.StartSubItem(reader);
						retval.customMarketPrefabExpression = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken4, reader);
						break;
					}
				case 120:
					{
						retval.customMarketPrefab = reader.ReadString();
						break;
					}
				case 121:
					{
						retval.overrideMarketPrefab = reader.ReadString();
						break;
					}
				case 122:
					{
						retval.cardDataProtoId = reader.ReadString();
						break;
					}
				case 123:
					{
						ProtoBuf.SubItemToken subItemToken5 = Readers.StartSubItem(reader);
						retval.visibleEndtimeExpression = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken5, reader);
						break;
					}
				case 124:
					{
						retval.expiringTimeKey = reader.ReadString();
						break;
					}
				case 125:
					{
						ProtoBuf.SubItemToken subItemToken2 = Readers.StartSubItem(reader);
						retval.expiringEndtimeExpression = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken2, reader);
						break;
					}
				case 126:
					{
						retval.lockedTextOverride = reader.ReadString();
						break;
					}
				case 127:
					{
						retval.peepSpawner = reader.ReadBoolean();
						break;
					}
				case 128:
					{
						retval.expiredDialogPath = reader.ReadString();
						break;
					}
				case 129:
					{
						retval.backgroundColorOverride = reader.ReadString();
						break;
					}
				case 130:
					{
						ProtoBuf.SubItemToken subItemToken6 = Readers.StartSubItem(reader);
						retval.purchaseCostAmountMultiplierExpression = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken6, reader);
						break;
					}
				case 131:
					{
						ProtoBuf.SubItemToken subItemToken7 = Readers.StartSubItem(reader);
						retval.overrideMarketPrefabExpression = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken7, reader);
						break;
					}
				case 205:
					{
						ProtoBuf.SubItemToken subItemToken1 = Readers.StartSubItem(reader);
						// Field 205 merges a nested hero message into this object; the recursive
						// call stops at the sub-item's end because of StartSubItem.
						retval = ReadProtoHero(reader, retval);
						Readers.EndSubItem(subItemToken1, reader);
						break;
					}
				case 1001:
					{
						ProtoBuf.SubItemToken subItemToken12 = Readers.StartSubItem(reader);
						// Base market-item data is read onto this hero, and the result is cast
						// back to ProtoHero.
						retval = (ProtoHero)ReadProtoMarketItem(reader, retval);
						Readers.EndSubItem(subItemToken12, reader);
						break;
					}
				default:
					{
						reader.SkipField();
						break;
					}
			}
		}
		return retval;
	}

	/// <summary>
	/// Reads a hero-house message: construction timing and loot, a list of accepted hero types, an
	/// unlock expression, the shared market block, and 231 and 1001 for nested and base data.
	/// </summary>
	static ProtoHeroHouse ReadProtoHeroHouse(Readers reader, ProtoHeroHouse retval = null)
	{
		if (retval == null)
		{
			retval = new ProtoHeroHouse();
		}
		int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
				case 2:
					{
						retval.icon = reader.ReadString();
						break;
					}
				case 3:
					{
						retval.prefab = reader.ReadString();
						break;
					}
				case 21:
					{
						// Construction time and acceleration cost sit at 21 and 22 here as in the
						// mill reader, but loot is 24 here and 30 there.
						retval.constructionTimeSeconds = reader.ReadInt32();
						break;
					}
				case 22:
					{
						retval.constructionAccelerationCashCost = reader.ReadInt32();
						break;
					}
				case 24:
					{
						retval.constructionLoot = reader.ReadString();
						break;
					}
				case 25:
					{
						// The whole hero-type list goes to ReadList_ProtoHeroHouse_TypeOfHero_
						// while the reader sits on the first field 25. Unlike the other repeated
						// fields in this class, no local list or TryReadFieldHeader loop is used
						// here.
						retval.heroTypes = ReadList_ProtoHeroHouse_TypeOfHero_(reader);
						break;
					}
				case 26:
					{
						ProtoBuf.SubItemToken subItemToken4 = Readers.StartSubItem(reader);
						// The unlock expression is built fresh, so a later 26 on the wire replaces
						// it.
						retval.visualUnlockExpression = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken4, reader);
						break;
					}
				case 29:
					{
						retval.customIntroMotd = reader.ReadString();
						break;
					}
				case 30:
					{
						retval.isTempHero = reader.ReadBoolean();
						break;
					}
				case 102:
					{
						retval.marketIcon = reader.ReadString();
						break;
					}
				case 103:
					{
						List<KeyValuePair<string, int>> retval1 = new List<KeyValuePair<string, int>>(0);
						int fieldNumber = reader.FieldNumber;
						do
						{
							ProtoBuf.SubItemToken subItemToken12 = Readers.StartSubItem(reader);
							retval1.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
							Readers.EndSubItem(subItemToken12, reader);
						}
						while (reader.TryReadFieldHeader(fieldNumber));
						retval.purchaseCosts = retval1.ToArray();
						break;
					}
				case 104:
					{
						retval.levelUnlock = reader.ReadInt32();
						break;
					}
				case 105:
					{
						retval.showInMarket = reader.ReadBoolean();
						break;
					}
				case 106:
					{
						ProtoBuf.SubItemToken subItemToken6 = Readers.StartSubItem(reader);
						retval.visibleExpression = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken6, reader);
						break;
					}
				case 107:
					{
						ProtoBuf.SubItemToken subItemToken7 = Readers.StartSubItem(reader);
						retval.buyableExpression = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken7, reader);
						break;
					}
				case 108:
					{
						retval.marketPriority = reader.ReadInt32();
						break;
					}
				case 109:
					{
						retval.maxInstances = reader.ReadInt32();
						break;
					}
				case 110:
					{
						retval.groupName = reader.ReadString();
						break;
					}
				case 111:
					{
						retval.groupLimit = reader.ReadInt32();
						break;
					}
				case 112:
					{
						retval.buildItem = reader.ReadString();
						break;
					}
				case 113:
					{
						retval.buildAmount = reader.ReadInt32();
						break;
					}
				case 114:
					{
						retval.sellPrice = reader.ReadInt32();
						break;
					}
				case 115:
					{
						retval.suppressAvailabilityAlert = reader.ReadBoolean();
						break;
					}
				case 116:
					{
						retval.marketCategory = reader.ReadInt32();
						break;
					}
				case 117:
					{
						retval.blobLoadLimit = reader.ReadInt32();
						break;
					}
				case 118:
					{
						retval.isGranted = reader.ReadBoolean();
						break;
					}
				case 119:
					{
						ProtoBuf.SubItemToken subItemToken8 = Readers.StartSubItem(reader);
						retval.customMarketPrefabExpression = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken8, reader);
						break;
					}
				case 120:
					{
						retval.customMarketPrefab = reader.ReadString();
						break;
					}
				case 121:
					{
						retval.overrideMarketPrefab = reader.ReadString();
						break;
					}
				case 122:
					{
						retval.cardDataProtoId = reader.ReadString();
						break;
					}
				case 123:
					{
						ProtoBuf.SubItemToken subItemToken9 = Readers.StartSubItem(reader);
						retval.visibleEndtimeExpression = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken9, reader);
						break;
					}
				case 124:
					{
						retval.expiringTimeKey = reader.ReadString();
						break;
					}
				case 125:
					{
						ProtoBuf.SubItemToken subItemToken2 = Readers.StartSubItem(reader);
						retval.expiringEndtimeExpression = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken2, reader);
						break;
					}
				case 126:
					{
						retval.lockedTextOverride = reader.ReadString();
						break;
					}
				case 127:
					{
						retval.peepSpawner = reader.ReadBoolean();
						break;
					}
				case 128:
					{
						retval.expiredDialogPath = reader.ReadString();
						break;
					}
				case 129:
					{
						retval.backgroundColorOverride = reader.ReadString();
						break;
					}
				case 130:
					{
						ProtoBuf.SubItemToken subItemToken6 = Readers.StartSubItem(reader);
						retval.purchaseCostAmountMultiplierExpression = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken6, reader);
						break;
					}
				case 131:
					{
						ProtoBuf.SubItemToken subItemToken7 = Readers.StartSubItem(reader);
						retval.overrideMarketPrefabExpression = ReadProtoExpression(reader, null);
						Readers.EndSubItem(subItemToken7, reader);
						break;
					}
				case 231:
					{
						ProtoBuf.SubItemToken subItemToken1 = Readers.StartSubItem(reader);
						// Field 231 merges a nested hero-house message into this object, with the
						// sub-item limit stopping the recursive loop at its end.
						retval = ReadProtoHeroHouse(reader, retval);
						Readers.EndSubItem(subItemToken1, reader);
						break;
					}
				case 1001:
					{
						ProtoBuf.SubItemToken subItemToken12 = Readers.StartSubItem(reader);
						// Base market-item data is read onto this hero house, and the result is
						// cast back to ProtoHeroHouse.
						retval = (ProtoHeroHouse)ReadProtoMarketItem(reader, retval);
						Readers.EndSubItem(subItemToken12, reader);
						break;
					}
				default:
					{
						reader.SkipField();
						break;
					}
			}
		}
		return retval;
	}

	/// <summary>
	/// Reads one hero-type entry, whose only known field is 1; any other number is skipped. An
	/// empty sub-message returns an entry whose heroType keeps its default value.
	/// </summary>
	static ProtoHeroHouse.TypeOfHero ReadProtoHeroHouse_TypeOfHero(Readers reader, ProtoHeroHouse.TypeOfHero retval = null)
	{
		if (retval == null)
		{
			retval = new ProtoHeroHouse.TypeOfHero();
		}
		int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
				case 1:
					{
						// If field 1 repeats within one entry, the last value read is kept.
						retval.heroType = ReadHeroType(reader);
						break;
					}
				default:
					{
						reader.SkipField();
						break;
					}
			}
		}
		return retval;
	}
}
