/*
 * Decodes protobuf-net input into merchant, stack-size, land-expansion, obstacle, clearing-part,
 * mastery-level, ruin, seafaring-offer and workshop objects, with one static reader per type.
 * Every reader fills the object it is handed, or a new one when handed null. It loops over field
 * headers until ReadFieldHeader returns 0, assigning each tag it knows and skipping the rest.
 * Nested messages are read between StartSubItem and EndSubItem, which confine the inner reader to
 * the sub-message's bytes before the outer loop resumes; ReadProtoExpression,
 * ReadProtoObstacleClearingPart, ReadProtoMasteryLevel and the key/value pair reader run inside
 * those bounds. Several readers also pass their own object into a recursive call or into
 * ReadProtoMarketItem, so one instance is built from layered sub-messages and the value read last
 * for any field wins.
 */
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;

public partial class PelneVexSerializer2 : TypeModel {
    /// <summary>
    /// Builds a merchant source from one message: tags 1 and 2 are strings, 3 to 9 are int32
    /// values, 10 is a bool and 11 is a nested expression. A tag missing from the stream leaves
    /// that field at whatever the object already held, so defaults come from the instance passed in
    /// or from its construction.
    /// </summary>
    private static ProtoMerchantSource ReadProtoMerchantSource(ProtoReader reader, ProtoMerchantSource retval = null){
        // Passing null asks for a new object; passing an existing one merges into it, with only
        // the tags present in this message overwriting its fields.
        if (retval == null) {
            retval = new ProtoMerchantSource();
        }
        // token is assigned only when a sub-message starts and is handed back to EndSubItem right
        // after the inner read, so each StartSubItem is closed by its own token before the loop
        // moves on.
        SubItemToken token;
        int fieldNumber;
        // ReadFieldHeader returns 0 at the end of the data or at the limit set by an enclosing
        // StartSubItem, and that ends the loop. Each case must read exactly its field's payload so
        // that the next call lands on a header.
        while ((fieldNumber = reader.ReadFieldHeader()) > 0) {
            switch (fieldNumber) {
            case 1:
                retval.merchantId = reader.ReadString();
                break;
            case 2:
                retval.itemId = reader.ReadString();
                break;
            case 3:
                retval.chance = reader.ReadInt32();
                break;
            case 4:
                retval.maxSlots = reader.ReadInt32();
                break;
            case 5:
                retval.pikeSpecialChance = reader.ReadInt32();
                break;
            case 6:
                retval.points = reader.ReadInt32();
                break;
            case 7:
                retval.minPoints = reader.ReadInt32();
                break;
            case 8:
                retval.pointMultiplier = reader.ReadInt32();
                break;
            case 9:
                retval.maxPoints = reader.ReadInt32();
                break;
            case 10:
                retval.isJackpot = reader.ReadBoolean();
                break;
            case 11:
                // Tag 11 is length-delimited: StartSubItem limits ReadProtoExpression to those
                // bytes, and EndSubItem restores the outer limit so this loop continues after
                // them. null is passed, so nothing from an earlier tag 11 is handed in to merge
                // with, and a second tag 11 replaces the first result.
                token = ProtoReader.StartSubItem(reader);
                retval.customRequirement = ReadProtoExpression(reader, null);
                ProtoReader.EndSubItem(token, reader);
                break;
            // SkipField consumes the payload of any tag not listed and keeps the reader aligned on
            // the next header, so unknown or newer fields are ignored rather than rejected.
            default:
                reader.SkipField();
                break;
            }
        }
        // The result is the instance the caller passed in, or the one created above.
        return retval;
    }
    /// <summary>
    /// Reads a stack-size calculation table: difficulty, start sizes, level thresholds, size
    /// increments, merchant type and max. Tags 6 and 8 go through the ReadFloat helper, the other
    /// numbers are int32, and tag 9 is a string.
    /// </summary>
    private static ProtoMerchantStackSizeCalculationTable ReadProtoMerchantStackSizeCalculationTable(ProtoReader reader, ProtoMerchantStackSizeCalculationTable retval = null){
        if (retval == null) {
            retval = new ProtoMerchantStackSizeCalculationTable();
        }
        SubItemToken token;
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0) {
            switch (fieldNumber) {
            // Tag 220 wraps a message of this same shape, which is read recursively into this same
            // object rather than a new one, so nested and outer values merge. The later read wins
            // a conflict. A top-level startMinSize of 3 followed by a 220 sub-message with
            // startMinSize 5 gives 5, while the reverse order gives 3. Because the recursive call
            // returns the retval it was given, reassigning it changes nothing.
            case 220:
                token = ProtoReader.StartSubItem(reader);
                retval = ReadProtoMerchantStackSizeCalculationTable(reader, retval);
                ProtoReader.EndSubItem(token, reader);
                break;
            case 2:
                retval.difficulty = reader.ReadInt32();
                break;
            case 3:
                retval.startMinSize = reader.ReadInt32();
                break;
            case 4:
                retval.levelToMaxInc = reader.ReadInt32();
                break;
            case 5:
                retval.levelToMinInc = reader.ReadInt32();
                break;
            case 6:
                // minSizeInc and maxSizeInc are the only floats here and are read with ReadFloat
                // rather than ReadInt32.
                retval.minSizeInc = ReadFloat(reader);
                break;
            case 7:
                retval.startMaxSize = reader.ReadInt32();
                break;
            case 8:
                retval.maxSizeInc = ReadFloat(reader);
                break;
            case 9:
                retval.merchantType = reader.ReadString();
                break;
            case 10:
                retval.max = reader.ReadInt32();
                break;
            default:
                reader.SkipField();
                break;
            }
        }
        return retval;
    }
    /// <summary>
    /// Reads a land expansion: a hero string, unlock level and coins, loot table, build item and
    /// amount, plot contents, buy-through level, custom purchase and error text and icon, water and
    /// adjacency flags, a debris prefab and three part amounts. Only tag 207 involves a nested
    /// message.
    /// </summary>
    private static ProtoLandExpansion ReadProtoLandExpansion(ProtoReader reader, ProtoLandExpansion retval = null){
        if (retval == null) {
            retval = new ProtoLandExpansion();
        }
        SubItemToken token;
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0) {
            switch (fieldNumber) {
            // As with tag 220 in the stack-size reader, a nested 207 message is merged into this
            // same object, and whichever copy of a field is read last keeps its value.
            case 207:
                token = ProtoReader.StartSubItem(reader);
                retval = ReadProtoLandExpansion(reader, retval);
                ProtoReader.EndSubItem(token, reader);
                break;
            case 3:
                retval.hero = reader.ReadString();
                break;
            case 8:
                retval.unlockLevel = reader.ReadInt32();
                break;
            case 10:
                retval.unlockCoins = reader.ReadInt32();
                break;
            case 12:
                retval.lootTableId = reader.ReadString();
                break;
            case 13:
                retval.buildItem = reader.ReadString();
                break;
            case 14:
                retval.buildAmount = reader.ReadInt32();
                break;
            case 16:
                retval.dc_plotContains = reader.ReadString();
                break;
            case 17:
                retval.minUnlockLevelBuyThrough = reader.ReadInt32();
                break;
            case 18:
                retval.customPurchaseText = reader.ReadString();
                break;
            case 19:
                retval.customErrorText = reader.ReadString();
                break;
            case 20:
                retval.customIcon = reader.ReadString();
                break;
            case 21:
                retval.waterExpansion = reader.ReadBoolean();
                break;
            case 22:
                retval.debrisPrefab = reader.ReadString();
                break;
            case 23:
                // The three part amounts arrive as separate int32 tags 23, 24 and 25. An omitted
                // tag leaves that amount unchanged, which is 0 on a newly created object.
                retval.aSymPartRareAmount = reader.ReadInt32();
                break;
            case 24:
                retval.aSymPartUncommonAmount = reader.ReadInt32();
                break;
            case 25:
                retval.aSymPartCommonAmount = reader.ReadInt32();
                break;
            case 26:
                retval.enforceAdjacency = reader.ReadBoolean();
                break;
            default:
                reader.SkipField();
                break;
            }
        }
        return retval;
    }
    /// <summary>
    /// Reads an obstacle, a subtype of the market item. Tag 208 merges a nested obstacle message,
    /// and tag 1001 hands this same object to ReadProtoMarketItem for its base part. Tags 5 to 26
    /// carry obstacle settings, and tags 102 to 131 set inherited market fields directly. Tags 9
    /// and 103 repeat and are gathered into arrays, and each expression tag is its own sub-message.
    /// </summary>
    private static ProtoObstacles ReadProtoObstacles(ProtoReader reader, ProtoObstacles retval = null){
        if (retval == null) {
            retval = new ProtoObstacles();
        }
        SubItemToken token;
        int fieldNumber;
        // repeatedField holds the tag of the run being gathered, so the do-while loops below keep
        // consuming headers only while they carry that same tag.
        int repeatedField;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0) {
            switch (fieldNumber) {
            case 208:
                token = ProtoReader.StartSubItem(reader);
                retval = ReadProtoObstacles(reader, retval);
                ProtoReader.EndSubItem(token, reader);
                break;
            // The market-item part arrives as a 1001 sub-message; passing retval lets
            // ReadProtoMarketItem write into this obstacle instead of a separate object. The cast
            // throws InvalidCastException if the object it returns is not a ProtoObstacles.
            case 1001:
                token = ProtoReader.StartSubItem(reader);
                retval = (ProtoObstacles)ReadProtoMarketItem(reader, retval);
                ProtoReader.EndSubItem(token, reader);
                break;
            case 5:
                retval.removeDurationSeconds = ReadFloat(reader);
                break;
            case 6:
                retval.finalLootTableId = reader.ReadString();
                break;
            case 7:
                retval.prefab = reader.ReadString();
                break;
            case 8:
                retval.allowKeyBuyout = reader.ReadBoolean();
                break;
            case 9:
                // Each pass reads one clearing part inside its own sub-item bounds, and
                // TryReadFieldHeader consumes the next header only if it is tag 9 again. With
                // three adjacent tag-9 entries followed by tag 10, the loop adds three parts and
                // stops without consuming the tag-10 header, so the outer loop reads maxUse next.
                // The list starts with capacity 0 and grows as entries arrive.
                List<ProtoObstacleClearingPart> clearingParts = new List<ProtoObstacleClearingPart>(0);
                repeatedField = reader.FieldNumber;
                do {
                    token = ProtoReader.StartSubItem(reader);
                    clearingParts.Add(ReadProtoObstacleClearingPart(reader, null));
                    ProtoReader.EndSubItem(token, reader);
                } while (reader.TryReadFieldHeader(repeatedField));
                // The array comes from this run alone and is assigned, not appended, so a later
                // non-adjacent run of tag 9 replaces these parts.
                retval.clearingParts = clearingParts.ToArray();
                break;
            case 10:
                retval.maxUse = reader.ReadInt32();
                break;
            case 11:
                retval.destroyingItems = reader.ReadString();
                break;
            case 12:
                retval.unlockLevel = reader.ReadInt32();
                break;
            case 13:
                token = ProtoReader.StartSubItem(reader);
                retval.gameboardVisibleExpression = ReadProtoExpression(reader, null);
                ProtoReader.EndSubItem(token, reader);
                break;
            case 14:
                retval.generateOnExpansion = reader.ReadBoolean();
                break;
            case 15:
                retval.fastFinishCost = reader.ReadInt32();
                break;
            case 16:
                // coolDownTime is a long, so tag 16 is the one field here read with ReadInt64.
                retval.coolDownTime = reader.ReadInt64();
                break;
            case 17:
                retval.useClearingPart = reader.ReadBoolean();
                break;
            case 18:
                retval.autoCollect = reader.ReadBoolean();
                break;
            case 19:
                retval.secondsBetweenRespawns = reader.ReadInt32();
                break;
            case 20:
                token = ProtoReader.StartSubItem(reader);
                retval.numToRespawnExpression = ReadProtoExpression(reader, null);
                ProtoReader.EndSubItem(token, reader);
                break;
            case 21:
                token = ProtoReader.StartSubItem(reader);
                retval.gameboardLockedExpression = ReadProtoExpression(reader, null);
                ProtoReader.EndSubItem(token, reader);
                break;
            case 22:
                retval.collectDialogPath = reader.ReadString();
                break;
            case 23:
                retval.ignoreExpandedCheck = reader.ReadBoolean();
                break;
            case 24:
                retval.forceShowNameOnSelect = reader.ReadBoolean();
                break;
            case 25:
                retval.useAllClearingParts = reader.ReadBoolean();
                break;
            case 26:
                retval.showNumUsesLeft = reader.ReadBoolean();
                break;
            // From tag 102 on, the cases set fields inherited from the market item type, read at
            // this level without a sub-item.
            case 102:
                retval.marketIcon = reader.ReadString();
                break;
            case 103:
                // Purchase costs repeat under tag 103, and each entry is a sub-message read into a
                // string/int pair. They are collected the same way as clearing parts and stored as
                // an array.
                List<KeyValuePair<string, int>> purchaseCosts = new List<KeyValuePair<string, int>>(0);
                repeatedField = reader.FieldNumber;
                do {
                    token = ProtoReader.StartSubItem(reader);
                    purchaseCosts.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
                    ProtoReader.EndSubItem(token, reader);
                } while (reader.TryReadFieldHeader(repeatedField));
                retval.purchaseCosts = purchaseCosts.ToArray();
                break;
            case 104:
                retval.levelUnlock = reader.ReadInt32();
                break;
            case 105:
                retval.showInMarket = reader.ReadBoolean();
                break;
            case 106:
                // Expression tags 106, 107, 119, 123, 125, 130 and 131 each wrap their own
                // sub-message. Each is read into a separate expression with the same StartSubItem
                // and EndSubItem pairing.
                token = ProtoReader.StartSubItem(reader);
                retval.visibleExpression = ReadProtoExpression(reader, null);
                ProtoReader.EndSubItem(token, reader);
                break;
            case 107:
                token = ProtoReader.StartSubItem(reader);
                retval.buyableExpression = ReadProtoExpression(reader, null);
                ProtoReader.EndSubItem(token, reader);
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
                token = ProtoReader.StartSubItem(reader);
                retval.customMarketPrefabExpression = ReadProtoExpression(reader, null);
                ProtoReader.EndSubItem(token, reader);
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
                token = ProtoReader.StartSubItem(reader);
                retval.visibleEndtimeExpression = ReadProtoExpression(reader, null);
                ProtoReader.EndSubItem(token, reader);
                break;
            case 124:
                retval.expiringTimeKey = reader.ReadString();
                break;
            case 125:
                token = ProtoReader.StartSubItem(reader);
                retval.expiringEndtimeExpression = ReadProtoExpression(reader, null);
                ProtoReader.EndSubItem(token, reader);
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
                token = ProtoReader.StartSubItem(reader);
                retval.purchaseCostAmountMultiplierExpression = ReadProtoExpression(reader, null);
                ProtoReader.EndSubItem(token, reader);
                break;
            case 131:
                token = ProtoReader.StartSubItem(reader);
                retval.overrideMarketPrefabExpression = ReadProtoExpression(reader, null);
                ProtoReader.EndSubItem(token, reader);
                break;
            default:
                reader.SkipField();
                break;
            }
        }
        // When a caller supplied an object, this is that same instance, which the recursive 208
        // branch relies on to keep filling one obstacle.
        return retval;
    }
    /// <summary>
    /// Reads one clearing part: a cost item and amount, a weighted list of loot tables under
    /// repeated tag 3, and two reward-display strings. The obstacle reader calls it with null, so
    /// each part in a tag-9 run starts as a new object.
    /// </summary>
    private static ProtoObstacleClearingPart ReadProtoObstacleClearingPart(ProtoReader reader, ProtoObstacleClearingPart retval = null){
        if (retval == null) {
            retval = new ProtoObstacleClearingPart();
        }
        SubItemToken token;
        int fieldNumber;
        int repeatedField;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0) {
            switch (fieldNumber) {
            case 1:
                retval.costItem = reader.ReadString();
                break;
            case 2:
                retval.costAmount = reader.ReadInt32();
                break;
            case 3:
                // Adjacent tag-3 entries, each a string/int pair read as its own sub-message, are
                // gathered until the next header is not tag 3, then stored as multiRollLoottables.
                List<KeyValuePair<string, int>> lootTables = new List<KeyValuePair<string, int>>(0);
                repeatedField = reader.FieldNumber;
                do {
                    token = ProtoReader.StartSubItem(reader);
                    lootTables.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
                    ProtoReader.EndSubItem(token, reader);
                } while (reader.TryReadFieldHeader(repeatedField));
                retval.multiRollLoottables = lootTables.ToArray();
                break;
            case 4:
                retval.showRewardInUiItem = reader.ReadString();
                break;
            case 5:
                retval.showRewardTooltipPrefix = reader.ReadString();
                break;
            default:
                reader.SkipField();
                break;
            }
        }
        return retval;
    }
    /// <summary>
    /// Reads one mastery level with four plain fields. It has no nested or repeated tags, so it
    /// needs neither a token nor a repeatedField.
    /// </summary>
    private static ProtoMasteryLevel ReadProtoMasteryLevel(ProtoReader reader, ProtoMasteryLevel retval = null){
        if (retval == null) {
            retval = new ProtoMasteryLevel();
        }
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0) {
            switch (fieldNumber) {
            case 1:
                retval.masteryLevel = reader.ReadInt32();
                break;
            case 2:
                retval.masteryPointsRequirement = reader.ReadInt32();
                break;
            case 3:
                retval.desiredMins = reader.ReadInt32();
                break;
            case 4:
                retval.lootTableId = reader.ReadString();
                break;
            default:
                reader.SkipField();
                break;
            }
        }
        return retval;
    }
    /// <summary>
    /// Reads a ruin in the same layered way as an obstacle. Tag 209 merges a nested ruin message
    /// into this object, and tag 1001 passes it to ReadProtoMarketItem for the base part. Tags 2 to
    /// 58 carry ruin settings, and tags 102 to 131 the inherited market fields.
    /// </summary>
    private static ProtoRuin ReadProtoRuin(ProtoReader reader, ProtoRuin retval = null){
        if (retval == null) {
            retval = new ProtoRuin();
        }
        SubItemToken token;
        int fieldNumber;
        int repeatedField;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0) {
            switch (fieldNumber) {
            case 209:
                token = ProtoReader.StartSubItem(reader);
                retval = ReadProtoRuin(reader, retval);
                ProtoReader.EndSubItem(token, reader);
                break;
            // As in the obstacle reader, the cast throws InvalidCastException if
            // ReadProtoMarketItem returns something other than a ProtoRuin.
            case 1001:
                token = ProtoReader.StartSubItem(reader);
                retval = (ProtoRuin)ReadProtoMarketItem(reader, retval);
                ProtoReader.EndSubItem(token, reader);
                break;
            case 2:
                retval.lootTableId = reader.ReadString();
                break;
            case 3:
                retval.prefab = reader.ReadString();
                break;
            case 4:
                retval.icon = reader.ReadString();
                break;
            case 5:
                retval.entryCostItem1 = reader.ReadString();
                break;
            case 6:
                retval.entryCostAmount1 = reader.ReadInt32();
                break;
            case 7:
                retval.entryCostItem2 = reader.ReadString();
                break;
            case 8:
                retval.entryCostAmount2 = reader.ReadInt32();
                break;
            case 9:
                retval.entryCostItem3 = reader.ReadString();
                break;
            case 10:
                retval.entryCostAmount3 = reader.ReadInt32();
                break;
            case 11:
                retval.timeRequiredForCompletionSeconds = reader.ReadInt32();
                break;
            case 12:
                retval.fastFinishCost = reader.ReadInt32();
                break;
            case 13:
                retval.numHeroSlots = reader.ReadInt32();
                break;
            case 14:
                retval.panTarget = reader.ReadString();
                break;
            case 30:
                retval.constructionTimeSeconds = reader.ReadInt32();
                break;
            case 31:
                retval.constructionAccelerationCashCost = reader.ReadInt32();
                break;
            case 34:
                retval.constructionLoot = reader.ReadString();
                break;
            case 51:
                // The ruin type goes through the ReadRuinType helper. Without tag 51 the field
                // keeps its current value, which is the enum's zero value on a new object.
                retval.ruinType = ReadRuinType(reader);
                break;
            case 52:
                // Mastery levels repeat under tag 52. Each entry is read into a new
                // ProtoMasteryLevel within its own sub-item, and the finished run replaces
                // masteryLevels as a whole.
                List<ProtoMasteryLevel> masteryLevels = new List<ProtoMasteryLevel>(0);
                repeatedField = reader.FieldNumber;
                do {
                    token = ProtoReader.StartSubItem(reader);
                    masteryLevels.Add(ReadProtoMasteryLevel(reader, null));
                    ProtoReader.EndSubItem(token, reader);
                } while (reader.TryReadFieldHeader(repeatedField));
                retval.masteryLevels = masteryLevels.ToArray();
                break;
            case 54:
                retval.visual = reader.ReadString();
                break;
            case 55:
                retval.visualUI = reader.ReadString();
                break;
            case 56:
                retval.altVisual = reader.ReadString();
                break;
            case 57:
                retval.altVisualUI = reader.ReadString();
                break;
            case 58:
                token = ProtoReader.StartSubItem(reader);
                retval.altVisualExpression = ReadProtoExpression(reader, null);
                ProtoReader.EndSubItem(token, reader);
                break;
            // The cases for tags 102 to 131 below mirror the obstacle reader's market-field cases
            // one for one.
            case 102:
                retval.marketIcon = reader.ReadString();
                break;
            case 103:
                List<KeyValuePair<string, int>> purchaseCosts = new List<KeyValuePair<string, int>>(0);
                repeatedField = reader.FieldNumber;
                do {
                    token = ProtoReader.StartSubItem(reader);
                    purchaseCosts.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
                    ProtoReader.EndSubItem(token, reader);
                } while (reader.TryReadFieldHeader(repeatedField));
                retval.purchaseCosts = purchaseCosts.ToArray();
                break;
            case 104:
                retval.levelUnlock = reader.ReadInt32();
                break;
            case 105:
                retval.showInMarket = reader.ReadBoolean();
                break;
            case 106:
                token = ProtoReader.StartSubItem(reader);
                retval.visibleExpression = ReadProtoExpression(reader, null);
                ProtoReader.EndSubItem(token, reader);
                break;
            case 107:
                token = ProtoReader.StartSubItem(reader);
                retval.buyableExpression = ReadProtoExpression(reader, null);
                ProtoReader.EndSubItem(token, reader);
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
                token = ProtoReader.StartSubItem(reader);
                retval.customMarketPrefabExpression = ReadProtoExpression(reader, null);
                ProtoReader.EndSubItem(token, reader);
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
                token = ProtoReader.StartSubItem(reader);
                retval.visibleEndtimeExpression = ReadProtoExpression(reader, null);
                ProtoReader.EndSubItem(token, reader);
                break;
            case 124:
                retval.expiringTimeKey = reader.ReadString();
                break;
            case 125:
                token = ProtoReader.StartSubItem(reader);
                retval.expiringEndtimeExpression = ReadProtoExpression(reader, null);
                ProtoReader.EndSubItem(token, reader);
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
                token = ProtoReader.StartSubItem(reader);
                retval.purchaseCostAmountMultiplierExpression = ReadProtoExpression(reader, null);
                ProtoReader.EndSubItem(token, reader);
                break;
            case 131:
                token = ProtoReader.StartSubItem(reader);
                retval.overrideMarketPrefabExpression = ReadProtoExpression(reader, null);
                ProtoReader.EndSubItem(token, reader);
                break;
            default:
                reader.SkipField();
                break;
            }
        }
        return retval;
    }
    /// <summary>
    /// Reads a seafaring offer. Tag 213 merges a nested offer into this same object, tag 2 is a
    /// visibility expression read as a sub-message, and then come the rentable and forSale flags
    /// and unlockPrice. With no repeated tags, it declares no repeatedField.
    /// </summary>
    private static ProtoSeafaringOffer ReadProtoSeafaringOffer(ProtoReader reader, ProtoSeafaringOffer retval = null){
        if (retval == null) {
            retval = new ProtoSeafaringOffer();
        }
        SubItemToken token;
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0) {
            switch (fieldNumber) {
            case 213:
                token = ProtoReader.StartSubItem(reader);
                retval = ReadProtoSeafaringOffer(reader, retval);
                ProtoReader.EndSubItem(token, reader);
                break;
            case 2:
                token = ProtoReader.StartSubItem(reader);
                retval.visibleExpression = ReadProtoExpression(reader, null);
                ProtoReader.EndSubItem(token, reader);
                break;
            case 3:
                retval.rentable = reader.ReadBoolean();
                break;
            case 4:
                retval.forSale = reader.ReadBoolean();
                break;
            case 5:
                retval.unlockPrice = reader.ReadInt32();
                break;
            default:
                reader.SkipField();
                break;
            }
        }
        return retval;
    }
    /// <summary>
    /// Reads a workshop in the same layered way. Tag 210 merges a nested workshop message, and 1001
    /// fills the market-item base on this object. Tags 17 to 56 hold workshop settings, including
    /// four expressions and a repeated unlock-cost list, and tags 102 to 131 set the inherited
    /// market fields.
    /// </summary>
    private static ProtoWorkshop ReadProtoWorkshop(ProtoReader reader, ProtoWorkshop retval = null){
        if (retval == null) {
            retval = new ProtoWorkshop();
        }
        SubItemToken token;
        int fieldNumber;
        int repeatedField;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0) {
            switch (fieldNumber) {
            case 210:
                token = ProtoReader.StartSubItem(reader);
                retval = ReadProtoWorkshop(reader, retval);
                ProtoReader.EndSubItem(token, reader);
                break;
            // The cast throws InvalidCastException unless ReadProtoMarketItem returns a
            // ProtoWorkshop; passing retval keeps base and workshop fields on one instance.
            case 1001:
                token = ProtoReader.StartSubItem(reader);
                retval = (ProtoWorkshop)ReadProtoMarketItem(reader, retval);
                ProtoReader.EndSubItem(token, reader);
                break;
            case 17:
                retval.prefab = reader.ReadString();
                break;
            case 18:
                retval.name = reader.ReadString();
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
            case 30:
                retval.constructionLoot = reader.ReadString();
                break;
            case 31:
                retval.spawnName = reader.ReadString();
                break;
            case 41:
                token = ProtoReader.StartSubItem(reader);
                retval.openExpression = ReadProtoExpression(reader, null);
                ProtoReader.EndSubItem(token, reader);
                break;
            case 46:
                retval.startingLevel = reader.ReadInt32();
                break;
            case 47:
                retval.infoDialog = reader.ReadString();
                break;
            case 48:
                retval.freeSlots = reader.ReadInt32();
                break;
            case 51:
                token = ProtoReader.StartSubItem(reader);
                retval.gameboardUnlockExpression = ReadProtoExpression(reader, null);
                ProtoReader.EndSubItem(token, reader);
                break;
            case 52:
                token = ProtoReader.StartSubItem(reader);
                retval.gameboardVisibleExpression = ReadProtoExpression(reader, null);
                ProtoReader.EndSubItem(token, reader);
                break;
            case 53:
                token = ProtoReader.StartSubItem(reader);
                retval.gameboardDestroyExpression = ReadProtoExpression(reader, null);
                ProtoReader.EndSubItem(token, reader);
                break;
            case 54:
                // Unlock costs repeat under tag 54 as string/int pair sub-messages and are
                // gathered like purchase costs. Two adjacent tag-54 entries give a two-element
                // gameboardUnlockCosts, and a later separate run replaces it.
                List<KeyValuePair<string, int>> unlockCosts = new List<KeyValuePair<string, int>>(0);
                repeatedField = reader.FieldNumber;
                do {
                    token = ProtoReader.StartSubItem(reader);
                    unlockCosts.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
                    ProtoReader.EndSubItem(token, reader);
                } while (reader.TryReadFieldHeader(repeatedField));
                retval.gameboardUnlockCosts = unlockCosts.ToArray();
                break;
            case 55:
                retval.gameboardUnlockHeroId = reader.ReadString();
                break;
            case 56:
                retval.isGameboardBuilding = reader.ReadBoolean();
                break;
            // The market-field cases from tag 102 to 131 repeat those of the obstacle and ruin
            // readers.
            case 102:
                retval.marketIcon = reader.ReadString();
                break;
            case 103:
                List<KeyValuePair<string, int>> purchaseCosts = new List<KeyValuePair<string, int>>(0);
                repeatedField = reader.FieldNumber;
                do {
                    token = ProtoReader.StartSubItem(reader);
                    purchaseCosts.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
                    ProtoReader.EndSubItem(token, reader);
                } while (reader.TryReadFieldHeader(repeatedField));
                retval.purchaseCosts = purchaseCosts.ToArray();
                break;
            case 104:
                retval.levelUnlock = reader.ReadInt32();
                break;
            case 105:
                retval.showInMarket = reader.ReadBoolean();
                break;
            case 106:
                token = ProtoReader.StartSubItem(reader);
                retval.visibleExpression = ReadProtoExpression(reader, null);
                ProtoReader.EndSubItem(token, reader);
                break;
            case 107:
                token = ProtoReader.StartSubItem(reader);
                retval.buyableExpression = ReadProtoExpression(reader, null);
                ProtoReader.EndSubItem(token, reader);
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
                token = ProtoReader.StartSubItem(reader);
                retval.customMarketPrefabExpression = ReadProtoExpression(reader, null);
                ProtoReader.EndSubItem(token, reader);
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
                token = ProtoReader.StartSubItem(reader);
                retval.visibleEndtimeExpression = ReadProtoExpression(reader, null);
                ProtoReader.EndSubItem(token, reader);
                break;
            case 124:
                retval.expiringTimeKey = reader.ReadString();
                break;
            case 125:
                token = ProtoReader.StartSubItem(reader);
                retval.expiringEndtimeExpression = ReadProtoExpression(reader, null);
                ProtoReader.EndSubItem(token, reader);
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
                token = ProtoReader.StartSubItem(reader);
                retval.purchaseCostAmountMultiplierExpression = ReadProtoExpression(reader, null);
                ProtoReader.EndSubItem(token, reader);
                break;
            case 131:
                token = ProtoReader.StartSubItem(reader);
                retval.overrideMarketPrefabExpression = ReadProtoExpression(reader, null);
                ProtoReader.EndSubItem(token, reader);
                break;
            default:
                reader.SkipField();
                break;
            }
        }
        // Returns the instance that was filled, the same one the recursive 210 branch reassigns.
        return retval;
    }
}
