/*
 * Reads weekly challenge, tournament, reward tier, blob upgrade, ProtoGenericMotdData, community
 * link, leaderboard and league messages from a protobuf-net ProtoReader into their Proto* objects.
 * Each reader loops over field headers until ReadFieldHeader returns 0 and switches on the field
 * number. Scalars are assigned directly, nested messages are bracketed with
 * StartSubItem/EndSubItem, and unknown numbers are skipped. Repeated fields are gathered by a
 * do-while over adjacent headers with the same number and stored as arrays. Inheritance uses field
 * 237 and numbers from 258 up: a number for the reader's own type or a base type recurses with the
 * same instance, while the leaderboard and league base readers build a fresh derived instance when
 * they meet a subtype's number.
 */
using System.Collections.Generic;

using ProtoBuf;

#pragma warning disable 1591 // xml doc comment missing

/// <summary>
/// Automated proto serialization/deserialization module
/// </summary>
public partial class PelneVexSerializer2 : ProtoBuf.Meta.TypeModel
{
    /// <summary>
    /// Builds or fills a ProtoWeeklyChallengeEventV2 from the current message. When retval is
    /// supplied, as by the field-258 case, fields are written onto that same object, so members
    /// split between the outer message and a nested wrapper end up in one instance. Fields absent
    /// from the stream keep whatever the constructor or the caller's instance already held.
    /// </summary>
    private static ProtoWeeklyChallengeEventV2 ReadProtoWeeklyChallengeEventV2(ProtoReader reader, ProtoWeeklyChallengeEventV2 retval = null)
    {
        // A null retval marks the outermost call for this object; the recursive wrapper cases pass
        // the instance in so the object is not replaced.
        if (retval == null)
        {
            retval = new ProtoWeeklyChallengeEventV2();
        }


        int fieldNumber;
        // ReadFieldHeader returns 0 at the end of the current sub-item or of the stream, which
        // ends the loop. The number it returns is also kept in reader.FieldNumber, which the
        // repeated-field cases read back as targetField.
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                // Field 258 wraps this type's own members in a nested message. Recursing with the
                // same retval merges them into the object being built. EndSubItem then restores
                // the outer message's bounds, so the loop resumes with the next outer field;
                // skipping it would leave the reader limited to the inner message.
                case 258:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoWeeklyChallengeEventV2(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                case 237:
                    {
                        // Field 237 carries the base-type members. ReadProtoEventV2 is given this
                        // instance so it can fill inherited fields in place, and its result is
                        // cast back. The cast throws InvalidCastException if that reader returns
                        // an object of another type.
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = (ProtoWeeklyChallengeEventV2)ReadProtoEventV2(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                case 2:
                    // The state goes through ReadProtoEventV2State with no StartSubItem bracket
                    // here, unlike the expression fields below.
                    retval.state = ReadProtoEventV2State(reader);
                    break;

                // Fields 3 to 5 are each a nested expression message. ReadProtoExpression is
                // passed null rather than the current value, so a repeated occurrence replaces the
                // earlier expression instead of merging into it.
                case 3:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.startTimestamp = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                case 4:
                    {
                        SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval.endTimestamp = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                case 5:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.requirements = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                case 6:
                    // levelUnlock is taken as a plain 32-bit integer; this reader places no range
                    // check on it.
                    retval.levelUnlock = reader.ReadInt32();
                    break;

                // This is a repeated message field. The first entry's header is already consumed,
                // so the do-while reads at least one entry. TryReadFieldHeader consumes the next
                // header only when it carries the same number saved in targetField. Example:
                // headers 7, 7, 8 give a two-element gemTabs array and leave field 8 for the next
                // pass of the outer loop. The list starts at capacity 0 and grows as entries
                // arrive; ToArray produces the stored array.
                case 7:
                    {
                        List<ProtoEventV2GemTab> unwrapped = new List<ProtoEventV2GemTab>(0);
                        int targetField = reader.FieldNumber;
                        do
                        {
                            // Each gem tab is its own length-prefixed sub-item, so every entry
                            // needs its own Start/End pair. That keeps one tab's fields from
                            // running into the next.
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            unwrapped.Add(ReadProtoEventV2GemTab(reader, null));
                            ProtoReader.EndSubItem(token, reader);
                        }
                        while (reader.TryReadFieldHeader(targetField));
                        
                        retval.gemTabs = unwrapped.ToArray();
                        break;
                    }
                // The intro and end FTUE quest ids (fields 8 and 9) are kept as the raw strings
                // read.
                case 8:
                    retval.introFTUEQuestId = reader.ReadString();
                    break;

                case 9:
                    retval.endFTUEQuestId = reader.ReadString();
                    break;
                // Bonus quests use the same adjacent-run gathering as gem tabs, with one nested
                // ProtoEventV2BonusQuest per header.
                case 10:
                    {
                        List<ProtoEventV2BonusQuest> unwrapped = new List<ProtoEventV2BonusQuest>(0);
                        int targetField = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            unwrapped.Add(ReadProtoEventV2BonusQuest(reader, null));
                            ProtoReader.EndSubItem(token, reader);
                        }
                        while (reader.TryReadFieldHeader(targetField));
                        
                        retval.bonusQuests = unwrapped.ToArray();
                        break;
                    }
                case 11:
                    retval.experiment = reader.ReadString();
                    break;
                // Temporary buildings are gathered the same way, one nested
                // ProtoEventV2TempBuilding per header with field number 12.
                case 12:
                    {
                        List<ProtoEventV2TempBuilding> unwrapped = new List<ProtoEventV2TempBuilding>(0);
                        int targetField = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            unwrapped.Add(ReadProtoEventV2TempBuilding(reader, null));
                            ProtoReader.EndSubItem(token, reader);
                        }
                        while (reader.TryReadFieldHeader(targetField));
                        
                        retval.tempBuildings = unwrapped.ToArray();
                        break;
                    }
                // Fields 100 to 104 hold dialog and panel names as strings. Numbers 13 to 99 have
                // no case in this switch and fall through to the default skip.
                case 100:
                    retval.GemDialog = reader.ReadString();
                    break;

                case 101:
                    retval.RewardDialog = reader.ReadString();
                    break;

                case 102:
                    retval.CleanupDialog = reader.ReadString();
                    break;

                case 103:
                    retval.BonusRewardDialog = reader.ReadString();
                    break;

                case 104:
                    retval.BonusQuestProgressPanel = reader.ReadString();
                    break;

                // Fields from 1000 upward are the weekly-challenge settings. The two time values
                // use ReadInt64, so values beyond the 32-bit range are kept intact.
                case 1000:
                    retval.challengeTimeSeconds = reader.ReadInt64();
                    break;

                case 1001:
                    retval.coolDownTimeSeconds = reader.ReadInt64();
                    break;

                case 1002:
                    retval.eventPointsItemId = reader.ReadString();
                    break;

                // numSlotsPerTier is read as given; nothing here ties it to the length of
                // rewardTiers or thresholds.
                case 1003:
                    retval.numSlotsPerTier = reader.ReadInt32();
                    break;

                // Each threshold is read by ReadProtoWeeklyChallengeEventV2Threshold. The faux
                // league reader also uses that reader for its tuning thresholds, so a change to
                // the threshold format affects both.
                case 1004:
                    {
                        List<ProtoWeeklyChallengeEventV2Threshold> unwrapped = new List<ProtoWeeklyChallengeEventV2Threshold>(0);
                        int targetField = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            unwrapped.Add(ReadProtoWeeklyChallengeEventV2Threshold(reader, null));
                            ProtoReader.EndSubItem(token, reader);
                        }
                        while (reader.TryReadFieldHeader(targetField));
                        
                        retval.thresholds = unwrapped.ToArray();
                        break;
                    }
                // Reward tiers arrive as one nested message per header. Each carries its own
                // tierIdx, so the array order is simply the order of the stream.
                case 1005:
                    {
                        List<ProtoWeeklyChallengeRewardTier> unwrapped = new List<ProtoWeeklyChallengeRewardTier>(0);
                        int targetField = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            unwrapped.Add(ReadProtoWeeklyChallengeRewardTier(reader, null));
                            ProtoReader.EndSubItem(token, reader);
                        }
                        while (reader.TryReadFieldHeader(targetField));
                        
                        retval.rewardTiers = unwrapped.ToArray();
                        break;
                    }
                case 1006:
                    retval.challengeIcon = reader.ReadString();
                    break;
                // Tournament configs are gathered like the other repeated messages. Each one names
                // its leaderboards by string id rather than nesting them.
                case 1007:
                    {
                        List<ProtoWeeklyChallengeTournament> unwrapped = new List<ProtoWeeklyChallengeTournament>(0);
                        int targetField = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            unwrapped.Add(ReadProtoWeeklyChallengeTournament(reader, null));
                            ProtoReader.EndSubItem(token, reader);
                        }
                        while (reader.TryReadFieldHeader(targetField));
                        
                        retval.tournamentConfigs = unwrapped.ToArray();
                        break;
                    }
                // Unknown numbers are passed over with SkipField, so extra fields in the data do
                // not stop the read. SkipField uses the header's wire type to work out how much to
                // skip.
                default:
                    reader.SkipField();
                    break;
            }
        }

        // Returns retval, which the 258 and 237 cases may have reassigned to their readers'
        // results.
        return retval;
    }


    /// <summary>
    /// Reads one threshold message: an expression base value, float multiplier lists, progress and
    /// level-percent parameters, an experiment name and int variants. It has no wrapper or
    /// base-type case. Fields 1 and 2 have no case and are skipped.
    /// </summary>
    private static ProtoWeeklyChallengeEventV2Threshold ReadProtoWeeklyChallengeEventV2Threshold(ProtoReader reader, ProtoWeeklyChallengeEventV2Threshold retval = null)
    {
        if (retval == null)
        {
            retval = new ProtoWeeklyChallengeEventV2Threshold();
        }


        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                // The base value is a nested expression, so it needs a sub-item bracket. The
                // multiplier lists that follow are plain floats read one per header without a
                // bracket.
                case 3:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.tierBaseValue = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                case 4:
                    {
                        // This is a repeated float read one ReadFloat per header while adjacent
                        // headers repeat field 4. Example: three field-4 headers holding 1.0, 1.5
                        // and 2.0 give tierMultipliers of length 3 in that order.
                        List<float> unwrapped = new List<float>(0);
                        int targetField = reader.FieldNumber;
                        do
                        {
                            unwrapped.Add(ReadFloat(reader));
                        }
                        while (reader.TryReadFieldHeader(targetField));
                        
                        retval.tierMultipliers = unwrapped.ToArray();
                        break;
                    }
                // The two previous-progress values are single floats. A later occurrence of the
                // same field overwrites the earlier one.
                case 5:
                    retval.prevProgressPercentSubtract = ReadFloat(reader);
                    break;

                case 6:
                    retval.prevProgressPercentMultiplier = ReadFloat(reader);
                    break;

                // Fields 7 to 10 are two level bounds and two percent bounds, each read on its
                // own. This reader does not compare the minimum to the maximum.
                case 7:
                    retval.LvlPctAdd_MinLvl = reader.ReadInt32();
                    break;

                case 8:
                    retval.LvlPctAdd_MaxLvl = reader.ReadInt32();
                    break;

                case 9:
                    retval.LvlPctAdd_MinPct = ReadFloat(reader);
                    break;

                case 10:
                    retval.LvlPctAdd_MaxPct = ReadFloat(reader);
                    break;

                case 11:
                    {
                        // madMultipliers is gathered like tierMultipliers, but from field 11.
                        List<float> unwrapped = new List<float>(0);
                        int targetField = reader.FieldNumber;
                        do
                        {
                            unwrapped.Add(ReadFloat(reader));
                        }
                        while (reader.TryReadFieldHeader(targetField));
                        
                        retval.madMultipliers = unwrapped.ToArray();
                        break;
                    }
                case 12:
                    retval.experimentName = reader.ReadString();
                    break;

                // The variants are a repeated int32 gathered the same way. The experiment name in
                // field 12 is a separate single string.
                case 13:
                    {
                        List<int> unwrapped = new List<int>(0);
                        int targetField = reader.FieldNumber;
                        do
                        {
                            unwrapped.Add(reader.ReadInt32());
                        }
                        while (reader.TryReadFieldHeader(targetField));
                        
                        retval.variants = unwrapped.ToArray();
                        break;
                    }
                default:
                    reader.SkipField();
                    break;
            }
        }

        return retval;
    }


    /// <summary>
    /// Reads a tournament config: a string id, a list of buff reward reels, and faux and real
    /// leaderboard ids held as strings rather than nested leaderboard messages. It has no wrapper
    /// case.
    /// </summary>
    private static ProtoWeeklyChallengeTournament ReadProtoWeeklyChallengeTournament(ProtoReader reader, ProtoWeeklyChallengeTournament retval = null)
    {
        if (retval == null)
        {
            retval = new ProtoWeeklyChallengeTournament();
        }


        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    retval.id = reader.ReadString();
                    break;
                case 2:
                    {
                        // Each buff reel is a nested ProtoRewardReel with its own Start/End pair.
                        // Runs of adjacent field-2 headers become one array.
                        List<ProtoRewardReel> unwrapped = new List<ProtoRewardReel>(0);
                        int targetField = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            unwrapped.Add(ReadProtoRewardReel(reader, null));
                            ProtoReader.EndSubItem(token, reader);
                        }
                        while (reader.TryReadFieldHeader(targetField));
                        
                        retval.tournamentBuffReels = unwrapped.ToArray();
                        break;
                    }
                case 3:
                    retval.fauxLeaderboardId = reader.ReadString();
                    break;
                case 4:
                    retval.realLeaderboardId = reader.ReadString();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }

        return retval;
    }


    /// <summary>
    /// Reads one weekly challenge reward tier: its index, a loot table id, an experiment name and a
    /// list of int variants. The tier index is stored as read and is not checked against the array
    /// position.
    /// </summary>
    private static ProtoWeeklyChallengeRewardTier ReadProtoWeeklyChallengeRewardTier(ProtoReader reader, ProtoWeeklyChallengeRewardTier retval = null)
    {
        if (retval == null)
        {
            retval = new ProtoWeeklyChallengeRewardTier();
        }


        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 2:
                    retval.tierIdx = reader.ReadInt32();
                    break;
                case 3:
                    retval.lootTableId = reader.ReadString();
                    break;
                case 4:
                    retval.experimentName = reader.ReadString();
                    break;
                case 5:
                    {
                        List<int> unwrapped = new List<int>(0);
                        int targetField = reader.FieldNumber;
                        do
                        {
                            unwrapped.Add(reader.ReadInt32());
                        }
                        while (reader.TryReadFieldHeader(targetField));
                        
                        retval.variants = unwrapped.ToArray();
                        break;
                    }
                default:
                    reader.SkipField();
                    break;
            }
        }

        return retval;
    }


    /// <summary>
    /// Reads one upgrade step: the accepted source versions as a range, the target version, and up
    /// to four nested upgrade messages. Field 259 wraps this type's own members and is merged by
    /// recursion into the same instance.
    /// </summary>
    private static ProtoBlobUpgrade ReadProtoBlobUpgrade(ProtoReader reader, ProtoBlobUpgrade retval = null)
    {
        if (retval == null)
        {
            retval = new ProtoBlobUpgrade();
        }


        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 259:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoBlobUpgrade(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                case 2:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        // fromVersions is a nested message read by ReadRange_System_Int32_, which
                        // takes no existing instance. Each occurrence therefore replaces the
                        // previous range.
                        retval.fromVersions = ReadRange_System_Int32_(reader);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                case 3:
                    // toVersion is a bare int32. This reader does not compare it with
                    // fromVersions.
                    retval.toVersion = reader.ReadInt32();
                    break;

                // Fields 4 to 7 are each an optional nested message read into a new object. A
                // field missing from the stream leaves its member at the value ProtoBlobUpgrade's
                // constructor gave it.
                case 4:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.expansionsUpgrade = ReadProtoBlobExpansionsUpgrade(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                case 5:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.entitiesUpgrade = ReadProtoBlobEntitiesUpgrade(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                case 6:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.heroesUpgrade = ReadProtoBlobHeroesUpgrade(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                case 7:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.entityTransformsUpgrade = ReadProtoBlobEntityTransformsUpgrade(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                default:
                    reader.SkipField();
                    break;
            }
        }

        return retval;
    }


    /// <summary>
    /// Reads ProtoGenericMotdData, which is almost all strings: localisation keys and image and
    /// visual names for three content blocks, a button message name, and a target map entity with
    /// float offsets. Field 260 wraps the type's own members and is merged into the same instance.
    /// </summary>
    private static ProtoGenericMotdData ReadProtoGenericMotdData(ProtoReader reader, ProtoGenericMotdData retval = null)
    {
        if (retval == null)
        {
            retval = new ProtoGenericMotdData();
        }


        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 260:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoGenericMotdData(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                // Fields 2 to 5 are the title, subtitle, button key and button message name.
                // Fields 6 to 17 then repeat a four-string group (title key, description key,
                // image, visual head UI) for content1 in 6 to 9, content2 in 10 to 13 and content3
                // in 14 to 17.
                case 2:
                    retval.title_locKey = reader.ReadString();
                    break;

                case 3:
                    retval.subtitle_locKey = reader.ReadString();
                    break;

                case 4:
                    retval.button_locKey = reader.ReadString();
                    break;

                case 5:
                    retval.button_messageName = reader.ReadString();
                    break;

                case 6:
                    retval.content1_title_locKey = reader.ReadString();
                    break;

                case 7:
                    retval.content1_desc_locKey = reader.ReadString();
                    break;

                case 8:
                    retval.content1_image = reader.ReadString();
                    break;

                case 9:
                    retval.content1_visualHeadUI = reader.ReadString();
                    break;

                case 10:
                    retval.content2_title_locKey = reader.ReadString();
                    break;

                case 11:
                    retval.content2_desc_locKey = reader.ReadString();
                    break;

                case 12:
                    retval.content2_image = reader.ReadString();
                    break;

                case 13:
                    retval.content2_visualHeadUI = reader.ReadString();
                    break;

                case 14:
                    retval.content3_title_locKey = reader.ReadString();
                    break;

                case 15:
                    retval.content3_desc_locKey = reader.ReadString();
                    break;

                case 16:
                    retval.content3_image = reader.ReadString();
                    break;

                case 17:
                    retval.content3_visualHeadUI = reader.ReadString();
                    break;
                // target_map_entity names the entity, and fields 19 to 21 give its x and y offsets
                // and zoom as floats. Any of them left out keeps its constructor value.
                case 18:
                    retval.target_map_entity = reader.ReadString();
                    break;

                case 19:
                    retval.target_offset_x = ReadFloat(reader);
                    break;

                case 20:
                    retval.target_offset_y = ReadFloat(reader);
                    break;

                case 21:
                    retval.target_offset_zoom = ReadFloat(reader);
                    break;

                default:
                    reader.SkipField();
                    break;
            }
        }

        return retval;
    }


    /// <summary>
    /// Reads a community link: a title key, an image name and a link URL, each a string. Field 261
    /// wraps the type's own members and is merged by recursion.
    /// </summary>
    private static ProtoCommunityLink ReadProtoCommunityLink(ProtoReader reader, ProtoCommunityLink retval = null)
    {
        if (retval == null)
        {
            retval = new ProtoCommunityLink();
        }


        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 261:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoCommunityLink(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                case 2:
                    retval.title_locKey = reader.ReadString();
                    break;

                case 3:
                    retval.image_name = reader.ReadString();
                    break;

                case 4:
                    retval.link_URL = reader.ReadString();
                    break;

                default:
                    reader.SkipField();
                    break;
            }
        }

        return retval;
    }


    /// <summary>
    /// Entry point for polymorphic leaderboards. Field 263, 264 or 270 marks a periodic, faux
    /// periodic or real leaderboard, and the matching reader builds a new object of that type, so
    /// the data decides the runtime type. Field 262 carries this base type's own members and is
    /// merged into the current instance. Example: a message with 264 {200:"a"} then 2:3600 returns
    /// a ProtoFauxPeriodicLeaderboard with potentialParticipantProtoIds ["a"] and durationSeconds
    /// 3600.
    /// </summary>
    private static ProtoAbstractLeaderboard ReadProtoAbstractLeaderboard(ProtoReader reader, ProtoAbstractLeaderboard retval = null)
    {
        if (retval == null)
        {
            retval = new ProtoAbstractLeaderboard();
        }


        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 263:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        // null is passed here, so the new object replaces retval. Only fields that
                        // come after this one in the outer message are applied to the new object;
                        // members set on the previous retval are not copied across.
                        retval = ReadProtoPeriodicLeaderboard(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                case 264:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoFauxPeriodicLeaderboard(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                case 270:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoRealLeaderboard(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                case 262:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoAbstractLeaderboard(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                // Fields 2 to 4 are the members shared by every leaderboard reader in this file.
                // The start timestamp uses ReadInt64, while the two second counts are 32-bit.
                case 2:
                    retval.durationSeconds = reader.ReadInt32();
                    break;

                case 3:
                    retval.startDateTimestamp = reader.ReadInt64();
                    break;

                case 4:
                    retval.updateFrequencySeconds = reader.ReadInt32();
                    break;

                default:
                    reader.SkipField();
                    break;
            }
        }

        return retval;
    }


    /// <summary>
    /// Reads a periodic leaderboard, which adds periodSeconds (field 100) to the base members. Like
    /// the abstract reader, it switches to a new faux (264) or real (270) instance. Field 263
    /// merges its own wrapper, and field 262 passes the instance to the abstract reader, whose
    /// result is cast back.
    /// </summary>
    private static ProtoPeriodicLeaderboard ReadProtoPeriodicLeaderboard(ProtoReader reader, ProtoPeriodicLeaderboard retval = null)
    {
        if (retval == null)
        {
            retval = new ProtoPeriodicLeaderboard();
        }


        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 264:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoFauxPeriodicLeaderboard(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                case 270:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoRealLeaderboard(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                case 263:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoPeriodicLeaderboard(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                case 262:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        // The cast to ProtoPeriodicLeaderboard throws InvalidCastException if the
                        // abstract reader returns an object that is not one.
                        retval = (ProtoPeriodicLeaderboard)ReadProtoAbstractLeaderboard(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                // The base members are also read directly here, so they are filled whether or not
                // they sit inside a 262 wrapper.
                case 2:
                    retval.durationSeconds = reader.ReadInt32();
                    break;

                case 3:
                    retval.startDateTimestamp = reader.ReadInt64();
                    break;

                case 4:
                    retval.updateFrequencySeconds = reader.ReadInt32();
                    break;

                case 100:
                    retval.periodSeconds = reader.ReadInt32();
                    break;

                default:
                    reader.SkipField();
                    break;
            }
        }

        return retval;
    }


    /// <summary>
    /// Reads a faux periodic leaderboard. Field 264 merges its own wrapper, and 263 and 262 hand
    /// this instance to the periodic and abstract readers and cast the result back. Fields 200 to
    /// 202 add participant ids, a curves prefab name and league ids. Each cast throws
    /// InvalidCastException if the base reader returns an object of another type.
    /// </summary>
    private static ProtoFauxPeriodicLeaderboard ReadProtoFauxPeriodicLeaderboard(ProtoReader reader, ProtoFauxPeriodicLeaderboard retval = null)
    {
        if (retval == null)
        {
            retval = new ProtoFauxPeriodicLeaderboard();
        }


        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 264:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoFauxPeriodicLeaderboard(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                case 263:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = (ProtoFauxPeriodicLeaderboard)ReadProtoPeriodicLeaderboard(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                case 262:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = (ProtoFauxPeriodicLeaderboard)ReadProtoAbstractLeaderboard(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                case 2:
                    retval.durationSeconds = reader.ReadInt32();
                    break;

                case 3:
                    retval.startDateTimestamp = reader.ReadInt64();
                    break;

                case 4:
                    retval.updateFrequencySeconds = reader.ReadInt32();
                    break;

                case 100:
                    retval.periodSeconds = reader.ReadInt32();
                    break;

                case 200:
                    {
                        // These are repeated strings, one ReadString per adjacent field-200
                        // header. leagueProtoIds in field 202 is gathered the same way.
                        List<string> unwrapped = new List<string>(0);
                        int targetField = reader.FieldNumber;
                        do
                        {
                            unwrapped.Add(reader.ReadString());
                        }
                        while (reader.TryReadFieldHeader(targetField));
                        
                        retval.potentialParticipantProtoIds = unwrapped.ToArray();
                        break;
                    }
                case 201:
                    retval.curvesPrefabName = reader.ReadString();
                    break;
                case 202:
                    {
                        List<string> unwrapped = new List<string>(0);
                        int targetField = reader.FieldNumber;
                        do
                        {
                            unwrapped.Add(reader.ReadString());
                        }
                        while (reader.TryReadFieldHeader(targetField));
                        
                        retval.leagueProtoIds = unwrapped.ToArray();
                        break;
                    }
                default:
                    reader.SkipField();
                    break;
            }
        }

        return retval;
    }


    /// <summary>
    /// Entry point for polymorphic leagues, using the same scheme as the leaderboard reader. Field
    /// 266 or 271 builds a new faux or real league that replaces retval, field 265 merges this
    /// type's own wrapper, and fields 2 and 4 are the members every league reader handles.
    /// </summary>
    private static ProtoLeague ReadProtoLeague(ProtoReader reader, ProtoLeague retval = null)
    {
        if (retval == null)
        {
            retval = new ProtoLeague();
        }


        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 266:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        // null is passed, so members set on retval before this field are not
                        // carried to the new league object.
                        retval = ReadProtoFauxLeague(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                case 271:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoRealLeague(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                case 265:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoLeague(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                case 2:
                    retval.numParticipants = reader.ReadInt32();
                    break;

                case 4:
                    retval.iconName = reader.ReadString();
                    break;

                default:
                    reader.SkipField();
                    break;
            }
        }

        return retval;
    }


    /// <summary>
    /// Reads a faux league. Field 266 merges its own wrapper, 265 routes through the league reader
    /// and casts back, and fields 100 to 102 add entry requirements, rank reward loot ids and
    /// weekly challenge tuning thresholds.
    /// </summary>
    private static ProtoFauxLeague ReadProtoFauxLeague(ProtoReader reader, ProtoFauxLeague retval = null)
    {
        if (retval == null)
        {
            retval = new ProtoFauxLeague();
        }


        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 266:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoFauxLeague(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                case 265:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = (ProtoFauxLeague)ReadProtoLeague(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                case 2:
                    retval.numParticipants = reader.ReadInt32();
                    break;

                case 4:
                    retval.iconName = reader.ReadString();
                    break;

                case 100:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        // The entry requirements are a nested expression. Passing null means each
                        // occurrence replaces the last.
                        retval.entryRequirements = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                case 101:
                    {
                        List<string> unwrapped = new List<string>(0);
                        int targetField = reader.FieldNumber;
                        do
                        {
                            unwrapped.Add(reader.ReadString());
                        }
                        while (reader.TryReadFieldHeader(targetField));
                        
                        retval.rankRewardLootIds = unwrapped.ToArray();
                        break;
                    }
                case 102:
                    {
                        // The thresholds reuse ReadProtoWeeklyChallengeEventV2Threshold, so the
                        // threshold format is shared with the weekly challenge event.
                        List<ProtoWeeklyChallengeEventV2Threshold> unwrapped = new List<ProtoWeeklyChallengeEventV2Threshold>(0);
                        int targetField = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            unwrapped.Add(ReadProtoWeeklyChallengeEventV2Threshold(reader, null));
                            ProtoReader.EndSubItem(token, reader);
                        }
                        while (reader.TryReadFieldHeader(targetField));
                        
                        retval.weeklychallengeTuningThreshholds = unwrapped.ToArray();
                        break;
                    }
                default:
                    reader.SkipField();
                    break;
            }
        }

        return retval;
    }


    /// <summary>
    /// Reads one faux leaderboard member: a portrait name, a name key, a score update interval in
    /// seconds and a curve id. Field 267 wraps the type's own members and is merged by recursion;
    /// the reader has no base-type case.
    /// </summary>
    private static ProtoFauxLeaderboardMember ReadProtoFauxLeaderboardMember(ProtoReader reader, ProtoFauxLeaderboardMember retval = null)
    {
        if (retval == null)
        {
            retval = new ProtoFauxLeaderboardMember();
        }


        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 267:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoFauxLeaderboardMember(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                case 2:
                    retval.portraitName = reader.ReadString();
                    break;

                case 3:
                    retval.nameLocKey = reader.ReadString();
                    break;

                case 4:
                    retval.scoreUpdateIntervalSeconds = reader.ReadInt32();
                    break;

                case 5:
                    retval.scoreUpdateCurveId = reader.ReadString();
                    break;

                default:
                    reader.SkipField();
                    break;
            }
        }

        return retval;
    }


    /// <summary>
    /// Reads a real leaderboard. It merges its own 270 wrapper and hands the instance to the
    /// periodic (263) and abstract (262) readers, casting the result back. The base and period
    /// members are also read directly, and fields 200 to 203 add a server key, league ids, a
    /// matchmaking score expression and a no-leagues id.
    /// </summary>
    private static ProtoRealLeaderboard ReadProtoRealLeaderboard(ProtoReader reader, ProtoRealLeaderboard retval = null)
    {
        if (retval == null)
        {
            retval = new ProtoRealLeaderboard();
        }


        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 270:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoRealLeaderboard(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                case 263:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        // The cast throws InvalidCastException if the periodic reader returns
                        // something other than a ProtoRealLeaderboard.
                        retval = (ProtoRealLeaderboard)ReadProtoPeriodicLeaderboard(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                case 262:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = (ProtoRealLeaderboard)ReadProtoAbstractLeaderboard(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                case 2:
                    retval.durationSeconds = reader.ReadInt32();
                    break;

                case 3:
                    retval.startDateTimestamp = reader.ReadInt64();
                    break;

                case 4:
                    retval.updateFrequencySeconds = reader.ReadInt32();
                    break;

                case 100:
                    retval.periodSeconds = reader.ReadInt32();
                    break;

                case 200:
                    retval.leaderboardServerKey = reader.ReadString();
                    break;

                case 201:
                    {
                        List<string> unwrapped = new List<string>(0);
                        int targetField = reader.FieldNumber;
                        do
                        {
                            unwrapped.Add(reader.ReadString());
                        }
                        while (reader.TryReadFieldHeader(targetField));
                        
                        retval.leagueProtoIds = unwrapped.ToArray();
                        break;
                    }
                case 202:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        // matchmakingScore is a nested expression read into a new object,
                        // replacing any earlier value.
                        retval.matchmakingScore = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                case 203:
                    retval.noLeaguesId = reader.ReadString();
                    break;

                default:
                    reader.SkipField();
                    break;
            }
        }

        return retval;
    }


    /// <summary>
    /// Reads a real league. Field 271 merges its own wrapper and 265 passes the instance to the
    /// league reader with a cast back. It adds a tier prefix, tier and reward lists, promote and
    /// demote ranks, icon, category, level and promote loot table id.
    /// </summary>
    private static ProtoRealLeague ReadProtoRealLeague(ProtoReader reader, ProtoRealLeague retval = null)
    {
        if (retval == null)
        {
            retval = new ProtoRealLeague();
        }


        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 271:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoRealLeague(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                case 265:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = (ProtoRealLeague)ReadProtoLeague(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                    }
                    break;

                case 2:
                    retval.numParticipants = reader.ReadInt32();
                    break;

                case 4:
                    retval.iconName = reader.ReadString();
                    break;

                case 100:
                    retval.tierPrefix = reader.ReadString();
                    break;

                case 101:
                    {
                        // Tiers and rewards (fields 101 and 102) are each nested messages gathered
                        // over adjacent headers. Field 103 has no case and is skipped.
                        List<ProtoRealLeagueTier> unwrapped = new List<ProtoRealLeagueTier>(0);
                        int targetField = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            unwrapped.Add(ReadProtoRealLeagueTier(reader, null));
                            ProtoReader.EndSubItem(token, reader);
                        }
                        while (reader.TryReadFieldHeader(targetField));
                        
                        retval.tiers = unwrapped.ToArray();
                        break;
                    }
                case 102:
                    {
                        List<ProtoRealLeagueReward> unwrapped = new List<ProtoRealLeagueReward>(0);
                        int targetField = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            unwrapped.Add(ReadProtoRealLeagueReward(reader, null));
                            ProtoReader.EndSubItem(token, reader);
                        }
                        while (reader.TryReadFieldHeader(targetField));
                        
                        retval.rewards = unwrapped.ToArray();
                        break;
                    }
                // The promote and demote ranks are stored as read; nothing here checks them
                // against numParticipants or against each other.
                case 104:
                    retval.promoteRank = reader.ReadInt32();
                    break;

                case 105:
                    retval.demoteRank = reader.ReadInt32();
                    break;

                case 107:
                    retval.leagueIcon = reader.ReadString();
                    break;

                case 108:
                    // The category is read by ReadLeagueCategory without a sub-item bracket, like
                    // the event state in the weekly challenge reader.
                    retval.leagueCategory = ReadLeagueCategory(reader);
                    break;

                case 109:
                    retval.leagueLevel = reader.ReadInt32();
                    break;

                case 110:
                    retval.promoteLootTableId = reader.ReadString();
                    break;

                default:
                    reader.SkipField();
                    break;
            }
        }

        return retval;
    }
}
