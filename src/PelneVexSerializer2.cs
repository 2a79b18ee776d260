/*
 * Hand-built protobuf-net type model that turns a serialized stream into a ProtoDatabase by
 * reading field headers and sending each field number to a reader method for that message type.
 * Deserialize always starts at ReadProtoDatabase, whose field 1 goes to a dictionary reader, while
 * market items and actions in turn call expression, key/value and subtype readers. Each nested
 * message is read between a StartSubItem and EndSubItem pair, so the reader ends up just past that
 * message's bytes. Field numbers a reader does not know are skipped rather than rejected.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ProtoBuf;

public partial class PelneVexSerializer2 : global::ProtoBuf.Meta.TypeModel
{
    public PelneVexSerializer2()
    {

    }

    /// <summary>
    /// Returns the same key, 1001, whatever the type, so every type passed in maps to one key;
    /// Deserialize ignores the key anyway.
    /// </summary>
    protected override int GetKeyImpl(Type type)
    {
        return 1001;
    }

    /// <summary>
    /// Ignores both the key and any existing value to merge into, and always reads a fresh
    /// ProtoDatabase from the reader's current position.
    /// </summary>
    protected override object Deserialize(int key, object value, global::ProtoBuf.ProtoReader source)
    {
        return ReadProtoDatabase(source);
    }

    #region Read
    /// <summary>
    /// Plain pass-throughs to the reader's fixed-width float and double reads.
    /// </summary>
    private static float ReadFloat(global::ProtoBuf.ProtoReader reader)
    {
        return reader.ReadSingle();
    }
    private static double ReadDouble(global::ProtoBuf.ProtoReader reader)
    {
        return reader.ReadDouble();
    }

    /// <summary>
    /// Fills a PelneVexAction from the fields of the current message: strings for the type and the
    /// seven params, a bool for nonBlocking, and a nested expression. When retval is given, fields
    /// found in the stream overwrite its members and absent fields keep their existing values.
    /// </summary>
    private static PelneVexAction ReadPelneVexAction(global::ProtoBuf.ProtoReader reader, PelneVexAction retval = null)
    {
        if (retval == null) retval = new PelneVexAction();

        int num;
        // ReadFieldHeader returns 0 at the end of the enclosing sub-item or of the stream, which
        // ends the loop; any other value is the field number.
        while ((num = reader.ReadFieldHeader()) > 0)
            switch (num)
            {
                case 1:
                    retval.actionType = reader.ReadString();
                    break;
                case 2:
                    retval.nonBlocking = reader.ReadBoolean();
                    break;
                case 3:
                    // StartSubItem limits reading to the nested message's length, so
                    // ReadProtoExpression stops at its end; EndSubItem then restores the outer
                    // limit. Leaving out either call would make the outer loop resume in the
                    // middle of the expression bytes.
                    SubItemToken token = ProtoReader.StartSubItem(reader);
                    retval.expression = ReadProtoExpression(reader);
                    ProtoReader.EndSubItem(token, reader);
                    break;
                case 4:
                    retval.param1 = reader.ReadString();
                    break;
                case 5:
                    retval.param2 = reader.ReadString();
                    break;
                case 6:
                    retval.param3 = reader.ReadString();
                    break;
                case 7:
                    retval.param4 = reader.ReadString();
                    break;
                case 8:
                    retval.param5 = reader.ReadString();
                    break;
                case 9:
                    retval.param6 = reader.ReadString();
                    break;
                case 10:
                    retval.param7 = reader.ReadString();
                    break;
                // Unknown fields are consumed and dropped, so streams that carry extra fields
                // still load.
                default:
                    reader.SkipField();
                    break;
            }
        return retval;
    }


    /// <summary>
    /// Reads a market item whose concrete type is announced by a subtype field (202 to 242): the
    /// matching reader builds that subtype and the result replaces retval, so those types are
    /// assigned as ProtoMarketItem. Shared base fields (102 to 131) are written onto whatever
    /// object retval holds when they arrive, so fields read before a subtype field stay on the old
    /// object and are not copied over.
    /// </summary>
    private static ProtoMarketItem ReadProtoMarketItem(global::ProtoBuf.ProtoReader reader, ProtoMarketItem retval = null)
    {
        if (retval == null) retval = new ProtoMarketItem();

        int num;
        while ((num = reader.ReadFieldHeader()) > 0)
            switch (num)
            {
                case 202:
                    {
                        // The subtype reader gets no retval, so it creates a new object; the
                        // reference to the previous retval is dropped here.
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoDecoration(reader);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;
                case 204:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoMill(reader);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;
                case 205:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoHero(reader);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;
                case 206:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoMerchant(reader);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;
                case 208:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoObstacles(reader);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;
                case 209:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoRuin(reader);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;
                case 210:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoWorkshop(reader);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;
                case 231:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoHeroHouse(reader);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;
                case 242:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoBoost(reader);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;
                // Field 1001 nests another ProtoMarketItem message; passing retval merges its
                // fields into the current object instead of replacing it.
                case 1001:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoMarketItem(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                case 102:
                    retval.marketIcon = reader.ReadString();
                    break;
                case 103:
                    // Field 103 is repeated, one length-delimited key/value message per entry,
                    // each with its own header. Its first header is already consumed by the outer
                    // loop, so the do-while reads one entry before checking for more.
                    List<KeyValuePair<string, int>> items = new List<KeyValuePair<string, int>>(0);
                    // Kept so TryReadFieldHeader reads the next header only when it carries this
                    // same number; any other header is left for the outer switch.
                    int fieldNumber = reader.FieldNumber;
                    do
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        // Each entry is read as its own sub-message of a string key and an int
                        // value.
                        items.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
                        ProtoReader.EndSubItem(token, reader);
                    }
                    while (reader.TryReadFieldHeader(fieldNumber));
                    // The array is built from the list only after the run ends, so purchaseCosts
                    // is set once per run.
                    retval.purchaseCosts = items.ToArray();
                    break;
                case 104:
                    retval.levelUnlock = reader.ReadInt32();
                    break;
                case 105:
                    retval.showInMarket = reader.ReadBoolean();
                    break;
                case 106:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        // The expression fields (106, 107, 119, 123, 125, 130, 131) all use the
                        // same bracketing: one nested expression message, read between a start and
                        // end call.
                        retval.visibleExpression = ReadProtoExpression(reader);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;
                case 107:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.buyableExpression = ReadProtoExpression(reader);
                        ProtoReader.EndSubItem(token, reader);
                    }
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
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.customMarketPrefabExpression = ReadProtoExpression(reader);
                        ProtoReader.EndSubItem(token, reader);
                    }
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
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.visibleEndtimeExpression = ReadProtoExpression(reader);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;
                case 124:
                    retval.expiringTimeKey = reader.ReadString();
                    break;
                case 125:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.expiringEndtimeExpression = ReadProtoExpression(reader);
                        ProtoReader.EndSubItem(token, reader);
                    }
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
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.purchaseCostAmountMultiplierExpression = ReadProtoExpression(reader);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;
                case 131:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.overrideMarketPrefabExpression = ReadProtoExpression(reader);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;
                default:
                    // Unknown market item fields, including subtype numbers not listed above, are
                    // skipped, and retval keeps its current type.
                    reader.SkipField();
                    break;
            }
        return retval;
    }

    /// <summary>
    /// Top-level reader used by Deserialize. Field 1 holds the datas dictionary, and any other
    /// top-level field is skipped.
    /// </summary>
    private static ProtoDatabase ReadProtoDatabase(global::ProtoBuf.ProtoReader reader, ProtoDatabase retval = null)
    {
        // A null retval gives a new database; when one is given, only its datas member can change.
        if (retval == null) retval = new ProtoDatabase();

        int num;
        // At the top level, the loop ends when the stream runs out, where ReadFieldHeader returns
        // 0.
        while ((num = reader.ReadFieldHeader()) > 0)
            switch (num)
            {
                case 1:
                    // The dictionary reader gets no existing dictionary, so a repeated field 1
                    // replaces datas instead of adding to it.
                    retval.datas = ReadDictionary_System_String_ProtoData_(reader);
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        return retval;
    }
    #endregion
}
