/*
 * Turns protobuf-net wire data into Proto data objects, one static reader per type. Each reader
 * loops over field headers until ReadFieldHeader returns 0 at the end of the current message,
 * switches on the field number, stores the value and skips any number it has no case for. Nested
 * messages are bracketed by StartSubItem and EndSubItem so the inner reader sees only the nested
 * bytes. Parents hand list elements to child readers, for instance mastery to tier to task, and
 * many readers pass expressions and key-value pairs to ReadProtoExpression and the pair readers.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;
using System.Xml.Serialization;
using System.Linq;
using UnityEngine;


public partial class PelneVexSerializer2 : TypeModel
{
    /// <summary>
    /// Fills a ProtoWorkshopLevel from the current message, creating one only when retval is null.
    /// Passing an existing object lets the caller, and the field-226 case below, add fields onto it
    /// instead of starting fresh. Fields that never appear keep whatever values the constructor
    /// gave them.
    /// </summary>
    static ProtoWorkshopLevel ReadProtoWorkshopLevel(global::ProtoBuf.ProtoReader reader, ProtoWorkshopLevel retval = null)
    {
        if (retval == null) retval = new ProtoWorkshopLevel();
        int fieldhdr;
        // ReadFieldHeader yields the number of the next field, and 0 once the current message or
        // sub-item is exhausted, which ends the loop. Each case ends with continue, so control
        // goes straight back to fetch the next header.
        while ((fieldhdr = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldhdr)
            {
                // Field 226 holds a nested message whose fields belong to this same object. The
                // recursive call reads them into retval, so they merge with fields already read,
                // and a scalar present both outside and inside ends up with whichever value was
                // read last. Two such nestings simply recurse twice.
                case 226:
                    {
                        // StartSubItem narrows the reader to the nested message's length, so the
                        // recursive loop sees header 0 at its end; the token must be handed back
                        // to EndSubItem, which restores the outer message's bounds.
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        // The assignment keeps the same reference, because the method returns the
                        // object it was given.
                        retval = ReadProtoWorkshopLevel(reader, retval);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    }
                    continue;
                case 2: // WorkshopLevel.limit
                    retval.limit = reader.ReadInt32();
                    continue;
                case 3: // WorkshopLevel.upgradeCosts
                {
                    // The list starts empty and grows per element; it only collects the run before
                    // it is turned into the array the field holds.
                    var levels = new List<global::System.Collections.Generic.KeyValuePair<string, int>>(0);
                    // The outer loop has already consumed the first element's header, so its
                    // number (3 here) is remembered and the do-while reads an element before
                    // testing for another. TryReadFieldHeader consumes the next header only if it
                    // carries that same number: headers 3, 3, 3, 5 give three pairs, and header 5
                    // is left for the switch.
                    int fieldnum = reader.FieldNumber;
                    do
                    {
                        // Each pair is its own length-delimited message, read by
                        // ReadKeyValuePair_System_String_System_Int32_ between its own
                        // StartSubItem and EndSubItem.
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                       levels.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    } while (reader.TryReadFieldHeader(fieldnum));
                    // A new array is assigned for each run, so if field 3 shows up again after
                    // some other field, the later run replaces the earlier pairs rather than
                    // adding to them. A run always holds at least one element, because the
                    // do-while reads before it tests.
                    retval.upgradeCosts = levels.ToArray();
                    continue;
                }
                
                case 4: // WorkshopLevel.timeDiscount
                    // Float fields here are all read through the shared ReadFloat helper rather
                    // than by a reader method directly.
                    retval.timeDiscount = ReadFloat(reader);
                    continue;
                case 5: // WorkshopLevel.ingredientDiscount
                    retval.ingredientDiscount = ReadFloat(reader);
                    continue;
                
                // Any number without a case, field 1 included, goes to SkipField, which steps over
                // the value according to its wire type so the next ReadFieldHeader starts on a
                // real header.
                default:
                    reader.SkipField();
                    continue;
            }
        }
        // Returns the object that was filled, which is the caller's own instance when one was
        // passed in; that is what lets the field-226 case assign the result back without losing
        // earlier fields.
        return retval;
    }

    /// <summary>
    /// Same pattern as ReadProtoWorkshopLevel, with field 211 as the nested self-message; it reads
    /// a level, an item total, a run of string-to-int cost pairs and an enum type.
    /// </summary>
    static ProtoStorageLevel ReadProtoStorageLevel(global::ProtoBuf.ProtoReader reader, ProtoStorageLevel retval = null)
    {
        if (retval == null) retval = new ProtoStorageLevel();
        int fieldhdr;
        while ((fieldhdr = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldhdr)
            {
                case 211:
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval = ReadProtoStorageLevel(reader, retval);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    }
                    continue;
                case 2: // StorageLevel.level
                    retval.level = reader.ReadInt32();
                    continue;
                case 3: // StorageLevel.totalItems
                    retval.totalItems = reader.ReadInt32();
                    continue;
                case 4: // StorageLevel.upgradeCosts
                {
                    var levels = new List<global::System.Collections.Generic.KeyValuePair<string, int>>(0);
                    // Collects the contiguous run of field-4 pairs: headers 4, 4 followed by 5
                    // give a two-element upgradeCosts and leave 5 for the type case.
                    int fieldnum = reader.FieldNumber;
                    do
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                       levels.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    } while (reader.TryReadFieldHeader(fieldnum));
                    retval.upgradeCosts = levels.ToArray();
                    continue;
                }
                
                case 5: // StorageLevel.type
                    // The enum reader is called without StartSubItem, so it reads the value at the
                    // current field directly, unlike the pair messages above.
                    retval.type = ReadFarmStorageType(reader);
                    continue;
                
                default:
                    reader.SkipField();
                    continue;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads the largest record here: handled fields are 2, 9 to 12 and 21 to 37, with 214 as the
    /// nested self-message, while numbers 3 to 8 and 13 to 20 have no case and are skipped.
    /// Strings, ints and booleans are read in place, currency amounts as a run of pair messages,
    /// the requirement as a nested expression and the card type through an enum reader.
    /// </summary>
    static ProtoInAppPurchase ReadProtoInAppPurchase(global::ProtoBuf.ProtoReader reader, ProtoInAppPurchase retval = null)
    {
        if (retval == null) retval = new ProtoInAppPurchase();
        int fieldhdr;
        while ((fieldhdr = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldhdr)
            {
                // The nested message is read into this same purchase record, so fields inside it
                // overwrite same-numbered fields read earlier at the outer level.
                case 214:
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval = ReadProtoInAppPurchase(reader, retval);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    }
                    continue;
                case 2: // InAppPurchase.itemCode
                    retval.itemCode = reader.ReadString();
                    continue;
                case 9: // InAppPurchase.icon
                    retval.icon = reader.ReadString();
                    continue;
                case 10: // InAppPurchase.showToUser
                    retval.showToUser = reader.ReadBoolean();
                    continue;
                case 11: // InAppPurchase.currencyAmounts
                {
                    var levels = new List<global::System.Collections.Generic.KeyValuePair<string, int>>(0);
                    // Currency amounts follow the same run rule as the cost lists: only
                    // consecutive field-11 headers join one array, and the first non-matching
                    // header ends the run and returns to the switch.
                    int fieldnum = reader.FieldNumber;
                    do
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                       levels.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    } while (reader.TryReadFieldHeader(fieldnum));
                    retval.currencyAmounts = levels.ToArray();
                    continue;
                }
                
                case 12: // InAppPurchase.percentOff
                    retval.percentOff = reader.ReadInt32();
                    continue;
                case 21: // InAppPurchase.value
                    retval.value = reader.ReadInt32();
                    continue;
                case 22: // InAppPurchase.trackAsStarterPack
                    retval.trackAsStarterPack = reader.ReadBoolean();
                    continue;
                case 23: // InAppPurchase.repeatBuyerReplacement
                    retval.repeatBuyerReplacement = reader.ReadString();
                    continue;
                case 24: // InAppPurchase.recommend
                    retval.recommend = reader.ReadBoolean();
                    continue;
                case 25: // InAppPurchase.customRequirement
                    {
                        // An expression is a nested message, so it gets its own sub-item bracket;
                        // whatever ReadProtoExpression returns replaces any expression stored for
                        // field 25 before.
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval.customRequirement = ReadProtoExpression(reader);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    }
                    continue;
                case 26: // InAppPurchase.cardType
                    // Card type is an enum read in place, with no bracketing.
                    retval.cardType = ReadIAPCardType(reader);
                    continue;
                case 27: // InAppPurchase.isSaleItem
                    retval.isSaleItem = reader.ReadBoolean();
                    continue;
                case 28: // InAppPurchase.levelUnlock
                    retval.levelUnlock = reader.ReadInt32();
                    continue;
                case 29: // InAppPurchase.socialBuyReward
                    retval.socialBuyReward = reader.ReadString();
                    continue;
                // The three variant strings and the reference string at fields 30 to 34 are
                // independent assignments; nothing here links them or checks that they arrive
                // together.
                case 30: // InAppPurchase.twiceIsNiceVariant1
                    retval.twiceIsNiceVariant1 = reader.ReadString();
                    continue;
                case 31: // InAppPurchase.twiceIsNiceVariant2
                    retval.twiceIsNiceVariant2 = reader.ReadString();
                    continue;
                case 32: // InAppPurchase.twiceIsNiceVariant3
                    retval.twiceIsNiceVariant3 = reader.ReadString();
                    continue;
                case 33: // InAppPurchase.twiceIsNiceSelect
                    retval.twiceIsNiceSelect = reader.ReadBoolean();
                    continue;
                case 34: // InAppPurchase.twiceIsNiceVariant3Reference
                    retval.twiceIsNiceVariant3Reference = reader.ReadString();
                    continue;
                case 35: // InAppPurchase.maxPurchasePerMonth
                    retval.maxPurchasePerMonth = reader.ReadInt32();
                    continue;
                case 36: // InAppPurchase.iapThankYouDialog
                    retval.iapThankYouDialog = reader.ReadString();
                    continue;
                case 37: // InAppPurchase.newIcon
                    retval.newIcon = reader.ReadString();
                    continue;
                
                default:
                    reader.SkipField();
                    continue;
            }
        }
        return retval;
    }

    /// <summary>
    /// Fills a ProtoMotd, with 216 as the nested self-message. Besides strings, ints and booleans
    /// it reads a run of plain ints and three separate expressions at fields 5, 21 and 22, each in
    /// its own sub-item. Numbers 9, 11 and 12 have no case and are skipped.
    /// </summary>
    static ProtoMotd ReadProtoMotd(global::ProtoBuf.ProtoReader reader, ProtoMotd retval = null)
    {
        if (retval == null) retval = new ProtoMotd();
        int fieldhdr;
        while ((fieldhdr = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldhdr)
            {
                case 216:
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval = ReadProtoMotd(reader, retval);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    }
                    continue;
                case 2: // Motd.experimentName
                    retval.experimentName = reader.ReadString();
                    continue;
                case 3: // Motd.variants
                {
                    var levels = new List<global::System.Int32>(0);
                    // Elements here are bare varints, not messages, so no sub-item is opened:
                    // headers 3, 3, 3 carrying 1, 2 and 5 produce variants = {1, 2, 5}. The loop
                    // stops on the first header with another number.
                    int fieldnum = reader.FieldNumber;
                    do
                    {
                       levels.Add(reader.ReadInt32());
                    } while (reader.TryReadFieldHeader(fieldnum));
                    retval.variants = levels.ToArray();
                    continue;
                }
                
                case 4: // Motd.levelRequirement
                    retval.levelRequirement = reader.ReadInt32();
                    continue;
                case 5: // Motd.customRequirements
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval.customRequirements = ReadProtoExpression(reader);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    }
                    continue;
                case 6: // Motd.prefab
                    retval.prefab = reader.ReadString();
                    continue;
                case 7: // Motd.cooldownSeconds
                    retval.cooldownSeconds = reader.ReadInt32();
                    continue;
                case 8: // Motd.limitedTimeSeconds
                    retval.limitedTimeSeconds = reader.ReadInt32();
                    continue;
                case 10: // Motd.cardType
                    // Card type here uses its own enum reader, separate from the one the purchase
                    // reader uses.
                    retval.cardType = ReadMotdCardType(reader);
                    continue;
                case 13: // Motd.marketItemId
                    retval.marketItemId = reader.ReadString();
                    continue;
                case 14: // Motd.cardDataProtoId
                    retval.cardDataProtoId = reader.ReadString();
                    continue;
                case 15: // Motd.heroName
                    retval.heroName = reader.ReadString();
                    continue;
                case 16: // Motd.heroAnimation
                    retval.heroAnimation = reader.ReadString();
                    continue;
                case 17: // Motd.autopopMaxViews
                    retval.autopopMaxViews = reader.ReadInt32();
                    continue;
                case 18: // Motd.autopopCooldownSeconds
                    retval.autopopCooldownSeconds = reader.ReadInt32();
                    continue;
                case 19: // Motd.ignoreGlobalCooldown
                    retval.ignoreGlobalCooldown = reader.ReadBoolean();
                    continue;
                case 20: // Motd.genericMotdDataProtoId
                    retval.genericMotdDataProtoId = reader.ReadString();
                    continue;
                case 21: // Motd.limitedTimeSecondsExpression
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        // Fields 21 and 22 use the same bracketing as field 5 but store into their
                        // own properties; the three expressions are read independently and share
                        // no object here.
                        retval.limitedTimeSecondsExpression = ReadProtoExpression(reader);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    }
                    continue;
                case 22: // Motd.autopopRequirements
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval.autopopRequirements = ReadProtoExpression(reader);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    }
                    continue;
                
                default:
                    reader.SkipField();
                    continue;
            }
        }
        return retval;
    }

    /// <summary>
    /// Fills a ProtoBuilding, with 218 as the nested self-message: prefab, construction time and
    /// cash cost, a loot string, an unlock level and an open condition expression. Fields 5 and 7
    /// have no case and are skipped.
    /// </summary>
    static ProtoBuilding ReadProtoBuilding(global::ProtoBuf.ProtoReader reader, ProtoBuilding retval = null)
    {
        if (retval == null) retval = new ProtoBuilding();
        int fieldhdr;
        while ((fieldhdr = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldhdr)
            {
                case 218:
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval = ReadProtoBuilding(reader, retval);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    }
                    continue;
                case 2: // Building.prefab
                    retval.prefab = reader.ReadString();
                    continue;
                case 3: // Building.constructionTimeSeconds
                    retval.constructionTimeSeconds = reader.ReadInt32();
                    continue;
                case 4: // Building.constructionAccelerationCashCost
                    retval.constructionAccelerationCashCost = reader.ReadInt32();
                    continue;
                case 6: // Building.constructionLoot
                    retval.constructionLoot = reader.ReadString();
                    continue;
                case 8: // Building.levelUnlock
                    retval.levelUnlock = reader.ReadInt32();
                    continue;
                case 9: // Building.openExpression
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval.openExpression = ReadProtoExpression(reader);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    }
                    continue;
                
                default:
                    reader.SkipField();
                    continue;
            }
        }
        return retval;
    }

    /// <summary>
    /// Fills a ProtoTreasureChest, with 219 as the nested self-message, from two strings at fields
    /// 2 and 3; every other number, field 1 included, is skipped.
    /// </summary>
    static ProtoTreasureChest ReadProtoTreasureChest(global::ProtoBuf.ProtoReader reader, ProtoTreasureChest retval = null)
    {
        if (retval == null) retval = new ProtoTreasureChest();
        int fieldhdr;
        while ((fieldhdr = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldhdr)
            {
                case 219:
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval = ReadProtoTreasureChest(reader, retval);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    }
                    continue;
                case 2: // TreasureChest.prefab
                    retval.prefab = reader.ReadString();
                    continue;
                case 3: // TreasureChest.lootTableId
                    retval.lootTableId = reader.ReadString();
                    continue;
                
                default:
                    reader.SkipField();
                    continue;
            }
        }
        return retval;
    }

    /// <summary>
    /// Fills a ProtoSocialDailyBonusReward, with 221 as the nested self-message. It reads two
    /// expressions in separate sub-items (filter at 4, amount at 13), an enum category, a spin
    /// level, a maximum level and a run of floats; fields 8 to 11 have no case and are skipped.
    /// </summary>
    static ProtoSocialDailyBonusReward ReadProtoSocialDailyBonusReward(global::ProtoBuf.ProtoReader reader, ProtoSocialDailyBonusReward retval = null)
    {
        if (retval == null) retval = new ProtoSocialDailyBonusReward();
        int fieldhdr;
        while ((fieldhdr = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldhdr)
            {
                case 221:
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval = ReadProtoSocialDailyBonusReward(reader, retval);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    }
                    continue;
                case 2: // SocialDailyBonusReward.itemId
                    retval.itemId = reader.ReadString();
                    continue;
                case 3: // SocialDailyBonusReward.amount
                    retval.amount = reader.ReadInt32();
                    continue;
                case 4: // SocialDailyBonusReward.filterExpression
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval.filterExpression = ReadProtoExpression(reader);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    }
                    continue;
                case 5: // SocialDailyBonusReward.category
                    retval.category = ReadSocialDailyBonusRewardType(reader);
                    continue;
                case 6: // SocialDailyBonusReward.spinLevel
                    retval.spinLevel = reader.ReadInt32();
                    continue;
                case 7: // SocialDailyBonusReward.dropRates
                {
                    var levels = new List<global::System.Single>(0);
                    // Drop rates are bare floats read one per header through ReadFloat, with no
                    // sub-item: headers 7, 7 carrying 0.25 and 0.75 give dropRates = {0.25, 0.75}.
                    // The run ends at the first header with another number.
                    int fieldnum = reader.FieldNumber;
                    do
                    {
                       levels.Add(ReadFloat(reader));
                    } while (reader.TryReadFieldHeader(fieldnum));
                    retval.dropRates = levels.ToArray();
                    continue;
                }
                
                case 12: // SocialDailyBonusReward.maxLevel
                    retval.maxLevel = reader.ReadInt32();
                    continue;
                case 13: // SocialDailyBonusReward.amountExpression
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval.amountExpression = ReadProtoExpression(reader);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    }
                    continue;
                
                default:
                    reader.SkipField();
                    continue;
            }
        }
        return retval;
    }

    /// <summary>
    /// Fills a ProtoFacebookObject, with 223 as the nested self-message, from three strings at
    /// fields 2 to 4.
    /// </summary>
    static ProtoFacebookObject ReadProtoFacebookObject(global::ProtoBuf.ProtoReader reader, ProtoFacebookObject retval = null)
    {
        if (retval == null) retval = new ProtoFacebookObject();
        int fieldhdr;
        while ((fieldhdr = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldhdr)
            {
                case 223:
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval = ReadProtoFacebookObject(reader, retval);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    }
                    continue;
                case 2: // FacebookObject.action
                    retval.action = reader.ReadString();
                    continue;
                case 3: // FacebookObject.objtype
                    retval.objtype = reader.ReadString();
                    continue;
                case 4: // FacebookObject.image
                    retval.image = reader.ReadString();
                    continue;
                
                default:
                    reader.SkipField();
                    continue;
            }
        }
        return retval;
    }

    /// <summary>
    /// Fills a ProtoTargetedIAPInfo from one string at field 1. Unlike most readers above it has no
    /// nested self-message case; here it is called only by ReadProtoTargetedIAP, once per package
    /// element and without a retval, so each element gets a new object.
    /// </summary>
    static ProtoTargetedIAPInfo ReadProtoTargetedIAPInfo(global::ProtoBuf.ProtoReader reader, ProtoTargetedIAPInfo retval = null)
    {
        if (retval == null) retval = new ProtoTargetedIAPInfo();
        int fieldhdr;
        while ((fieldhdr = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldhdr)
            {
                case 1: // TargetedIAPInfo.IAPPackageName
                    retval.IAPPackageName = reader.ReadString();
                    continue;
                
                default:
                    reader.SkipField();
                    continue;
            }
        }
        return retval;
    }

    /// <summary>
    /// Fills a ProtoTargetedIAP, with 224 as the nested self-message: a run of package messages, an
    /// enum type, a requirement expression, and category and tier enums.
    /// </summary>
    static ProtoTargetedIAP ReadProtoTargetedIAP(global::ProtoBuf.ProtoReader reader, ProtoTargetedIAP retval = null)
    {
        if (retval == null) retval = new ProtoTargetedIAP();
        int fieldhdr;
        while ((fieldhdr = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldhdr)
            {
                case 224:
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval = ReadProtoTargetedIAP(reader, retval);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    }
                    continue;
                case 2: // TargetedIAP.IAPPackages
                {
                    var levels = new List<global::ProtoTargetedIAPInfo>(0);
                    // Each package is a nested message read by ReadProtoTargetedIAPInfo inside its
                    // own sub-item; headers 2, 2 followed by 3 give two packages and leave 3 for
                    // the IAPType case.
                    int fieldnum = reader.FieldNumber;
                    do
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                       levels.Add(ReadProtoTargetedIAPInfo(reader));
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    } while (reader.TryReadFieldHeader(fieldnum));
                    retval.IAPPackages = levels.ToArray();
                    continue;
                }
                
                case 3: // TargetedIAP.IAPType
                    retval.IAPType = ReadTargetedIAPType(reader);
                    continue;
                case 4: // TargetedIAP.requirements
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        // The requirement expression is bracketed the same way as every other
                        // single expression field here.
                        retval.requirements = ReadProtoExpression(reader);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    }
                    continue;
                case 5: // TargetedIAP.category
                    retval.category = ReadPlayerPurchaseCategory(reader);
                    continue;
                case 6: // TargetedIAP.tier
                    retval.tier = ReadPlayerPurchaseTier(reader);
                    continue;
                
                default:
                    reader.SkipField();
                    continue;
            }
        }
        return retval;
    }

    /// <summary>
    /// Fills a ProtoTuning, with 227 as the nested self-message, from a string and an expression.
    /// The two fields are read independently, so a message may set either, both or neither; nothing
    /// here chooses between them.
    /// </summary>
    static ProtoTuning ReadProtoTuning(global::ProtoBuf.ProtoReader reader, ProtoTuning retval = null)
    {
        if (retval == null) retval = new ProtoTuning();
        int fieldhdr;
        while ((fieldhdr = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldhdr)
            {
                case 227:
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval = ReadProtoTuning(reader, retval);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    }
                    continue;
                case 2: // Tuning.stringValue
                    retval.stringValue = reader.ReadString();
                    continue;
                case 3: // Tuning.expressionValue
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval.expressionValue = ReadProtoExpression(reader);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    }
                    continue;
                
                default:
                    reader.SkipField();
                    continue;
            }
        }
        return retval;
    }

    /// <summary>
    /// Fills a ProtoCustomLevelUpDialog, with 228 as the nested self-message. It reads scalars, two
    /// runs of plain strings (icons at 6, texts at 7), a pan condition expression, and a run of
    /// expressions at 11 whose elements are each their own sub-item.
    /// </summary>
    static ProtoCustomLevelUpDialog ReadProtoCustomLevelUpDialog(global::ProtoBuf.ProtoReader reader, ProtoCustomLevelUpDialog retval = null)
    {
        if (retval == null) retval = new ProtoCustomLevelUpDialog();
        int fieldhdr;
        while ((fieldhdr = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldhdr)
            {
                case 228:
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval = ReadProtoCustomLevelUpDialog(reader, retval);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    }
                    continue;
                case 2: // CustomLevelUpDialog.level
                    retval.level = reader.ReadInt32();
                    continue;
                case 3: // CustomLevelUpDialog.type
                    retval.type = ReadCustomLevelUpDialogType(reader);
                    continue;
                case 4: // CustomLevelUpDialog.cameraTarget
                    retval.cameraTarget = reader.ReadString();
                    continue;
                case 5: // CustomLevelUpDialog.buttonLocText
                    retval.buttonLocText = reader.ReadString();
                    continue;
                case 6: // CustomLevelUpDialog.featureIcons
                {
                    var levels = new List<global::System.String>(0);
                    // Strings need no sub-item, so each header carries one element: headers 6, 6
                    // give a two-element featureIcons.
                    int fieldnum = reader.FieldNumber;
                    do
                    {
                       levels.Add(reader.ReadString());
                    } while (reader.TryReadFieldHeader(fieldnum));
                    retval.featureIcons = levels.ToArray();
                    continue;
                }
                
                case 7: // CustomLevelUpDialog.featureLocTexts
                {
                    var levels = new List<global::System.String>(0);
                    // Built separately from featureIcons; the reader does not compare the two
                    // arrays' lengths.
                    int fieldnum = reader.FieldNumber;
                    do
                    {
                       levels.Add(reader.ReadString());
                    } while (reader.TryReadFieldHeader(fieldnum));
                    retval.featureLocTexts = levels.ToArray();
                    continue;
                }
                
                case 8: // CustomLevelUpDialog.autoTapAfterPan
                    retval.autoTapAfterPan = reader.ReadBoolean();
                    continue;
                case 9: // CustomLevelUpDialog.cameraZoom
                    retval.cameraZoom = reader.ReadInt32();
                    continue;
                case 10: // CustomLevelUpDialog.cameraPanEnabledExpression
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval.cameraPanEnabledExpression = ReadProtoExpression(reader);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    }
                    continue;
                case 11: // CustomLevelUpDialog.featureEnabledExpressions
                {
                    var levels = new List<global::ProtoExpression>(0);
                    // Unlike the string runs above, each expression element is a nested message,
                    // so StartSubItem and EndSubItem wrap every element inside the do-while.
                    int fieldnum = reader.FieldNumber;
                    do
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                       levels.Add(ReadProtoExpression(reader));
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    } while (reader.TryReadFieldHeader(fieldnum));
                    retval.featureEnabledExpressions = levels.ToArray();
                    continue;
                }
                
                case 12: // CustomLevelUpDialog.awardItemsLootTable
                    retval.awardItemsLootTable = reader.ReadString();
                    continue;
                
                default:
                    reader.SkipField();
                    continue;
            }
        }
        return retval;
    }

    /// <summary>
    /// Fills a ProtoDataOverride from four strings at fields 1 to 4 and a run of string-to-string
    /// pairs at 5. It has no nested self-message case and is called here only by
    /// ReadProtoDataOverrideTable for each entry, with no retval, so every entry is a fresh object.
    /// </summary>
    static ProtoDataOverride ReadProtoDataOverride(global::ProtoBuf.ProtoReader reader, ProtoDataOverride retval = null)
    {
        if (retval == null) retval = new ProtoDataOverride();
        int fieldhdr;
        while ((fieldhdr = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldhdr)
            {
                case 1: // DataOverride.experimentName
                    retval.experimentName = reader.ReadString();
                    continue;
                case 2: // DataOverride.overrideValues
                    retval.overrideValues = reader.ReadString();
                    continue;
                case 3: // DataOverride.protoObjectId
                    retval.protoObjectId = reader.ReadString();
                    continue;
                case 4: // DataOverride.overrideFieldIndex
                    retval.overrideFieldIndex = reader.ReadString();
                    continue;
                case 5: // DataOverride.overrideKeyValuePairs
                {
                    var levels = new List<global::System.Collections.Generic.KeyValuePair<string, string>>(0);
                    // Pairs go to ReadKeyValuePair_System_String_System_String_, the string-valued
                    // counterpart of the int pair reader used by the cost lists, each in its own
                    // sub-item.
                    int fieldnum = reader.FieldNumber;
                    do
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                       levels.Add(ReadKeyValuePair_System_String_System_String_(reader));
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    } while (reader.TryReadFieldHeader(fieldnum));
                    retval.overrideKeyValuePairs = levels.ToArray();
                    continue;
                }
                
                default:
                    reader.SkipField();
                    continue;
            }
        }
        return retval;
    }

    /// <summary>
    /// Fills a ProtoDataOverrideTable, with 229 as the nested self-message, from one run of
    /// override entries at field 2.
    /// </summary>
    static ProtoDataOverrideTable ReadProtoDataOverrideTable(global::ProtoBuf.ProtoReader reader, ProtoDataOverrideTable retval = null)
    {
        if (retval == null) retval = new ProtoDataOverrideTable();
        int fieldhdr;
        while ((fieldhdr = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldhdr)
            {
                case 229:
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval = ReadProtoDataOverrideTable(reader, retval);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    }
                    continue;
                case 2: // DataOverrideTable.Entries
                {
                    var levels = new List<global::ProtoDataOverride>(0);
                    // Headers 2, 2, 2 produce three overrides kept in stream order. A field-229
                    // nested message holding its own field-2 run would, through the recursive
                    // call, assign a new Entries array in place of this one.
                    int fieldnum = reader.FieldNumber;
                    do
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                       levels.Add(ReadProtoDataOverride(reader));
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    } while (reader.TryReadFieldHeader(fieldnum));
                    retval.Entries = levels.ToArray();
                    continue;
                }
                
                default:
                    reader.SkipField();
                    continue;
            }
        }
        return retval;
    }

    /// <summary>
    /// Fills a ProtoRandomCard from an item string, a float chance, an int amount, a filter
    /// expression and a chance group string at fields 1 to 5. It has no nested self-message case;
    /// here only ReadProtoDeckOfCards calls it, once per card, without a retval.
    /// </summary>
    static ProtoRandomCard ReadProtoRandomCard(global::ProtoBuf.ProtoReader reader, ProtoRandomCard retval = null)
    {
        if (retval == null) retval = new ProtoRandomCard();
        int fieldhdr;
        while ((fieldhdr = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldhdr)
            {
                case 1: // RandomCard.item
                    retval.item = reader.ReadString();
                    continue;
                case 2: // RandomCard.chance
                    retval.chance = ReadFloat(reader);
                    continue;
                case 3: // RandomCard.amount
                    retval.amount = reader.ReadInt32();
                    continue;
                case 4: // RandomCard.filterExpression
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval.filterExpression = ReadProtoExpression(reader);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    }
                    continue;
                case 5: // RandomCard.chanceGroup
                    retval.chanceGroup = reader.ReadString();
                    continue;
                
                default:
                    reader.SkipField();
                    continue;
            }
        }
        return retval;
    }

    /// <summary>
    /// Fills a ProtoDeckOfCards, with 230 as the nested self-message: a run of cards, a deck size,
    /// an icon, a prefab, a deterministic flag and a prune expression.
    /// </summary>
    static ProtoDeckOfCards ReadProtoDeckOfCards(global::ProtoBuf.ProtoReader reader, ProtoDeckOfCards retval = null)
    {
        if (retval == null) retval = new ProtoDeckOfCards();
        int fieldhdr;
        while ((fieldhdr = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldhdr)
            {
                case 230:
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval = ReadProtoDeckOfCards(reader, retval);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    }
                    continue;
                case 2: // DeckOfCards.cards
                {
                    var levels = new List<global::ProtoRandomCard>(0);
                    // Cards are read in stream order, each through ReadProtoRandomCard in its own
                    // sub-item; the deck size at field 3 is stored as given and is not compared
                    // with the number of cards read.
                    int fieldnum = reader.FieldNumber;
                    do
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                       levels.Add(ReadProtoRandomCard(reader));
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    } while (reader.TryReadFieldHeader(fieldnum));
                    retval.cards = levels.ToArray();
                    continue;
                }
                
                case 3: // DeckOfCards.deckSize
                    retval.deckSize = reader.ReadInt32();
                    continue;
                case 4: // DeckOfCards.icon
                    retval.icon = reader.ReadString();
                    continue;
                case 5: // DeckOfCards.prefab
                    retval.prefab = reader.ReadString();
                    continue;
                case 6: // DeckOfCards.isDeterministic
                    retval.isDeterministic = reader.ReadBoolean();
                    continue;
                case 7: // DeckOfCards.shufflePruneExpression
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval.shufflePruneExpression = ReadProtoExpression(reader);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    }
                    continue;
                
                default:
                    reader.SkipField();
                    continue;
            }
        }
        return retval;
    }

    /// <summary>
    /// Fills a ProtoOrderboardBonus, with 232 as the nested self-message: an XP total, a fill
    /// count, a buy-through cost, a level, and a run of reward messages read by
    /// ReadProtoOrderboardBonusReward, which is declared after this method, something C# allows for
    /// calls between static methods.
    /// </summary>
    static ProtoOrderboardBonus ReadProtoOrderboardBonus(global::ProtoBuf.ProtoReader reader, ProtoOrderboardBonus retval = null)
    {
        if (retval == null) retval = new ProtoOrderboardBonus();
        int fieldhdr;
        while ((fieldhdr = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldhdr)
            {
                case 232:
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval = ReadProtoOrderboardBonus(reader, retval);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    }
                    continue;
                case 2: // OrderboardBonus.totalXP
                    retval.totalXP = reader.ReadInt32();
                    continue;
                case 3: // OrderboardBonus.numberofFills
                    retval.numberofFills = reader.ReadInt32();
                    continue;
                case 4: // OrderboardBonus.buythroughCost
                    retval.buythroughCost = reader.ReadInt32();
                    continue;
                case 5: // OrderboardBonus.rewards
                {
                    var levels = new List<global::ProtoOrderboardBonusReward>(0);
                    // Rewards headers 5, 5 followed by 6 give two reward objects and leave 6 for
                    // the level case.
                    int fieldnum = reader.FieldNumber;
                    do
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                       levels.Add(ReadProtoOrderboardBonusReward(reader));
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    } while (reader.TryReadFieldHeader(fieldnum));
                    retval.rewards = levels.ToArray();
                    continue;
                }
                
                case 6: // OrderboardBonus.level
                    retval.level = reader.ReadInt32();
                    continue;
                
                default:
                    reader.SkipField();
                    continue;
            }
        }
        return retval;
    }

    /// <summary>
    /// Fills a ProtoOrderboardBonusReward from an id, an int amount and a float chance at fields 1
    /// to 3. It has no nested self-message case and is called here only for elements of the bonus
    /// rewards run.
    /// </summary>
    static ProtoOrderboardBonusReward ReadProtoOrderboardBonusReward(global::ProtoBuf.ProtoReader reader, ProtoOrderboardBonusReward retval = null)
    {
        if (retval == null) retval = new ProtoOrderboardBonusReward();
        int fieldhdr;
        while ((fieldhdr = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldhdr)
            {
                case 1: // OrderboardBonusReward.rewardId
                    retval.rewardId = reader.ReadString();
                    continue;
                case 2: // OrderboardBonusReward.rewardAmount
                    retval.rewardAmount = reader.ReadInt32();
                    continue;
                case 3: // OrderboardBonusReward.chance
                    retval.chance = ReadFloat(reader);
                    continue;
                
                default:
                    reader.SkipField();
                    continue;
            }
        }
        return retval;
    }

    /// <summary>
    /// Fills a ProtoCustomMidLevelDialog, with 233 as the nested self-message: an XP requirement, a
    /// title, and three loot table ids at fields 3, 5 and 6, each stored as a separate string.
    /// </summary>
    static ProtoCustomMidLevelDialog ReadProtoCustomMidLevelDialog(global::ProtoBuf.ProtoReader reader, ProtoCustomMidLevelDialog retval = null)
    {
        if (retval == null) retval = new ProtoCustomMidLevelDialog();
        int fieldhdr;
        while ((fieldhdr = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldhdr)
            {
                case 233:
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval = ReadProtoCustomMidLevelDialog(reader, retval);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    }
                    continue;
                case 2: // CustomMidLevelDialog.xpRequirement
                    retval.xpRequirement = reader.ReadInt32();
                    continue;
                case 3: // CustomMidLevelDialog.lootTableId
                    retval.lootTableId = reader.ReadString();
                    continue;
                case 4: // CustomMidLevelDialog.customTitle
                    retval.customTitle = reader.ReadString();
                    continue;
                case 5: // CustomMidLevelDialog.lootTableId2
                    retval.lootTableId2 = reader.ReadString();
                    continue;
                case 6: // CustomMidLevelDialog.lootTableId3
                    retval.lootTableId3 = reader.ReadString();
                    continue;
                
                default:
                    reader.SkipField();
                    continue;
            }
        }
        return retval;
    }

    /// <summary>
    /// Fills a ProtoMastery, with 234 as the nested self-message. Its tiers run hands each element
    /// to ReadProtoMasteryTier, which hands its tasks run to ReadProtoMasteryTask, so one mastery
    /// nests up to three levels of sub-items, each opened and closed around its own element.
    /// </summary>
    static ProtoMastery ReadProtoMastery(global::ProtoBuf.ProtoReader reader, ProtoMastery retval = null)
    {
        if (retval == null) retval = new ProtoMastery();
        int fieldhdr;
        while ((fieldhdr = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldhdr)
            {
                case 234:
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval = ReadProtoMastery(reader, retval);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    }
                    continue;
                case 2: // Mastery.itemId
                    retval.itemId = reader.ReadString();
                    continue;
                case 3: // Mastery.difficulty
                    retval.difficulty = reader.ReadInt32();
                    continue;
                case 4: // Mastery.tiers
                {
                    var levels = new List<global::ProtoMasteryTier>(0);
                    // Tiers keep stream order: headers 4, 4, 4 produce three tiers. Field numbers
                    // inside each tier's sub-item are read by the tier reader, so its 1 to 5 do
                    // not clash with this message's numbers.
                    int fieldnum = reader.FieldNumber;
                    do
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                       levels.Add(ReadProtoMasteryTier(reader));
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    } while (reader.TryReadFieldHeader(fieldnum));
                    retval.tiers = levels.ToArray();
                    continue;
                }
                
                case 5: // Mastery.prefab
                    retval.prefab = reader.ReadString();
                    continue;
                case 6: // Mastery.groupName
                    retval.groupName = reader.ReadString();
                    continue;
                case 7: // Mastery.filterExpression
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval.filterExpression = ReadProtoExpression(reader);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    }
                    continue;
                case 8: // Mastery.newspaperIconPrefab
                    retval.newspaperIconPrefab = reader.ReadString();
                    continue;
                
                default:
                    reader.SkipField();
                    continue;
            }
        }
        return retval;
    }

    /// <summary>
    /// Fills a ProtoMasteryTier from a boost enum, two loot table ids, a reward icon and a run of
    /// tasks. It has no nested self-message case; here only ReadProtoMastery calls it, once per
    /// tier, without a retval.
    /// </summary>
    static ProtoMasteryTier ReadProtoMasteryTier(global::ProtoBuf.ProtoReader reader, ProtoMasteryTier retval = null)
    {
        if (retval == null) retval = new ProtoMasteryTier();
        int fieldhdr;
        while ((fieldhdr = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldhdr)
            {
                case 1: // MasteryTier.boostType
                    retval.boostType = ReadBoostModifierType(reader);
                    continue;
                case 2: // MasteryTier.lootTableId
                    retval.lootTableId = reader.ReadString();
                    continue;
                case 3: // MasteryTier.tasks
                {
                    var levels = new List<global::ProtoMasteryTask>(0);
                    // Tasks within one tier are read in stream order, each through
                    // ReadProtoMasteryTask in its own sub-item; the run ends at the first header
                    // that is not 3, for example 4 for the reward icon.
                    int fieldnum = reader.FieldNumber;
                    do
                    {
                        SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                       levels.Add(ReadProtoMasteryTask(reader));
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    } while (reader.TryReadFieldHeader(fieldnum));
                    retval.tasks = levels.ToArray();
                    continue;
                }
                
                case 4: // MasteryTier.rewardIcon
                    retval.rewardIcon = reader.ReadString();
                    continue;
                case 5: // MasteryTier.lootTableId2
                    retval.lootTableId2 = reader.ReadString();
                    continue;
                
                default:
                    reader.SkipField();
                    continue;
            }
        }
        return retval;
    }

    /// <summary>
    /// Fills a ProtoMasteryTask from an item id, an int amount, two loot table ids, a float drop
    /// rate and a drain item id at fields 1 to 6. It is the innermost reader of the mastery chain
    /// and reads only scalars, so it opens no sub-items of its own.
    /// </summary>
    static ProtoMasteryTask ReadProtoMasteryTask(global::ProtoBuf.ProtoReader reader, ProtoMasteryTask retval = null)
    {
        if (retval == null) retval = new ProtoMasteryTask();
        int fieldhdr;
        while ((fieldhdr = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldhdr)
            {
                case 1: // MasteryTask.itemId
                    retval.itemId = reader.ReadString();
                    continue;
                case 2: // MasteryTask.amount
                    retval.amount = reader.ReadInt32();
                    continue;
                case 3: // MasteryTask.lootTableId
                    retval.lootTableId = reader.ReadString();
                    continue;
                case 4: // MasteryTask.dropRate
                    retval.dropRate = ReadFloat(reader);
                    continue;
                case 5: // MasteryTask.drainItemId
                    retval.drainItemId = reader.ReadString();
                    continue;
                case 6: // MasteryTask.lootTableId2
                    retval.lootTableId2 = reader.ReadString();
                    continue;
                
                default:
                    reader.SkipField();
                    continue;
            }
        }
        return retval;
    }

}
