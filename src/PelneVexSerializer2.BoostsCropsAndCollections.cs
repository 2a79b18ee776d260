/*
 * Decodes protobuf-net wire data into boost definitions, their modifier subclasses, crop
 * definitions, and several generic list, dictionary, pair and range shapes, as static readers on
 * the partial TypeModel. Every object reader runs the same loop: read a field header until it
 * returns 0, dispatch on the field number, decode the value, and skip anything it does not
 * recognise. Nested messages are bracketed by StartSubItem and EndSubItem, so the inner loop stops
 * at the end of the sub-item. ProtoBoostModifier is polymorphic: fields 777 to 791 choose the
 * concrete subclass, and the subclass readers shown here also decode the shared fields 1 to 4.
 * Repeated fields are gathered by reading consecutive headers that carry the same field number.
 */
using ProtoBuf.Meta;
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class PelneVexSerializer2 : TypeModel
{
	/// <summary>
	/// Fills retval, or a new instance when null is passed, from the current message.
	/// ReadProtoBoostModifier calls this with null to create the subclass, while the 779 branch
	/// passes the object being filled so that a nested message of the same type merges into it.
	/// Fields 1 to 4 are the shared modifier fields and 8 to 11 belong to this subtype.
	/// </summary>
	private static BoostModLTAddRandomDrop ReadBoostModLTAddRandomDrop(ProtoBuf.ProtoReader reader, BoostModLTAddRandomDrop retval = null)
	{
		if (retval == null) retval = new BoostModLTAddRandomDrop();

		var fieldNumber = 0;
		// ReadFieldHeader returns 0 at the end of the enclosing sub-item or stream, which ends the
		// loop. A field number that appears twice simply overwrites the earlier value, so the last
		// occurrence wins.
		while ((fieldNumber = reader.ReadFieldHeader()) > 0)
		switch (fieldNumber)
		{
// Field 779 wraps a nested message of this same type. StartSubItem bounds reading to its length,
// the recursive call fills the same retval, and EndSubItem restores the outer bound. Without
// EndSubItem the reader would stay limited to the inner message.
case 779:
var subToken779 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval = (BoostModLTAddRandomDrop)ReadBoostModLTAddRandomDrop(reader, retval);
ProtoBuf.ProtoReader.EndSubItem(subToken779, reader);
break;
case 1:
retval.id = reader.ReadString();
break;
case 2:
retval.boostId = reader.ReadString();
break;
case 3:
retval.type = (BoostModifierType)ReadBoostModifierType(reader);
break;
case 4:
retval.amount = reader.ReadInt32();
break;
case 8:
retval.lootTableId = reader.ReadString();
break;
case 9:
retval.itemId = reader.ReadString();
break;
case 10:
retval.dropRateExpression = reader.ReadString();
break;
case 11:
retval.firstTimeFlag = reader.ReadString();
break;
// Unknown field numbers are skipped according to their wire type, which keeps the reader aligned
// on the next header instead of misreading payload bytes as a header.
default:
reader.SkipField();
break;
}

		return retval;
	}
	/// <summary>
	/// Uses the same loop and merge rule as the random-drop reader. Here 777 is the self-nesting
	/// field, and 8 to 11 carry four string ids specific to this subtype.
	/// </summary>
	private static BoostModLTBonusHeroDropRate ReadBoostModLTBonusHeroDropRate(ProtoBuf.ProtoReader reader, BoostModLTBonusHeroDropRate retval = null)
	{
		if (retval == null) retval = new BoostModLTBonusHeroDropRate();

		var fieldNumber = 0;
		while ((fieldNumber = reader.ReadFieldHeader()) > 0)
		switch (fieldNumber)
		{
case 777:
var subToken777 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval = (BoostModLTBonusHeroDropRate)ReadBoostModLTBonusHeroDropRate(reader, retval);
ProtoBuf.ProtoReader.EndSubItem(subToken777, reader);
break;
case 1:
retval.id = reader.ReadString();
break;
case 2:
retval.boostId = reader.ReadString();
break;
case 3:
retval.type = (BoostModifierType)ReadBoostModifierType(reader);
break;
case 4:
retval.amount = reader.ReadInt32();
break;
case 8:
retval.tableId = reader.ReadString();
break;
case 9:
retval.itemId = reader.ReadString();
break;
case 10:
retval.heroId = reader.ReadString();
break;
case 11:
retval.replacementItemId = reader.ReadString();
break;
default:
reader.SkipField();
break;
}

		return retval;
	}
	/// <summary>
	/// Uses the same loop and merge rule. 783 is the self-nesting field, and only fields 8 and 9
	/// are specific to this subtype.
	/// </summary>
	private static BoostModLTDropAmount ReadBoostModLTDropAmount(ProtoBuf.ProtoReader reader, BoostModLTDropAmount retval = null)
	{
		if (retval == null) retval = new BoostModLTDropAmount();

		var fieldNumber = 0;
		while ((fieldNumber = reader.ReadFieldHeader()) > 0)
		switch (fieldNumber)
		{
case 783:
var subToken783 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval = (BoostModLTDropAmount)ReadBoostModLTDropAmount(reader, retval);
ProtoBuf.ProtoReader.EndSubItem(subToken783, reader);
break;
case 1:
retval.id = reader.ReadString();
break;
case 2:
retval.boostId = reader.ReadString();
break;
case 3:
retval.type = (BoostModifierType)ReadBoostModifierType(reader);
break;
case 4:
retval.amount = reader.ReadInt32();
break;
case 8:
retval.tableId = reader.ReadString();
break;
case 9:
retval.itemId = reader.ReadString();
break;
default:
reader.SkipField();
break;
}

		return retval;
	}
	/// <summary>
	/// Uses the same loop and merge rule with 778 as the self-nesting field. Field 9 is read as a
	/// single string even though the target is itemIds, and field 10 is a boolean flag.
	/// </summary>
	private static BoostModLTDropMultiplier ReadBoostModLTDropMultiplier(ProtoBuf.ProtoReader reader, BoostModLTDropMultiplier retval = null)
	{
		if (retval == null) retval = new BoostModLTDropMultiplier();

		var fieldNumber = 0;
		while ((fieldNumber = reader.ReadFieldHeader()) > 0)
		switch (fieldNumber)
		{
case 778:
var subToken778 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval = (BoostModLTDropMultiplier)ReadBoostModLTDropMultiplier(reader, retval);
ProtoBuf.ProtoReader.EndSubItem(subToken778, reader);
break;
case 1:
retval.id = reader.ReadString();
break;
case 2:
retval.boostId = reader.ReadString();
break;
case 3:
retval.type = (BoostModifierType)ReadBoostModifierType(reader);
break;
case 4:
retval.amount = reader.ReadInt32();
break;
case 8:
retval.tableId = reader.ReadString();
break;
case 9:
retval.itemIds = reader.ReadString();
break;
case 10:
retval.amountIsPct = reader.ReadBoolean();
break;
default:
reader.SkipField();
break;
}

		return retval;
	}
	/// <summary>
	/// Uses the same loop and merge rule with 780 as the self-nesting field and two subtype string
	/// fields, 8 and 9.
	/// </summary>
	private static BoostModOrderboardOfferBonus ReadBoostModOrderboardOfferBonus(ProtoBuf.ProtoReader reader, BoostModOrderboardOfferBonus retval = null)
	{
		if (retval == null) retval = new BoostModOrderboardOfferBonus();

		var fieldNumber = 0;
		while ((fieldNumber = reader.ReadFieldHeader()) > 0)
		switch (fieldNumber)
		{
case 780:
var subToken780 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval = (BoostModOrderboardOfferBonus)ReadBoostModOrderboardOfferBonus(reader, retval);
ProtoBuf.ProtoReader.EndSubItem(subToken780, reader);
break;
case 1:
retval.id = reader.ReadString();
break;
case 2:
retval.boostId = reader.ReadString();
break;
case 3:
retval.type = (BoostModifierType)ReadBoostModifierType(reader);
break;
case 4:
retval.amount = reader.ReadInt32();
break;
case 8:
retval.orderboardId = reader.ReadString();
break;
case 9:
retval.itemId = reader.ReadString();
break;
default:
reader.SkipField();
break;
}

		return retval;
	}
	/// <summary>
	/// Uses the same loop and merge rule with 782 as the self-nesting field. Fields 8 and 9 are
	/// both plain strings.
	/// </summary>
	private static BoostModRuinWaitTime ReadBoostModRuinWaitTime(ProtoBuf.ProtoReader reader, BoostModRuinWaitTime retval = null)
	{
		if (retval == null) retval = new BoostModRuinWaitTime();

		var fieldNumber = 0;
		while ((fieldNumber = reader.ReadFieldHeader()) > 0)
		switch (fieldNumber)
		{
case 782:
var subToken782 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval = (BoostModRuinWaitTime)ReadBoostModRuinWaitTime(reader, retval);
ProtoBuf.ProtoReader.EndSubItem(subToken782, reader);
break;
case 1:
retval.id = reader.ReadString();
break;
case 2:
retval.boostId = reader.ReadString();
break;
case 3:
retval.type = (BoostModifierType)ReadBoostModifierType(reader);
break;
case 4:
retval.amount = reader.ReadInt32();
break;
case 8:
retval.ruinId = reader.ReadString();
break;
case 9:
retval.waitTimeType = reader.ReadString();
break;
default:
reader.SkipField();
break;
}

		return retval;
	}
	/// <summary>
	/// Uses the same loop and merge rule with 785 as the self-nesting field. Its only subtype field
	/// is 8.
	/// </summary>
	private static BoostModSellItemCoinBonus ReadBoostModSellItemCoinBonus(ProtoBuf.ProtoReader reader, BoostModSellItemCoinBonus retval = null)
	{
		if (retval == null) retval = new BoostModSellItemCoinBonus();

		var fieldNumber = 0;
		while ((fieldNumber = reader.ReadFieldHeader()) > 0)
		switch (fieldNumber)
		{
case 785:
var subToken785 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval = (BoostModSellItemCoinBonus)ReadBoostModSellItemCoinBonus(reader, retval);
ProtoBuf.ProtoReader.EndSubItem(subToken785, reader);
break;
case 1:
retval.id = reader.ReadString();
break;
case 2:
retval.boostId = reader.ReadString();
break;
case 3:
retval.type = (BoostModifierType)ReadBoostModifierType(reader);
break;
case 4:
retval.amount = reader.ReadInt32();
break;
case 8:
retval.itemId = reader.ReadString();
break;
default:
reader.SkipField();
break;
}

		return retval;
	}
	/// <summary>
	/// Uses the same loop and merge rule with 781 as the self-nesting field. It has no fields
	/// beyond the shared 1 to 4, so a message with anything else has those fields skipped.
	/// </summary>
	private static BoostModSocialDailySpins ReadBoostModSocialDailySpins(ProtoBuf.ProtoReader reader, BoostModSocialDailySpins retval = null)
	{
		if (retval == null) retval = new BoostModSocialDailySpins();

		var fieldNumber = 0;
		while ((fieldNumber = reader.ReadFieldHeader()) > 0)
		switch (fieldNumber)
		{
case 781:
var subToken781 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval = (BoostModSocialDailySpins)ReadBoostModSocialDailySpins(reader, retval);
ProtoBuf.ProtoReader.EndSubItem(subToken781, reader);
break;
case 1:
retval.id = reader.ReadString();
break;
case 2:
retval.boostId = reader.ReadString();
break;
case 3:
retval.type = (BoostModifierType)ReadBoostModifierType(reader);
break;
case 4:
retval.amount = reader.ReadInt32();
break;
default:
reader.SkipField();
break;
}

		return retval;
	}
	/// <summary>
	/// Uses the same loop and merge rule with 786 as the self-nesting field and a single subtype
	/// field, 8.
	/// </summary>
	private static BoostModSpawnHero ReadBoostModSpawnHero(ProtoBuf.ProtoReader reader, BoostModSpawnHero retval = null)
	{
		if (retval == null) retval = new BoostModSpawnHero();

		var fieldNumber = 0;
		while ((fieldNumber = reader.ReadFieldHeader()) > 0)
		switch (fieldNumber)
		{
case 786:
var subToken786 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval = (BoostModSpawnHero)ReadBoostModSpawnHero(reader, retval);
ProtoBuf.ProtoReader.EndSubItem(subToken786, reader);
break;
case 1:
retval.id = reader.ReadString();
break;
case 2:
retval.boostId = reader.ReadString();
break;
case 3:
retval.type = (BoostModifierType)ReadBoostModifierType(reader);
break;
case 4:
retval.amount = reader.ReadInt32();
break;
case 8:
retval.heroId = reader.ReadString();
break;
default:
reader.SkipField();
break;
}

		return retval;
	}
	/// <summary>
	/// Builds a boost definition from fields 2 to 22 and 102 to 131, all on the same instance.
	/// Nested messages appear in three places: 242 repeats this type, 1001 is handed to
	/// ReadProtoMarketItem, and several fields hold ProtoExpression sub-messages. Field 1 has no
	/// case here, so it is skipped.
	/// </summary>
	private static ProtoBoost ReadProtoBoost(ProtoBuf.ProtoReader reader, ProtoBoost retval = null)
	{
		if (retval == null) retval = new ProtoBoost();

		var fieldNumber = 0;
		while ((fieldNumber = reader.ReadFieldHeader()) > 0)
		switch (fieldNumber)
		{
// Field 242 nests another ProtoBoost message whose fields are merged into this instance through
// the recursive call with retval.
case 242:
var subToken242 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval = (ProtoBoost)ReadProtoBoost(reader, retval);
ProtoBuf.ProtoReader.EndSubItem(subToken242, reader);
break;
// Field 1001 hands the object being filled to ReadProtoMarketItem inside its own sub-item bounds
// and casts the returned value back to ProtoBoost. A returned object of another type would make
// the cast throw InvalidCastException.
case 1001:
var subToken1001 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval = (ProtoBoost)ReadProtoMarketItem(reader, retval);
ProtoBuf.ProtoReader.EndSubItem(subToken1001, reader);
break;
case 2:
retval.typeID = reader.ReadString();
break;
case 3:
retval.icon = reader.ReadString();
break;
case 4:
retval.prefabs = reader.ReadString();
break;
case 5:
retval.currency = reader.ReadString();
break;
case 6:
retval.price = reader.ReadInt32();
break;
case 7:
retval.duration = reader.ReadInt32();
break;
case 9:
retval.color = reader.ReadString();
break;
case 10:
// Repeated message field. FieldNumber is the header just consumed, each element is its own
// sub-item decoded by the polymorphic modifier reader, and TryReadFieldHeader consumes the next
// header only when it is 10 again. For example, three consecutive field-10 entries followed by
// field 11 give a three-element mods array, and the 11 header is left for the outer switch.
var list10 = new List<ProtoBoostModifier>(0);
var fieldNumber10 = reader.FieldNumber;
// A do-while is used because the header that led here already announced one element, so at least
// one is always read before the next header is checked.
do {
    var subToken10 = ProtoBuf.ProtoReader.StartSubItem(reader);
    list10.Add(ReadProtoBoostModifier(reader, null));
    ProtoBuf.ProtoReader.EndSubItem(subToken10, reader);
} while (reader.TryReadFieldHeader(fieldNumber10));
// A separate, later run of field 10 would start a new list and replace this array, so only the
// last contiguous run survives.
retval.mods = list10.ToArray();
break;
case 11:
retval.consumableItemId = reader.ReadString();
break;
case 12:
retval.consumableAmount = reader.ReadInt32();
break;
case 13:
retval.buyDiscount = (float)ReadFloat(reader);
break;
case 14:
retval.bannerPrefab = reader.ReadString();
break;
case 15:
retval.allowFirstFreeBoost = reader.ReadBoolean();
break;
case 16:
retval.boostCategory = (BoostCategory)ReadBoostCategory(reader);
break;
case 17:
// Strings are length-delimited on the wire by themselves, so these elements are read directly
// without a StartSubItem bracket. Consecutive field-17 headers are collected the same way as the
// mods above.
var list17 = new List<string>(0);
var fieldNumber17 = reader.FieldNumber;
do {
    list17.Add(reader.ReadString());
} while (reader.TryReadFieldHeader(fieldNumber17));
retval.incompatibleIds = list17.ToArray();
break;
case 18:
retval.groupId = reader.ReadString();
break;
case 19:
// Each expression field is read with null, which creates a fresh ProtoExpression; a repeated
// occurrence of the same field replaces the earlier expression rather than merging into it.
var subToken19 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval.unlockAfterTimestamp = (ProtoExpression)ReadProtoExpression(reader, null);
ProtoBuf.ProtoReader.EndSubItem(subToken19, reader);
break;
case 20:
var subToken20 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval.requirements = (ProtoExpression)ReadProtoExpression(reader, null);
ProtoBuf.ProtoReader.EndSubItem(subToken20, reader);
break;
case 21:
retval.purchaseDialog = reader.ReadString();
break;
case 22:
retval.applyOrder = reader.ReadInt32();
break;
case 102:
retval.marketIcon = reader.ReadString();
break;
case 103:
// Each cost is a sub-item holding a key/value message. An entry lacking field 1 yields a null key
// and one lacking field 2 yields a value of 0, and both are kept as they are in the array.
var list103 = new List<KeyValuePair<string, int>>(0);
var fieldNumber103 = reader.FieldNumber;
do {
    var subToken103 = ProtoBuf.ProtoReader.StartSubItem(reader);
    list103.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
    ProtoBuf.ProtoReader.EndSubItem(subToken103, reader);
} while (reader.TryReadFieldHeader(fieldNumber103));
retval.purchaseCosts = list103.ToArray();
break;
case 104:
retval.levelUnlock = reader.ReadInt32();
break;
case 105:
retval.showInMarket = reader.ReadBoolean();
break;
case 106:
var subToken106 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval.visibleExpression = (ProtoExpression)ReadProtoExpression(reader, null);
ProtoBuf.ProtoReader.EndSubItem(subToken106, reader);
break;
case 107:
var subToken107 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval.buyableExpression = (ProtoExpression)ReadProtoExpression(reader, null);
ProtoBuf.ProtoReader.EndSubItem(subToken107, reader);
break;
case 108:
retval.marketPriority = reader.ReadInt32();
break;
case 109:
retval.maxInstances = reader.ReadInt32();
break;
case 110:
retval.groupName = reader.ReadString();
break;
case 111:
retval.groupLimit = reader.ReadInt32();
break;
case 112:
retval.buildItem = reader.ReadString();
break;
case 113:
retval.buildAmount = reader.ReadInt32();
break;
case 114:
retval.sellPrice = reader.ReadInt32();
break;
case 115:
retval.suppressAvailabilityAlert = reader.ReadBoolean();
break;
case 116:
retval.marketCategory = reader.ReadInt32();
break;
case 117:
retval.blobLoadLimit = reader.ReadInt32();
break;
case 118:
retval.isGranted = reader.ReadBoolean();
break;
case 119:
var subToken119 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval.customMarketPrefabExpression = (ProtoExpression)ReadProtoExpression(reader, null);
ProtoBuf.ProtoReader.EndSubItem(subToken119, reader);
break;
case 120:
retval.customMarketPrefab = reader.ReadString();
break;
case 121:
retval.overrideMarketPrefab = reader.ReadString();
break;
case 122:
retval.cardDataProtoId = reader.ReadString();
break;
case 123:
var subToken123 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval.visibleEndtimeExpression = (ProtoExpression)ReadProtoExpression(reader, null);
ProtoBuf.ProtoReader.EndSubItem(subToken123, reader);
break;
case 124:
retval.expiringTimeKey = reader.ReadString();
break;
case 125:
var subToken125 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval.expiringEndtimeExpression = (ProtoExpression)ReadProtoExpression(reader, null);
ProtoBuf.ProtoReader.EndSubItem(subToken125, reader);
break;
case 126:
retval.lockedTextOverride = reader.ReadString();
break;
case 127:
retval.peepSpawner = reader.ReadBoolean();
break;
case 128:
retval.expiredDialogPath = reader.ReadString();
break;
case 129:
retval.backgroundColorOverride = reader.ReadString();
break;
case 130:
var subToken130 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval.purchaseCostAmountMultiplierExpression = (ProtoExpression)ReadProtoExpression(reader, null);
ProtoBuf.ProtoReader.EndSubItem(subToken130, reader);
break;
case 131:
var subToken131 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval.overrideMarketPrefabExpression = (ProtoExpression)ReadProtoExpression(reader, null);
ProtoBuf.ProtoReader.EndSubItem(subToken131, reader);
break;
// Fields without a case here are passed over, so data carrying extra numbers still decodes.
default:
reader.SkipField();
break;
}

		return retval;
	}
	/// <summary>
	/// Decodes a modifier whose concrete class is chosen by its subtype field. Each of 777 to 791
	/// replaces retval with a new subclass instance read from the nested message, while 1 to 4 set
	/// the shared fields on whatever retval is at that moment. The subtype field must therefore
	/// come before 1 to 4 in the data; shared fields read earlier stay on the discarded base
	/// instance. Callers receive the base type and must test or cast it to reach subclass fields.
	/// </summary>
	private static ProtoBoostModifier ReadProtoBoostModifier(ProtoBuf.ProtoReader reader, ProtoBoostModifier retval = null)
	{
		if (retval == null) retval = new ProtoBoostModifier();

		var fieldNumber = 0;
		while ((fieldNumber = reader.ReadFieldHeader()) > 0)
		switch (fieldNumber)
		{
// Each subtype reader is passed null, so it creates its own instance. For example, a message with
// field 778 followed by field 4 = 5 returns a BoostModLTDropMultiplier whose amount this loop then
// sets to 5.
case 777:
var subToken777 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval = (BoostModLTBonusHeroDropRate)ReadBoostModLTBonusHeroDropRate(reader, null);
ProtoBuf.ProtoReader.EndSubItem(subToken777, reader);
break;
case 778:
var subToken778 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval = (BoostModLTDropMultiplier)ReadBoostModLTDropMultiplier(reader, null);
ProtoBuf.ProtoReader.EndSubItem(subToken778, reader);
break;
case 779:
var subToken779 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval = (BoostModLTAddRandomDrop)ReadBoostModLTAddRandomDrop(reader, null);
ProtoBuf.ProtoReader.EndSubItem(subToken779, reader);
break;
case 780:
var subToken780 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval = (BoostModOrderboardOfferBonus)ReadBoostModOrderboardOfferBonus(reader, null);
ProtoBuf.ProtoReader.EndSubItem(subToken780, reader);
break;
case 781:
var subToken781 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval = (BoostModSocialDailySpins)ReadBoostModSocialDailySpins(reader, null);
ProtoBuf.ProtoReader.EndSubItem(subToken781, reader);
break;
case 782:
var subToken782 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval = (BoostModRuinWaitTime)ReadBoostModRuinWaitTime(reader, null);
ProtoBuf.ProtoReader.EndSubItem(subToken782, reader);
break;
case 783:
var subToken783 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval = (BoostModLTDropAmount)ReadBoostModLTDropAmount(reader, null);
ProtoBuf.ProtoReader.EndSubItem(subToken783, reader);
break;
case 784:
var subToken784 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval = (BoostModGrowTime)ReadBoostModGrowTime(reader, null);
ProtoBuf.ProtoReader.EndSubItem(subToken784, reader);
break;
case 785:
var subToken785 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval = (BoostModSellItemCoinBonus)ReadBoostModSellItemCoinBonus(reader, null);
ProtoBuf.ProtoReader.EndSubItem(subToken785, reader);
break;
case 786:
var subToken786 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval = (BoostModSpawnHero)ReadBoostModSpawnHero(reader, null);
ProtoBuf.ProtoReader.EndSubItem(subToken786, reader);
break;
case 787:
var subToken787 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval = (BoostModHelpingHandInterval)ReadBoostModHelpingHandInterval(reader, null);
ProtoBuf.ProtoReader.EndSubItem(subToken787, reader);
break;
case 788:
var subToken788 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval = (BoostModAsymDrop)ReadBoostModAsymDrop(reader, null);
ProtoBuf.ProtoReader.EndSubItem(subToken788, reader);
break;
case 789:
var subToken789 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval = (BoostModInstantFinish)ReadBoostModInstantFinish(reader, null);
ProtoBuf.ProtoReader.EndSubItem(subToken789, reader);
break;
case 790:
var subToken790 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval = (BoostModCraftingFrenzy)ReadBoostModCraftingFrenzy(reader, null);
ProtoBuf.ProtoReader.EndSubItem(subToken790, reader);
break;
case 791:
var subToken791 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval = (BoostModDoobers)ReadBoostModDoobers(reader, null);
ProtoBuf.ProtoReader.EndSubItem(subToken791, reader);
break;
// The shared fields also appear inside each subtype's nested message. Values given here, after the
// subtype field, overwrite the ones read inside it.
case 1:
retval.id = reader.ReadString();
break;
case 2:
retval.boostId = reader.ReadString();
break;
case 3:
retval.type = (BoostModifierType)ReadBoostModifierType(reader);
break;
case 4:
retval.amount = reader.ReadInt32();
break;
default:
reader.SkipField();
break;
}

		return retval;
	}
	/// <summary>
	/// Decodes a crop definition with the same header loop. 133 nests another ProtoCrop message
	/// that is merged into this instance, and field 1 has no case, so it is skipped like any
	/// unknown field.
	/// </summary>
	private static ProtoCrop ReadProtoCrop(ProtoBuf.ProtoReader reader, ProtoCrop retval = null)
	{
		if (retval == null) retval = new ProtoCrop();

		var fieldNumber = 0;
		while ((fieldNumber = reader.ReadFieldHeader()) > 0)
		switch (fieldNumber)
		{
// The recursive call receives retval, so nested values overwrite or add to fields already set
// rather than producing a separate crop.
case 133:
var subToken133 = ProtoBuf.ProtoReader.StartSubItem(reader);
retval = (ProtoCrop)ReadProtoCrop(reader, retval);
ProtoBuf.ProtoReader.EndSubItem(subToken133, reader);
break;
case 2:
retval.levelUnlock = reader.ReadInt32();
break;
case 3:
retval.prefab = reader.ReadString();
break;
case 4:
retval.icon = reader.ReadString();
break;
case 5:
retval.lootTableId = reader.ReadString();
break;
case 6:
retval.lootItem = reader.ReadString();
break;
case 7:
retval.collectSound = reader.ReadString();
break;
case 8:
retval.waitTime = reader.ReadInt32();
break;
case 9:
retval.costType = reader.ReadString();
break;
case 10:
retval.costAmount = reader.ReadInt32();
break;
case 11:
retval.onTapToolInteractSound = reader.ReadString();
break;
case 12:
retval.onTapToolCompleteSound = reader.ReadString();
break;
case 13:
retval.allowKeyBuyout = reader.ReadBoolean();
break;
default:
reader.SkipField();
break;
}

		return retval;
	}
	/// <summary>
	/// Reads a key/value message in which field 1 is the key and field 2 the value. The caller
	/// supplies the sub-item bounds. Because KeyValuePair is immutable, the parts are gathered in
	/// locals and combined only after the loop ends at the sub-item's end.
	/// </summary>
	private static KeyValuePair<string, int> ReadKeyValuePair_System_String_System_Int32_(ProtoBuf.ProtoReader reader)
	{
		string retval_Key = null;
		// A missing key stays null and a missing value stays 0. For example, a message holding
		// only field 2 = 3 yields (null, 3).
		int retval_Value = 0;

		var fieldNumber = 0;
		while ((fieldNumber = reader.ReadFieldHeader()) > 0)
		switch (fieldNumber)
		{
case 1:
retval_Key = reader.ReadString();
break;
case 2:
retval_Value = reader.ReadInt32();
break;
default:
reader.SkipField();
break;
}

		return new KeyValuePair<string, int>(retval_Key, retval_Value);
	}
	/// <summary>
	/// Called after the header of a map field has been read. Each entry is a sub-item holding one
	/// pair, and entries are added while the following headers repeat the same field number.
	/// </summary>
	private static Dictionary<string, ProtoData> ReadDictionary_System_String_ProtoData_(ProtoBuf.ProtoReader reader)
	{
		var retval = new Dictionary<string, ProtoData>();
		var fieldNumber = reader.FieldNumber;
		do {
			var subToken = ProtoBuf.ProtoReader.StartSubItem(reader);
			var pair = ReadKeyValuePair_System_String_ProtoData_(reader);
			ProtoBuf.ProtoReader.EndSubItem(subToken, reader);
			// Dictionary.Add throws ArgumentException on a repeated key, so two entries with the
			// same key abort the read instead of keeping the later one.
			retval.Add(pair.Key, pair.Value);
		} while (reader.TryReadFieldHeader(fieldNumber));
		return retval;
	}
	/// <summary>
	/// Uses the same entry loop as the ProtoData map, built on the string/int pair reader shown
	/// above.
	/// </summary>
	private static Dictionary<string, int> ReadDictionary_System_String_System_Int32_(ProtoBuf.ProtoReader reader)
	{
		var retval = new Dictionary<string, int>();
		var fieldNumber = reader.FieldNumber;
		do {
			var subToken = ProtoBuf.ProtoReader.StartSubItem(reader);
			var pair = ReadKeyValuePair_System_String_System_Int32_(reader);
			ProtoBuf.ProtoReader.EndSubItem(subToken, reader);
			// Besides the duplicate-key ArgumentException, an entry with no field 1 arrives with a
			// null key, which Dictionary.Add rejects with ArgumentNullException.
			retval.Add(pair.Key, pair.Value);
		} while (reader.TryReadFieldHeader(fieldNumber));
		return retval;
	}
	/// <summary>
	/// Each integer is its own field occurrence read in place with no sub-item bracket. Collection
	/// stops at the first header with a different number, which is left unread for the caller.
	/// </summary>
	private static List<int> ReadList_System_Int32_(ProtoBuf.ProtoReader reader)
	{
		var retval = new List<int>(0);
		var fieldNumber = reader.FieldNumber;
		do {
			int value = reader.ReadInt32();
			retval.Add(value);
		} while (reader.TryReadFieldHeader(fieldNumber));
		return retval;
	}
	/// <summary>
	/// Uses the same run-collection loop as the integer list. Each element is decoded in place by
	/// ReadSVObstructionManager_TerrainType and cast, with no sub-item bracket around it.
	/// </summary>
	private static List<SVObstructionManager.TerrainType> ReadList_SVObstructionManager_TerrainType_(ProtoBuf.ProtoReader reader)
	{
		var retval = new List<SVObstructionManager.TerrainType>(0);
		var fieldNumber = reader.FieldNumber;
		do {
			SVObstructionManager.TerrainType value = (SVObstructionManager.TerrainType)ReadSVObstructionManager_TerrainType(reader);
			retval.Add(value);
		} while (reader.TryReadFieldHeader(fieldNumber));
		return retval;
	}
	/// <summary>
	/// Uses the same entry loop as the other dictionaries. A repeated key makes Dictionary.Add
	/// throw ArgumentException.
	/// </summary>
	private static Dictionary<string, byte[]> ReadDictionary_System_String_System_Byte___(ProtoBuf.ProtoReader reader)
	{
		var retval = new Dictionary<string, byte[]>();
		var fieldNumber = reader.FieldNumber;
		do {
			var subToken = ProtoBuf.ProtoReader.StartSubItem(reader);
			var pair = ReadKeyValuePair_System_String_System_Byte___(reader);
			ProtoBuf.ProtoReader.EndSubItem(subToken, reader);
			retval.Add(pair.Key, pair.Value);
		} while (reader.TryReadFieldHeader(fieldNumber));
		return retval;
	}
	/// <summary>
	/// Uses the same entry loop as the other dictionaries, built on the string/string pair reader.
	/// A missing key reaches Add as null and throws ArgumentNullException, while a missing value is
	/// stored as null.
	/// </summary>
	private static Dictionary<string, string> ReadDictionary_System_String_System_String_(ProtoBuf.ProtoReader reader)
	{
		var retval = new Dictionary<string, string>();
		var fieldNumber = reader.FieldNumber;
		do {
			var subToken = ProtoBuf.ProtoReader.StartSubItem(reader);
			var pair = ReadKeyValuePair_System_String_System_String_(reader);
			ProtoBuf.ProtoReader.EndSubItem(subToken, reader);
			retval.Add(pair.Key, pair.Value);
		} while (reader.TryReadFieldHeader(fieldNumber));
		return retval;
	}
	/// <summary>
	/// Unlike the terrain list, each element here is a nested message. It is read inside its own
	/// sub-item by a reader that is given null, so it creates a fresh object per entry.
	/// </summary>
	private static List<ProtoHeroHouse.TypeOfHero> ReadList_ProtoHeroHouse_TypeOfHero_(ProtoBuf.ProtoReader reader)
	{
		var retval = new List<ProtoHeroHouse.TypeOfHero>(0);
		var fieldNumber = reader.FieldNumber;
		do {
			var subToken = ProtoBuf.ProtoReader.StartSubItem(reader);
			ProtoHeroHouse.TypeOfHero value = (ProtoHeroHouse.TypeOfHero)ReadProtoHeroHouse_TypeOfHero(reader, null);
			ProtoBuf.ProtoReader.EndSubItem(subToken, reader);
			retval.Add(value);
		} while (reader.TryReadFieldHeader(fieldNumber));
		return retval;
	}
	/// <summary>
	/// Min and Max default to 0, and nothing checks their order. For example, data with only field
	/// 2 = 7 gives Range(0, 7), and field 1 = 9 with field 2 = 2 gives Range(9, 2).
	/// </summary>
	private static Range<int> ReadRange_System_Int32_(ProtoBuf.ProtoReader reader)
	{
		var retval_Min = 0;
		var retval_Max = 0;

		var fieldNumber = 0;
		while ((fieldNumber = reader.ReadFieldHeader()) > 0)
		switch (fieldNumber)
		{
case 1:
retval_Min = reader.ReadInt32();
break;
case 2:
retval_Max = reader.ReadInt32();
break;
default:
reader.SkipField();
break;
}

		return new Range<int>(retval_Min, retval_Max);
	}
	/// <summary>
	/// Same as the integer range, but both bounds go through the shared ReadFloat helper and
	/// default to 0 when their field is absent.
	/// </summary>
	private static Range<float> ReadRange_System_Single_(ProtoBuf.ProtoReader reader)
	{
		var retval_Min = (float)0;
		var retval_Max = (float)0;

		var fieldNumber = 0;
		while ((fieldNumber = reader.ReadFieldHeader()) > 0)
		switch (fieldNumber)
		{
case 1:
retval_Min = (float)ReadFloat(reader);
break;
case 2:
retval_Max = (float)ReadFloat(reader);
break;
default:
reader.SkipField();
break;
}

		return new Range<float>(retval_Min, retval_Max);
	}
	/// <summary>
	/// A pair with no key or no value field keeps null for that part. Later occurrences of field 1
	/// or 2 replace earlier ones.
	/// </summary>
	private static KeyValuePair<string, string> ReadKeyValuePair_System_String_System_String_(ProtoBuf.ProtoReader reader)
	{
		string retval_Key = null;
		string retval_Value = null;

		var fieldNumber = 0;
		while ((fieldNumber = reader.ReadFieldHeader()) > 0)
		switch (fieldNumber)
		{
case 1:
retval_Key = reader.ReadString();
break;
case 2:
retval_Value = reader.ReadString();
break;
default:
reader.SkipField();
break;
}

		return new KeyValuePair<string, string>(retval_Key, retval_Value);
	}
	/// <summary>
	/// Each cost is a nested message read in its own sub-item with a fresh object per element.
	/// Consecutive headers with the starting field number are collected until another number
	/// appears.
	/// </summary>
	private static List<ProtoGameOfChance.PurchaseCost> ReadList_ProtoGameOfChance_PurchaseCost_(ProtoBuf.ProtoReader reader)
	{
		var retval = new List<ProtoGameOfChance.PurchaseCost>(0);
		var fieldNumber = reader.FieldNumber;
		do {
			var subToken = ProtoBuf.ProtoReader.StartSubItem(reader);
			ProtoGameOfChance.PurchaseCost value = (ProtoGameOfChance.PurchaseCost)ReadProtoGameOfChance_PurchaseCost(reader, null);
			ProtoBuf.ProtoReader.EndSubItem(subToken, reader);
			retval.Add(value);
		} while (reader.TryReadFieldHeader(fieldNumber));
		return retval;
	}
	/// <summary>
	/// Uses the same collection loop as the purchase-cost list. Each weighted entry is read inside
	/// its own sub-item by a reader that is given null.
	/// </summary>
	private static List<ProtoWeightedListOfProtoIds.Entry> ReadList_ProtoWeightedListOfProtoIds_Entry_(ProtoBuf.ProtoReader reader)
	{
		var retval = new List<ProtoWeightedListOfProtoIds.Entry>(0);
		var fieldNumber = reader.FieldNumber;
		do {
			var subToken = ProtoBuf.ProtoReader.StartSubItem(reader);
			ProtoWeightedListOfProtoIds.Entry value = (ProtoWeightedListOfProtoIds.Entry)ReadProtoWeightedListOfProtoIds_Entry(reader, null);
			ProtoBuf.ProtoReader.EndSubItem(subToken, reader);
			retval.Add(value);
		} while (reader.TryReadFieldHeader(fieldNumber));
		return retval;
	}

}
