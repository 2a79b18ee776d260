/*
 * Decodes protocol-buffer streams into merchant, orderboard and order-configuration objects. It
 * reads field headers one at a time and assigns each recognised field number to the matching
 * member. Every Read method runs the same loop: ReadFieldHeader returns the next field number, or
 * 0 once the current message or sub-message is exhausted; a switch stores the value; and unknown
 * numbers are skipped. Nested messages are bracketed by StartSubItem and EndSubItem around a call
 * to the matching Read method. The methods therefore call one another down the object tree, from
 * merchants and orderboards through schemas to task builders, item sources and reward calculators.
 * Each method takes an optional existing instance, so wrapper fields can merge their contents into
 * the object already being built.
 */
using ProtoBuf;
using ProtoBuf.Meta;
using System.Collections.Generic;
using System.Linq;

public partial class PelneVexSerializer2 : TypeModel
{
	/// <summary>
	/// Builds a ProtoMerchant from the current message. When retval is passed in, fields are
	/// written onto that object instead of a new one, which is how fields 206 and 1001 fold nested
	/// data into the same merchant. Members marked IsRequired that are missing from the stream are
	/// left at their default values without any error.
	/// </summary>
	private static ProtoMerchant ReadProtoMerchant(ProtoReader reader, ProtoMerchant retval = null)
	{
		// A null argument creates a fresh merchant; a non-null one is updated in place and
		// returned as the result.
		if (retval == null) retval = new ProtoMerchant();
int num;
			// This loop ends only when ReadFieldHeader yields 0. A field number may arrive more
			// than once, and each arrival overwrites a scalar member, so the last value in the
			// stream wins.
			while ((num = reader.ReadFieldHeader()) > 0)
			{
				switch(num)
				{
					// Field 206 holds a length-prefixed sub-message, and the recursive call reads
					// its fields onto the same retval, so they merge with the ones read at this
					// level. The token from StartSubItem must go back to EndSubItem after the
					// nested read; otherwise the reader stays confined to the sub-message and the
					// outer fields are never reached.
					case 206:
						SubItemToken subItemProtoMerchant = ProtoReader.StartSubItem(reader);
						retval = ReadProtoMerchant(reader, retval);
						ProtoReader.EndSubItem(subItemProtoMerchant, reader);
						break;
					// Field 1001 wraps data handled by ReadProtoMarketItem, which receives the
					// merchant being built. The cast back to ProtoMerchant throws
					// InvalidCastException if that call returns an object of any other type.
					case 1001:
						SubItemToken subItemProtoMarketItem = ProtoReader.StartSubItem(reader);
						retval = (ProtoMerchant)ReadProtoMarketItem(reader, retval);
						ProtoReader.EndSubItem(subItemProtoMarketItem, reader);
						break;
					// Scalar cases assign directly. A string field absent from the stream leaves
					// the member null on a freshly created merchant.
					case 17:
						retval.prefab = reader.ReadString();
						break;
					case 19:
						retval.icon = reader.ReadString();
						break;
					case 21:
						retval.constructionTimeSeconds = reader.ReadInt32();
						break;
					case 22:
						retval.constructionAccelerationCashCost = reader.ReadInt32();
						break;
					case 31:
						retval.constructionLoot = reader.ReadString();
						break;
					case 34:
						retval.maxOffers = reader.ReadInt32();
						break;
					// minOffers and maxOffers are stored exactly as read; nothing here compares
					// them, so a minimum above the maximum passes through unchanged.
					case 35:
						// Repeated field: the first header has already been consumed, so the do
						// loop always reads at least one element. TryReadFieldHeader then consumes
						// the next header only when it carries the same number, and otherwise
						// leaves it for the outer while. For headers 46, 46, 46, 49 the loop reads
						// three sources, stops at 49, and the outer switch handles 49 next. A
						// later run of 46 that follows some other field starts a new list and
						// replaces this array.
						retval.minOffers = reader.ReadInt32();
						break;
					case 36:
						retval.offerWaitSeconds = reader.ReadInt32();
						break;
					case 38:
						retval.activeSeconds = reader.ReadInt32();
						break;
					case 39:
						retval.waitSeconds = reader.ReadInt32();
						break;
					case 40:
						retval.canDismissLevel = reader.ReadInt32();
						break;
					case 46:
						List<ProtoMerchantSource> sourcesList = new List<ProtoMerchantSource>(0);
						// FieldNumber is the number of the header just read. It is captured so the
						// loop can test whether further entries of the same field follow.
						int fieldGotSources = reader.FieldNumber;
						do
						{
							SubItemToken subItemToken_sources_sources = ProtoReader.StartSubItem(reader);
							sourcesList.Add(ReadProtoMerchantSource(reader));
							ProtoReader.EndSubItem(subItemToken_sources_sources, reader);
						} while (reader.TryReadFieldHeader(fieldGotSources));
						// Because of the do loop, a field that is present always yields at least
						// one element. A field that never appears leaves sources null on a new
						// merchant.
						retval.sources = sourcesList.ToArray();
						break;
					case 49:
						retval.goldBonusMultiplier = ReadFloat(reader);
						break;
					case 50:
						retval.xpBonusMultiplier = ReadFloat(reader);
						break;
					case 51:
						retval.checkCraftingAbility = reader.ReadBoolean();
						break;
					case 52:
						// Expression fields are sub-messages parsed by ReadProtoExpression. It is
						// called without an existing instance, and its result replaces whatever
						// openExpression held before.
						SubItemToken subItemToken_openExpression = ProtoReader.StartSubItem(reader);
						retval.openExpression = ReadProtoExpression(reader);
						ProtoReader.EndSubItem(subItemToken_openExpression, reader);
						break;
					case 53:
						// Same consecutive-header pattern as sources: each field-53 entry is its
						// own sub-message, read by ReadProtoMerchantLevel.
						List<ProtoMerchantLevel> levelsList = new List<ProtoMerchantLevel>(0);
						int fieldGotLevels = reader.FieldNumber;
						do
						{
							SubItemToken subItemToken_levels_levels = ProtoReader.StartSubItem(reader);
							levelsList.Add(ReadProtoMerchantLevel(reader));
							ProtoReader.EndSubItem(subItemToken_levels_levels, reader);
						} while (reader.TryReadFieldHeader(fieldGotLevels));
						// Levels keep stream order; nothing here sorts them or checks them against
						// merchantLevel values.
						retval.levels = levelsList.ToArray();
						break;
					case 102:
						retval.marketIcon = reader.ReadString();
						break;
					case 103:
						// Each purchase cost is a separate sub-message, decoded into a string/int
						// pair by ReadKeyValuePair_System_String_System_Int32_. Because the result
						// is an array and not a dictionary, pairs keep stream order and duplicate
						// keys are kept.
						List<KeyValuePair<string, int>> purchaseCostsList = new List<KeyValuePair<string, int>>(0);
						int fieldGotPurchaseCosts = reader.FieldNumber;
						do
						{
							SubItemToken subItemToken_purchaseCosts_purchaseCosts = ProtoReader.StartSubItem(reader);
							purchaseCostsList.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
							ProtoReader.EndSubItem(subItemToken_purchaseCosts_purchaseCosts, reader);
						} while (reader.TryReadFieldHeader(fieldGotPurchaseCosts));
						retval.purchaseCosts = purchaseCostsList.ToArray();
						break;
					case 104:
						retval.levelUnlock = reader.ReadInt32();
						break;
					case 105:
						retval.showInMarket = reader.ReadBoolean();
						break;
					case 106:
						// Each of the expression fields 106, 107, 119, 123, 125, 130 and 131 is
						// handled the same way: a sub-message bracketed by its own token.
						SubItemToken subItemToken_visibleExpression = ProtoReader.StartSubItem(reader);
						retval.visibleExpression = ReadProtoExpression(reader);
						ProtoReader.EndSubItem(subItemToken_visibleExpression, reader);
						break;
					case 107:
						SubItemToken subItemToken_buyableExpression = ProtoReader.StartSubItem(reader);
						retval.buyableExpression = ReadProtoExpression(reader);
						ProtoReader.EndSubItem(subItemToken_buyableExpression, reader);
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
						SubItemToken subItemToken_customMarketPrefabExpression = ProtoReader.StartSubItem(reader);
						retval.customMarketPrefabExpression = ReadProtoExpression(reader);
						ProtoReader.EndSubItem(subItemToken_customMarketPrefabExpression, reader);
						break;
					case 120:
						// customMarketPrefab and customMarketPrefabExpression are separate fields,
						// and this reader stores each on its own without relating them.
						retval.customMarketPrefab = reader.ReadString();
						break;
					case 121:
						retval.overrideMarketPrefab = reader.ReadString();
						break;
					case 122:
						retval.cardDataProtoId = reader.ReadString();
						break;
					case 123:
						SubItemToken subItemToken_visibleEndtimeExpression = ProtoReader.StartSubItem(reader);
						retval.visibleEndtimeExpression = ReadProtoExpression(reader);
						ProtoReader.EndSubItem(subItemToken_visibleEndtimeExpression, reader);
						break;
					case 124:
						retval.expiringTimeKey = reader.ReadString();
						break;
					case 125:
						SubItemToken subItemToken_expiringEndtimeExpression = ProtoReader.StartSubItem(reader);
						retval.expiringEndtimeExpression = ReadProtoExpression(reader);
						ProtoReader.EndSubItem(subItemToken_expiringEndtimeExpression, reader);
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
						SubItemToken subItemToken_purchaseCostAmountMultiplierExpression = ProtoReader.StartSubItem(reader);
						retval.purchaseCostAmountMultiplierExpression = ReadProtoExpression(reader);
						ProtoReader.EndSubItem(subItemToken_purchaseCostAmountMultiplierExpression, reader);
						break;
					case 131:
						SubItemToken subItemToken_overrideMarketPrefabExpression = ProtoReader.StartSubItem(reader);
						retval.overrideMarketPrefabExpression = ReadProtoExpression(reader);
						ProtoReader.EndSubItem(subItemToken_overrideMarketPrefabExpression, reader);
						break;
					// Unrecognised numbers, such as 37 or 41 to 45, are skipped, so data carrying
					// extra fields still reads. If a ProtoMember number is changed without
					// changing the matching case, that member silently lands in this branch and is
					// never set.
					default:
						reader.SkipField();
						break;
				}
			}
		// The result is retval itself, so a caller that passes in an instance gets the same
		// reference back.
		return retval;
	}

	/// <summary>
	/// Reads a ProtoOrderboard with the same loop as the merchant reader. It returns the instance
	/// it was given, or a new one when retval is null.
	/// </summary>
	private static ProtoOrderboard ReadProtoOrderboard(ProtoReader reader, ProtoOrderboard retval = null)
	{
		if (retval == null) retval = new ProtoOrderboard();
int num;
			while ((num = reader.ReadFieldHeader()) > 0)
			{
				switch(num)
				{
					// Field 253 merges a nested message onto the board being built. If a field
					// appears both inside it and at this level, the value read last is the one
					// kept.
					case 253:
						SubItemToken subItemProtoOrderboard = ProtoReader.StartSubItem(reader);
						retval = ReadProtoOrderboard(reader, retval);
						ProtoReader.EndSubItem(subItemProtoOrderboard, reader);
						break;
					case 2:
						// Both defaultItemSources (2) and orderSchemaSources (3) gather
						// consecutive entries; each element is a length-prefixed sub-message read
						// into a new object.
						List<ProtoOrderItemSource> defaultItemSourcesList = new List<ProtoOrderItemSource>(0);
						int fieldGotDefaultItemSources = reader.FieldNumber;
						do
						{
							SubItemToken subItemToken_defaultItemSources_defaultItemSources = ProtoReader.StartSubItem(reader);
							defaultItemSourcesList.Add(ReadProtoOrderItemSource(reader));
							ProtoReader.EndSubItem(subItemToken_defaultItemSources_defaultItemSources, reader);
						} while (reader.TryReadFieldHeader(fieldGotDefaultItemSources));
						retval.defaultItemSources = defaultItemSourcesList.ToArray();
						break;
					case 3:
						List<ProtoOrderSchemaSource> orderSchemaSourcesList = new List<ProtoOrderSchemaSource>(0);
						int fieldGotOrderSchemaSources = reader.FieldNumber;
						do
						{
							SubItemToken subItemToken_orderSchemaSources_orderSchemaSources = ProtoReader.StartSubItem(reader);
							orderSchemaSourcesList.Add(ReadProtoOrderSchemaSource(reader));
							ProtoReader.EndSubItem(subItemToken_orderSchemaSources_orderSchemaSources, reader);
						} while (reader.TryReadFieldHeader(fieldGotOrderSchemaSources));
						retval.orderSchemaSources = orderSchemaSourcesList.ToArray();
						break;
					case 4:
						retval.rewardMultiplier = ReadFloat(reader);
						break;
					case 5:
						// Fields 5 to 9, 24 to 26 and 37 are single expression sub-messages. A
						// repeat of any of them replaces the earlier expression.
						SubItemToken subItemToken_globalMaxNumTasksExpression = ProtoReader.StartSubItem(reader);
						retval.globalMaxNumTasksExpression = ReadProtoExpression(reader);
						ProtoReader.EndSubItem(subItemToken_globalMaxNumTasksExpression, reader);
						break;
					case 6:
						SubItemToken subItemToken_allowWorkshopRepeatsExpression = ProtoReader.StartSubItem(reader);
						retval.allowWorkshopRepeatsExpression = ReadProtoExpression(reader);
						ProtoReader.EndSubItem(subItemToken_allowWorkshopRepeatsExpression, reader);
						break;
					case 7:
						SubItemToken subItemToken_globalMaxNumRepeatsExpression = ProtoReader.StartSubItem(reader);
						retval.globalMaxNumRepeatsExpression = ReadProtoExpression(reader);
						ProtoReader.EndSubItem(subItemToken_globalMaxNumRepeatsExpression, reader);
						break;
					case 8:
						SubItemToken subItemToken_reactivationTriggerExpression = ProtoReader.StartSubItem(reader);
						retval.reactivationTriggerExpression = ReadProtoExpression(reader);
						ProtoReader.EndSubItem(subItemToken_reactivationTriggerExpression, reader);
						break;
					case 9:
						SubItemToken subItemToken_isUnlockedExpression = ProtoReader.StartSubItem(reader);
						retval.isUnlockedExpression = ReadProtoExpression(reader);
						ProtoReader.EndSubItem(subItemToken_isUnlockedExpression, reader);
						break;
					case 10:
						retval.orderLogMaxSeconds = reader.ReadInt32();
						break;
					case 11:
						retval.tuningsPrefix = reader.ReadString();
						break;
					case 12:
						retval.orderSequenceId = reader.ReadString();
						break;
					case 13:
						// Each scripted order is a sub-message with plain string members.
						// ReadProtoScriptedOrder gets no instance, so every element is a new
						// object.
						List<ProtoScriptedOrder> scriptedOrderSequencesList = new List<ProtoScriptedOrder>(0);
						int fieldGotScriptedOrderSequences = reader.FieldNumber;
						do
						{
							SubItemToken subItemToken_scriptedOrderSequences_scriptedOrderSequences = ProtoReader.StartSubItem(reader);
							scriptedOrderSequencesList.Add(ReadProtoScriptedOrder(reader));
							ProtoReader.EndSubItem(subItemToken_scriptedOrderSequences_scriptedOrderSequences, reader);
						} while (reader.TryReadFieldHeader(fieldGotScriptedOrderSequences));
						retval.scriptedOrderSequences = scriptedOrderSequencesList.ToArray();
						break;
					case 14:
						retval.scriptedRewardSchemaId = reader.ReadString();
						break;
					case 15:
						retval.chooseSchemaByIndex = reader.ReadBoolean();
						break;
					case 21:
						// Recipients are collected like the other repeated sub-messages; the order
						// in the array is the order on the wire.
						List<ProtoOrderRecipient> possibleRecipientsList = new List<ProtoOrderRecipient>(0);
						int fieldGotPossibleRecipients = reader.FieldNumber;
						do
						{
							SubItemToken subItemToken_possibleRecipients_possibleRecipients = ProtoReader.StartSubItem(reader);
							possibleRecipientsList.Add(ReadProtoOrderRecipient(reader));
							ProtoReader.EndSubItem(subItemToken_possibleRecipients_possibleRecipients, reader);
						} while (reader.TryReadFieldHeader(fieldGotPossibleRecipients));
						retval.possibleRecipients = possibleRecipientsList.ToArray();
						break;
					case 22:
						retval.backupSchemaId = reader.ReadString();
						break;
					case 23:
						retval.deliveryWaitSeconds = ReadFloat(reader);
						break;
					case 24:
						SubItemToken subItemToken_numOrderSlotsExpression = ProtoReader.StartSubItem(reader);
						retval.numOrderSlotsExpression = ReadProtoExpression(reader);
						ProtoReader.EndSubItem(subItemToken_numOrderSlotsExpression, reader);
						break;
					case 25:
						SubItemToken subItemToken_allowSkippingExpression = ProtoReader.StartSubItem(reader);
						retval.allowSkippingExpression = ReadProtoExpression(reader);
						ProtoReader.EndSubItem(subItemToken_allowSkippingExpression, reader);
						break;
					case 26:
						SubItemToken subItemToken_skipRefreshSecondsExpression = ProtoReader.StartSubItem(reader);
						retval.skipRefreshSecondsExpression = ReadProtoExpression(reader);
						ProtoReader.EndSubItem(subItemToken_skipRefreshSecondsExpression, reader);
						break;
					case 31:
						retval.sellOrdersWholesale = reader.ReadBoolean();
						break;
					case 32:
						retval.successBonusXPRatio = ReadFloat(reader);
						break;
					case 33:
						retval.cratesPerOrder = reader.ReadInt32();
						break;
					case 35:
						// Repeated strings are not sub-messages, so no SubItemToken is needed;
						// each ReadString consumes one length-prefixed value. For headers 35, 35,
						// 36, creationMinutesBucketSettings gets two elements and 36 is handed to
						// the outer loop.
						List<string> creationMinutesBucketSettingsList = new List<string>(0);
						int fieldGotCreationMinutesBucketSettings = reader.FieldNumber;
						do
						{
							creationMinutesBucketSettingsList.Add(reader.ReadString());
						} while (reader.TryReadFieldHeader(fieldGotCreationMinutesBucketSettings));
						retval.creationMinutesBucketSettings = creationMinutesBucketSettingsList.ToArray();
						break;
					case 36:
						// schemaIdBucketMappings is read independently of
						// creationMinutesBucketSettings, and its length is not compared with that
						// array.
						List<string> schemaIdBucketMappingsList = new List<string>(0);
						int fieldGotSchemaIdBucketMappings = reader.FieldNumber;
						do
						{
							schemaIdBucketMappingsList.Add(reader.ReadString());
						} while (reader.TryReadFieldHeader(fieldGotSchemaIdBucketMappings));
						retval.schemaIdBucketMappings = schemaIdBucketMappingsList.ToArray();
						break;
					case 37:
						SubItemToken subItemToken_shouldUseLastBucketExpression = ProtoReader.StartSubItem(reader);
						retval.shouldUseLastBucketExpression = ReadProtoExpression(reader);
						ProtoReader.EndSubItem(subItemToken_shouldUseLastBucketExpression, reader);
						break;
					case 51:
						retval.isTimed = reader.ReadBoolean();
						break;
					case 52:
						retval.bulkRewardLootTableId = reader.ReadString();
						break;
					case 53:
						retval.shouldResetActiveTimeOnFirstSeen = reader.ReadBoolean();
						break;
					// Unknown orderboard fields are skipped in the same way as for merchants.
					default:
						reader.SkipField();
						break;
				}
			}
		return retval;
	}

	/// <summary>
	/// Reads one item source for orderboard field 2 and schema field 3, so any change here affects
	/// both. Number 3 has no case and is skipped if present.
	/// </summary>
	private static ProtoOrderItemSource ReadProtoOrderItemSource(ProtoReader reader, ProtoOrderItemSource retval = null)
	{
		if (retval == null) retval = new ProtoOrderItemSource();
int num;
			while ((num = reader.ReadFieldHeader()) > 0)
			{
				switch(num)
				{
					case 1:
						retval.itemId = reader.ReadString();
						break;
					case 2:
						// ReadOrderItemSourceType decodes the enum. When field 2 is absent, type
						// stays at the enum's zero value.
						retval.type = ReadOrderItemSourceType(reader);
						break;
					case 4:
						// chooseWeight and maxGlobalRepeats are expressions, not numbers, and each
						// arrives in its own sub-message.
						SubItemToken subItemToken_chooseWeight = ProtoReader.StartSubItem(reader);
						retval.chooseWeight = ReadProtoExpression(reader);
						ProtoReader.EndSubItem(subItemToken_chooseWeight, reader);
						break;
					case 5:
						SubItemToken subItemToken_maxGlobalRepeats = ProtoReader.StartSubItem(reader);
						retval.maxGlobalRepeats = ReadProtoExpression(reader);
						ProtoReader.EndSubItem(subItemToken_maxGlobalRepeats, reader);
						break;
					case 6:
						retval.hideUntilLevel = reader.ReadInt32();
						break;
					case 7:
						SubItemToken subItemToken_minQuantityExpression = ProtoReader.StartSubItem(reader);
						retval.minQuantityExpression = ReadProtoExpression(reader);
						ProtoReader.EndSubItem(subItemToken_minQuantityExpression, reader);
						break;
					case 8:
						SubItemToken subItemToken_maxQuantityExpression = ProtoReader.StartSubItem(reader);
						retval.maxQuantityExpression = ReadProtoExpression(reader);
						ProtoReader.EndSubItem(subItemToken_maxQuantityExpression, reader);
						break;
					default:
						reader.SkipField();
						break;
				}
			}
		return retval;
	}

	/// <summary>
	/// Reads a schema id and its chance expression for orderboard field 3. Any number other than 1
	/// or 2 is skipped.
	/// </summary>
	private static ProtoOrderSchemaSource ReadProtoOrderSchemaSource(ProtoReader reader, ProtoOrderSchemaSource retval = null)
	{
		if (retval == null) retval = new ProtoOrderSchemaSource();
int num;
			while ((num = reader.ReadFieldHeader()) > 0)
			{
				switch(num)
				{
					case 1:
						retval.schemaId = reader.ReadString();
						break;
					case 2:
						SubItemToken subItemToken_percentChanceExpression = ProtoReader.StartSubItem(reader);
						retval.percentChanceExpression = ReadProtoExpression(reader);
						ProtoReader.EndSubItem(subItemToken_percentChanceExpression, reader);
						break;
					default:
						reader.SkipField();
						break;
				}
			}
		return retval;
	}

	/// <summary>
	/// Reads one recipient for orderboard field 21. pathIndex stays 0 when field 4 is absent.
	/// </summary>
	private static ProtoOrderRecipient ReadProtoOrderRecipient(ProtoReader reader, ProtoOrderRecipient retval = null)
	{
		if (retval == null) retval = new ProtoOrderRecipient();
int num;
			while ((num = reader.ReadFieldHeader()) > 0)
			{
				switch(num)
				{
					case 1:
						retval.orderRecipientId = reader.ReadString();
						break;
					case 2:
						retval.icon = reader.ReadString();
						break;
					case 3:
						SubItemToken subItemToken_unlockExpression = ProtoReader.StartSubItem(reader);
						retval.unlockExpression = ReadProtoExpression(reader);
						ProtoReader.EndSubItem(subItemToken_unlockExpression, reader);
						break;
					case 4:
						retval.pathIndex = reader.ReadInt32();
						break;
					default:
						reader.SkipField();
						break;
				}
			}
		return retval;
	}

	/// <summary>
	/// Every member of a scripted order is a string read directly, so no sub-item tokens are
	/// involved.
	/// </summary>
	private static ProtoScriptedOrder ReadProtoScriptedOrder(ProtoReader reader, ProtoScriptedOrder retval = null)
	{
		if (retval == null) retval = new ProtoScriptedOrder();
int num;
			while ((num = reader.ReadFieldHeader()) > 0)
			{
				switch(num)
				{
					case 1:
						retval.sequenceId = reader.ReadString();
						break;
					case 2:
						retval.tasks = reader.ReadString();
						break;
					case 3:
						retval.rewards = reader.ReadString();
						break;
					case 4:
						retval.recipientId = reader.ReadString();
						break;
					default:
						reader.SkipField();
						break;
				}
			}
		return retval;
	}

	/// <summary>
	/// Reads a ProtoOrderSchema. A newly created schema already holds empty taskBuilders and
	/// extraItemSources from its constructor, so those stay empty, not null, when fields 2 or 3 are
	/// missing.
	/// </summary>
	private static ProtoOrderSchema ReadProtoOrderSchema(ProtoReader reader, ProtoOrderSchema retval = null)
	{
		if (retval == null) retval = new ProtoOrderSchema();
int num;
			while ((num = reader.ReadFieldHeader()) > 0)
			{
				switch(num)
				{
					// Field 254 merges a nested message into the same schema, as 206 does for
					// merchants.
					case 254:
						SubItemToken subItemProtoOrderSchema = ProtoReader.StartSubItem(reader);
						retval = ReadProtoOrderSchema(reader, retval);
						ProtoReader.EndSubItem(subItemProtoOrderSchema, reader);
						break;
					case 2:
						// Task builders are collected from consecutive field-2 entries, each read
						// into a new ProtoOrderTaskBuilder.
						List<ProtoOrderTaskBuilder> taskBuildersList = new List<ProtoOrderTaskBuilder>(0);
						int fieldGotTaskBuilders = reader.FieldNumber;
						do
						{
							SubItemToken subItemToken_taskBuilders_taskBuilders = ProtoReader.StartSubItem(reader);
							taskBuildersList.Add(ReadProtoOrderTaskBuilder(reader));
							ProtoReader.EndSubItem(subItemToken_taskBuilders_taskBuilders, reader);
						} while (reader.TryReadFieldHeader(fieldGotTaskBuilders));
						retval.taskBuilders = taskBuildersList.ToArray();
						break;
					case 3:
						List<ProtoOrderItemSource> extraItemSourcesList = new List<ProtoOrderItemSource>(0);
						int fieldGotExtraItemSources = reader.FieldNumber;
						do
						{
							SubItemToken subItemToken_extraItemSources_extraItemSources = ProtoReader.StartSubItem(reader);
							extraItemSourcesList.Add(ReadProtoOrderItemSource(reader));
							ProtoReader.EndSubItem(subItemToken_extraItemSources_extraItemSources, reader);
						} while (reader.TryReadFieldHeader(fieldGotExtraItemSources));
						retval.extraItemSources = extraItemSourcesList.ToArray();
						break;
					case 4:
						retval.useItemsAsOverride = reader.ReadBoolean();
						break;
					case 5:
						retval.shouldFailOnNullTask = reader.ReadBoolean();
						break;
					case 6:
						retval.allowNestedCrafts = reader.ReadBoolean();
						break;
					case 7:
						retval.allowLevelLockedItems = reader.ReadBoolean();
						break;
					case 8:
						retval.shouldShareFirstQuantityChosen = reader.ReadBoolean();
						break;
					case 9:
						// The reward calculator is a single sub-message. The object returned by
						// ReadProtoOrderRewardCalculator replaces any calculator already present.
						SubItemToken subItemToken_rewardCalculator = ProtoReader.StartSubItem(reader);
						retval.rewardCalculator = ReadProtoOrderRewardCalculator(reader);
						ProtoReader.EndSubItem(subItemToken_rewardCalculator, reader);
						break;
					case 10:
						retval.rerollSchemasOnFail = reader.ReadBoolean();
						break;
					case 11:
						retval.skipRandomizeTasks = reader.ReadBoolean();
						break;
					case 12:
						retval.completeTimestampId = reader.ReadString();
						break;
					case 13:
						retval.skipTimestampId = reader.ReadString();
						break;
					case 111:
						// numTasksRange arrives as a Range<int> in its own sub-message, decoded by
						// ReadRange_System_Int32_.
						SubItemToken subItemToken_numTasksRange = ProtoReader.StartSubItem(reader);
						retval.numTasksRange = ReadRange_System_Int32_(reader);
						ProtoReader.EndSubItem(subItemToken_numTasksRange, reader);
						break;
					case 112:
						// Repeated ints come one header per value with no sub-message. The array
						// length is not checked against numTasksRange.
						List<int> numTasksWeightsList = new List<int>(0);
						int fieldGotNumTasksWeights = reader.FieldNumber;
						do
						{
							numTasksWeightsList.Add(reader.ReadInt32());
						} while (reader.TryReadFieldHeader(fieldGotNumTasksWeights));
						retval.numTasksWeights = numTasksWeightsList.ToArray();
						break;
					case 113:
						retval.maxNumMillTasks = reader.ReadInt32();
						break;
					case 114:
						retval.maxNumCraftTasks = reader.ReadInt32();
						break;
					case 115:
						retval.maxNumPoiTasks = reader.ReadInt32();
						break;
					case 116:
						retval.maxNumCropTasks = reader.ReadInt32();
						break;
					case 117:
						retval.maxNumTreeTasks = reader.ReadInt32();
						break;
					case 118:
						retval.maxNumAnimalTasks = reader.ReadInt32();
						break;
					case 121:
						retval.maxCraftTimeSeconds = reader.ReadInt32();
						break;
					case 131:
						SubItemToken subItemToken_targetValueExpression = ProtoReader.StartSubItem(reader);
						retval.targetValueExpression = ReadProtoExpression(reader);
						ProtoReader.EndSubItem(subItemToken_targetValueExpression, reader);
						break;
					case 132:
						retval.targetRangeModifier = ReadFloat(reader);
						break;
					case 133:
						retval.rushedTimeSeconds = reader.ReadInt32();
						break;
					default:
						reader.SkipField();
						break;
				}
			}
		return retval;
	}

	/// <summary>
	/// Reads one task builder for schema field 2. Quantity ranges arrive as Range&lt;int&gt;
	/// sub-messages and eat-percent ranges as Range&lt;float&gt; sub-messages.
	/// </summary>
	private static ProtoOrderTaskBuilder ReadProtoOrderTaskBuilder(ProtoReader reader, ProtoOrderTaskBuilder retval = null)
	{
		if (retval == null) retval = new ProtoOrderTaskBuilder();
int num;
			while ((num = reader.ReadFieldHeader()) > 0)
			{
				switch(num)
				{
					case 1:
						retval.optionalId = reader.ReadString();
						break;
					case 2:
						retval.shouldCountAgainstTypeLimits = reader.ReadBoolean();
						break;
					case 11:
						// quantityWeights uses the consecutive-header loop; headers 11, 11, 12
						// give two weights, then chooseMaxWeight is handled by the outer loop.
						List<int> quantityWeightsList = new List<int>(0);
						int fieldGotQuantityWeights = reader.FieldNumber;
						do
						{
							quantityWeightsList.Add(reader.ReadInt32());
						} while (reader.TryReadFieldHeader(fieldGotQuantityWeights));
						retval.quantityWeights = quantityWeightsList.ToArray();
						break;
					case 12:
						retval.chooseMaxWeight = reader.ReadBoolean();
						break;
					case 21:
						SubItemToken subItemToken_millTaskQuantityRange = ProtoReader.StartSubItem(reader);
						retval.millTaskQuantityRange = ReadRange_System_Int32_(reader);
						ProtoReader.EndSubItem(subItemToken_millTaskQuantityRange, reader);
						break;
					case 22:
						SubItemToken subItemToken_craftTaskQuantityRange = ProtoReader.StartSubItem(reader);
						retval.craftTaskQuantityRange = ReadRange_System_Int32_(reader);
						ProtoReader.EndSubItem(subItemToken_craftTaskQuantityRange, reader);
						break;
					case 23:
						SubItemToken subItemToken_poiTaskQuantityRange = ProtoReader.StartSubItem(reader);
						retval.poiTaskQuantityRange = ReadRange_System_Int32_(reader);
						ProtoReader.EndSubItem(subItemToken_poiTaskQuantityRange, reader);
						break;
					case 31:
						retval.maxCraftingTimeSeconds = reader.ReadInt32();
						break;
					case 41:
						retval.lockedItemWeight = reader.ReadInt32();
						break;
					case 42:
						retval.unpurchasedItemWeight = reader.ReadInt32();
						break;
					case 43:
						retval.recentItemWeight = reader.ReadInt32();
						break;
					case 44:
						retval.recentNumLevelsBehind = reader.ReadInt32();
						break;
					case 45:
						retval.lockedNumLevelsAhead = reader.ReadInt32();
						break;
					case 51:
						SubItemToken subItemToken_minInventoryCountExpression = ProtoReader.StartSubItem(reader);
						retval.minInventoryCountExpression = ReadProtoExpression(reader);
						ProtoReader.EndSubItem(subItemToken_minInventoryCountExpression, reader);
						break;
					case 52:
						// lowEatPercentRange and highEatPercentRange are decoded by
						// ReadRange_System_Single_. Their bounds are stored as read, and the two
						// ranges are not compared.
						SubItemToken subItemToken_lowEatPercentRange = ProtoReader.StartSubItem(reader);
						retval.lowEatPercentRange = ReadRange_System_Single_(reader);
						ProtoReader.EndSubItem(subItemToken_lowEatPercentRange, reader);
						break;
					case 53:
						SubItemToken subItemToken_highEatPercentRange = ProtoReader.StartSubItem(reader);
						retval.highEatPercentRange = ReadRange_System_Single_(reader);
						ProtoReader.EndSubItem(subItemToken_highEatPercentRange, reader);
						break;
					case 54:
						retval.highEatRangeWeight = reader.ReadInt32();
						break;
					case 55:
						retval.lowEatRangeWeight = reader.ReadInt32();
						break;
					case 56:
						retval.minInventoryWeightModifier = ReadFloat(reader);
						break;
					case 57:
						retval.perInventoryAmountWeightModifier = ReadFloat(reader);
						break;
					case 58:
						retval.isReverseThreshold = reader.ReadBoolean();
						break;
					case 61:
						SubItemToken subItemToken_workTimeSecondsExpression = ProtoReader.StartSubItem(reader);
						retval.workTimeSecondsExpression = ReadProtoExpression(reader);
						ProtoReader.EndSubItem(subItemToken_workTimeSecondsExpression, reader);
						break;
					case 62:
						SubItemToken subItemToken_timeModifierExpression = ProtoReader.StartSubItem(reader);
						retval.timeModifierExpression = ReadProtoExpression(reader);
						ProtoReader.EndSubItem(subItemToken_timeModifierExpression, reader);
						break;
					case 71:
						retval.quantityPreCapModifier = ReadFloat(reader);
						break;
					case 72:
						SubItemToken subItemToken_capValueExpression = ProtoReader.StartSubItem(reader);
						retval.capValueExpression = ReadProtoExpression(reader);
						ProtoReader.EndSubItem(subItemToken_capValueExpression, reader);
						break;
					case 81:
						SubItemToken subItemToken_unmakeableWeightModifier = ProtoReader.StartSubItem(reader);
						retval.unmakeableWeightModifier = ReadProtoExpression(reader);
						ProtoReader.EndSubItem(subItemToken_unmakeableWeightModifier, reader);
						break;
					case 91:
						SubItemToken subItemToken_minEligibleTimeExpression = ProtoReader.StartSubItem(reader);
						retval.minEligibleTimeExpression = ReadProtoExpression(reader);
						ProtoReader.EndSubItem(subItemToken_minEligibleTimeExpression, reader);
						break;
					case 92:
						SubItemToken subItemToken_maxEligibleTimeExpression = ProtoReader.StartSubItem(reader);
						retval.maxEligibleTimeExpression = ReadProtoExpression(reader);
						ProtoReader.EndSubItem(subItemToken_maxEligibleTimeExpression, reader);
						break;
					case 101:
						retval.EnsureCompletable = reader.ReadBoolean();
						break;
					default:
						reader.SkipField();
						break;
				}
			}
		return retval;
	}

	/// <summary>
	/// Reads a reward calculator. extraMultiplier has no field number here, so the stream never
	/// sets it, and it keeps whatever value the new object was constructed with.
	/// </summary>
	private static ProtoOrderRewardCalculator ReadProtoOrderRewardCalculator(ProtoReader reader, ProtoOrderRewardCalculator retval = null)
	{
		if (retval == null) retval = new ProtoOrderRewardCalculator();
int num;
			while ((num = reader.ReadFieldHeader()) > 0)
			{
				switch(num)
				{
					case 1:
						// When field 1 is absent, type stays at the enum's zero value.
						retval.type = ReadRewardCalculatorType(reader);
						break;
					case 11:
						SubItemToken subItemToken_xpRatioRange = ProtoReader.StartSubItem(reader);
						retval.xpRatioRange = ReadRange_System_Single_(reader);
						ProtoReader.EndSubItem(subItemToken_xpRatioRange, reader);
						break;
					case 12:
						retval.staticMultiplier = ReadFloat(reader);
						break;
					case 13:
						// dynamicMultipliers and dynamicMultiplierWeights are read as two separate
						// runs, and their lengths are not compared here.
						List<float> dynamicMultipliersList = new List<float>(0);
						int fieldGotDynamicMultipliers = reader.FieldNumber;
						do
						{
							dynamicMultipliersList.Add(ReadFloat(reader));
						} while (reader.TryReadFieldHeader(fieldGotDynamicMultipliers));
						retval.dynamicMultipliers = dynamicMultipliersList.ToArray();
						break;
					case 14:
						List<int> dynamicMultiplierWeightsList = new List<int>(0);
						int fieldGotDynamicMultiplierWeights = reader.FieldNumber;
						do
						{
							dynamicMultiplierWeightsList.Add(reader.ReadInt32());
						} while (reader.TryReadFieldHeader(fieldGotDynamicMultiplierWeights));
						retval.dynamicMultiplierWeights = dynamicMultiplierWeightsList.ToArray();
						break;
					case 21:
						retval.specialChance = ReadFloat(reader);
						break;
					case 31:
						retval.additionalLootTable = reader.ReadString();
						break;
					case 32:
						retval.lootTableChance = ReadFloat(reader);
						break;
					default:
						reader.SkipField();
						break;
				}
			}
		return retval;
	}

	/// <summary>
	/// Reads one merchant level for merchant field 53. Absent numbers leave null strings and 0 ints
	/// on the new object.
	/// </summary>
	private static ProtoMerchantLevel ReadProtoMerchantLevel(ProtoReader reader, ProtoMerchantLevel retval = null)
	{
		if (retval == null) retval = new ProtoMerchantLevel();
int num;
			while ((num = reader.ReadFieldHeader()) > 0)
			{
				switch(num)
				{
					case 1:
						retval.merchantId = reader.ReadString();
						break;
					case 2:
						retval.merchantLevel = reader.ReadInt32();
						break;
					case 3:
						retval.totalOrdersCompleted = reader.ReadInt32();
						break;
					case 4:
						retval.rewardItem = reader.ReadString();
						break;
					case 5:
						retval.rewardAmount = reader.ReadInt32();
						break;
					case 6:
						retval.powerPinItem = reader.ReadString();
						break;
					default:
						reader.SkipField();
						break;
				}
			}
		return retval;
	}
}
