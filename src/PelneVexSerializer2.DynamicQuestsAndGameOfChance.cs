/*
 * Decodes protobuf wire data into configuration objects for weighted lists, game-of-chance
 * settings, event boards, hirable foragers, dynamic quests, experiments and reward reels, with one
 * static reader per type. Every reader takes an optional existing instance, fills it field by
 * field from a ProtoReader until the current message ends, and returns it, skipping field numbers
 * it has no case for. Nested messages are read by placing a call to another reader between
 * StartSubItem and EndSubItem, so readers compose downward, for example the quest-series reader
 * calling the quest, task-source and quantity-config readers. Several readers also treat one high
 * field number as a nested message that is merged back into the same instance by calling
 * themselves.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using ProtoBuf;
using ProtoBuf.Meta;

public partial class PelneVexSerializer2 : TypeModel
{
	/// <summary>
	/// Fills an entry of a weighted id list: field 1 is the id string, field 2 the weight read
	/// through ReadFloat, field 3 maxCount, and field 4 an expression carried as a nested message.
	/// Fields absent from the input keep whatever value the instance already had, so a passed-in
	/// retval is updated rather than reset.
	/// </summary>
	private static ProtoWeightedListOfProtoIds.Entry ReadProtoWeightedListOfProtoIds_Entry(ProtoReader reader, ProtoWeightedListOfProtoIds.Entry retval = null)
	{
		// The instance is created only when none is passed in, which lets a caller, or this method
		// itself, merge several encoded messages into one object.
		if (retval == null)
		{
			retval = new ProtoWeightedListOfProtoIds.Entry();
		}
		int num;
		// ReadFieldHeader returns 0 once the current message, or the enclosing sub-item's length,
		// is used up, and that ends the loop. A field number that appears twice is simply assigned
		// twice, so the last occurrence wins.
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
			case 1:
				retval.protoId = reader.ReadString();
				break;
			case 2:
				retval.weight = ReadFloat(reader);
				break;
			case 3:
				retval.maxCount = reader.ReadInt32();
				break;
			case 4:
			{
				// StartSubItem limits the reader to the nested message's bytes and EndSubItem with
				// the same token restores the outer limit. Without the bracket,
				// ReadProtoExpression's own header loop would run on into the rest of this entry's
				// fields instead of stopping at the expression's end.
				SubItemToken token4 = ProtoReader.StartSubItem(reader);
				retval.customExpression = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token4, reader);
				break;
			}
			default:
				// An unknown field is consumed according to its wire type, so input carrying
				// fields this reader has no case for still decodes the known ones.
				reader.SkipField();
				break;
			}
		}
		return retval;
	}

	/// <summary>
	/// Reads the game-of-chance settings: leaderboard search ranges, a string-keyed map of special
	/// items and a list of credit packages, each built by a collection helper.
	/// </summary>
	private static ProtoGameOfChanceGlobalSettings ReadProtoGameOfChanceGlobalSettings(ProtoReader reader, ProtoGameOfChanceGlobalSettings retval = null)
	{
		if (retval == null)
		{
			retval = new ProtoGameOfChanceGlobalSettings();
		}
		int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
			case 251:
			{
				SubItemToken token2 = ProtoReader.StartSubItem(reader);
				// Field 251 wraps further fields of this same type in a nested message. Recursing
				// with the current retval writes them onto the object already being built, so data
				// split between the outer and inner message ends up in one instance; the call
				// returns that same reference, so the assignment does not swap objects.
				retval = ReadProtoGameOfChanceGlobalSettings(reader, retval);
				ProtoReader.EndSubItem(token2, reader);
				break;
			}
			case 1:
				// Unlike the expression fields, the collection helpers are called here without a
				// StartSubItem/EndSubItem bracket, so any framing of the list or dictionary is
				// left to them. Each assignment replaces the collection held before, so a second
				// field 1 keeps only what its own helper call returned.
				retval.leaderboardSearchRanges = ReadList_ProtoGameOfChanceGlobalSettings_Range_(reader);
				break;
			case 2:
				retval.specialItems = ReadDictionary_System_String_ProtoGameOfChanceGlobalSettings_SpecialItem_(reader);
				break;
			case 3:
				retval.creditPackages = ReadList_ProtoGameOfChanceGlobalSettings_CreditPackage_(reader);
				break;
			default:
				reader.SkipField();
				break;
			}
		}
		return retval;
	}

	/// <summary>
	/// Reads a min/max pair of floats. Nothing here checks that min does not exceed max, the two
	/// may arrive in either order, and a bound left out of the input keeps its existing value.
	/// </summary>
	private static ProtoGameOfChanceGlobalSettings.Range ReadProtoGameOfChanceGlobalSettings_Range(ProtoReader reader, ProtoGameOfChanceGlobalSettings.Range retval = null)
	{
		if (retval == null)
		{
			retval = new ProtoGameOfChanceGlobalSettings.Range();
		}
		int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
			case 1:
				retval.min = ReadFloat(reader);
				break;
			case 2:
				retval.max = ReadFloat(reader);
				break;
			default:
				reader.SkipField();
				break;
			}
		}
		return retval;
	}

	/// <summary>
	/// Reads two integers for a special item, the minimum required amount and its leaderboard
	/// value. No name is read here; in the settings object these items are the values of the
	/// string-keyed specialItems dictionary.
	/// </summary>
	private static ProtoGameOfChanceGlobalSettings.SpecialItem ReadProtoGameOfChanceGlobalSettings_SpecialItem(ProtoReader reader, ProtoGameOfChanceGlobalSettings.SpecialItem retval = null)
	{
		if (retval == null)
		{
			retval = new ProtoGameOfChanceGlobalSettings.SpecialItem();
		}
		int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
			case 1:
				retval.minRequiredAmount = reader.ReadInt32();
				break;
			case 2:
				retval.leaderboardItemValue = reader.ReadInt32();
				break;
			default:
				reader.SkipField();
				break;
			}
		}
		return retval;
	}

	/// <summary>
	/// A credit package pairs a price map from string keys to integer amounts with the number of
	/// credits it grants. The price map is built by a dictionary helper and replaces any map
	/// already on the instance.
	/// </summary>
	private static ProtoGameOfChanceGlobalSettings.CreditPackage ReadProtoGameOfChanceGlobalSettings_CreditPackage(ProtoReader reader, ProtoGameOfChanceGlobalSettings.CreditPackage retval = null)
	{
		if (retval == null)
		{
			retval = new ProtoGameOfChanceGlobalSettings.CreditPackage();
		}
		int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
			case 1:
				retval.price = ReadDictionary_System_String_System_Int32_(reader);
				break;
			case 2:
				retval.creditAmount = reader.ReadInt32();
				break;
			default:
				reader.SkipField();
				break;
			}
		}
		return retval;
	}

	/// <summary>
	/// Reads an event-board entry: id and type, start and stop timestamps held as expressions, a
	/// session boost and quest id, milestone arrays, display keys and two requirement expressions.
	/// Field 1 has no case and goes to SkipField like any unknown field.
	/// </summary>
	private static ProtoEventBoardEvent ReadProtoEventBoardEvent(ProtoReader reader, ProtoEventBoardEvent retval = null)
	{
		if (retval == null)
		{
			retval = new ProtoEventBoardEvent();
		}
		int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
			case 252:
			{
				SubItemToken token16 = ProtoReader.StartSubItem(reader);
				// Same merge-into-self step as in the settings reader, here under field 252.
				retval = ReadProtoEventBoardEvent(reader, retval);
				ProtoReader.EndSubItem(token16, reader);
				break;
			}
			case 2:
				retval.eventID = reader.ReadInt32();
				break;
			case 3:
				retval.type = ReadEventBoardType(reader);
				break;
			case 4:
			{
				SubItemToken token17 = ProtoReader.StartSubItem(reader);
				retval.startTimestamp = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token17, reader);
				break;
			}
			case 5:
			{
				SubItemToken token18 = ProtoReader.StartSubItem(reader);
				retval.stopTimestamp = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token18, reader);
				break;
			}
			case 6:
				retval.sessionBoostId = reader.ReadString();
				break;
			case 7:
				retval.questId = reader.ReadString();
				break;
			case 8:
			{
				// A repeated value arrives as one header per element. The loop above has already
				// read the first element's header, so the do-while reads that value before
				// TryReadFieldHeader tests whether the next header has the same field number; it
				// consumes the header only on a match and leaves any other field for the outer
				// loop.
				List<int> list2 = new List<int>();
				int fieldNumber2 = reader.FieldNumber;
				do
				{
					list2.Add(reader.ReadInt32());
				}
				while (reader.TryReadFieldHeader(fieldNumber2));
				// Example: three consecutive field-8 values 100, 250 and 500 give milestones [100,
				// 250, 500]. If a field-9 string follows and then another field 8 carrying 750,
				// that later run builds a new list and milestones becomes [750], because the array
				// is replaced, not appended to.
				retval.milestones = list2.ToArray();
				break;
			}
			case 9:
			{
				List<string> list3 = new List<string>();
				int fieldNumber3 = reader.FieldNumber;
				do
				{
					list3.Add(reader.ReadString());
				}
				while (reader.TryReadFieldHeader(fieldNumber3));
				// Each of these string arrays is gathered from its own run of headers, so its
				// length comes only from the input and is not tied to the length of milestones.
				retval.milestoneLootTables = list3.ToArray();
				break;
			}
			case 10:
			{
				List<string> list4 = new List<string>();
				int fieldNumber4 = reader.FieldNumber;
				do
				{
					list4.Add(reader.ReadString());
				}
				while (reader.TryReadFieldHeader(fieldNumber4));
				retval.milestoneIncompleteIcons = list4.ToArray();
				break;
			}
			case 11:
			{
				List<string> list5 = new List<string>();
				int fieldNumber5 = reader.FieldNumber;
				do
				{
					list5.Add(reader.ReadString());
				}
				while (reader.TryReadFieldHeader(fieldNumber5));
				retval.milestoneIncompleteRewardId = list5.ToArray();
				break;
			}
			case 12:
				retval.descriptionTitleKey = reader.ReadString();
				break;
			case 13:
				retval.descriptionKey = reader.ReadString();
				break;
			case 14:
				retval.icon = reader.ReadString();
				break;
			case 15:
				retval.bonusIcon = reader.ReadString();
				break;
			case 16:
				retval.bonusQuantityKey = reader.ReadString();
				break;
			case 17:
				retval.bonusDescriptionKey = reader.ReadString();
				break;
			case 18:
			{
				SubItemToken token13 = ProtoReader.StartSubItem(reader);
				// Both requirement expressions use the same expression reader, each inside its own
				// sub-item bracket, so one of them can be present without the other.
				retval.activeRequirementsExpression = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token13, reader);
				break;
			}
			case 19:
			{
				SubItemToken token14 = ProtoReader.StartSubItem(reader);
				retval.wouldBeActiveRequirementsExpression = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token14, reader);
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
	/// Reads a hirable forager's settings: game-setting keys for hire options, trial durations and
	/// rehire discount, integer timings, a discount percentage and a level lock, localization keys,
	/// blacklisted parts and an array of integer ranges for loot options. Field 255 is the
	/// merge-into-self case; field 1 has no case.
	/// </summary>
	private static ProtoHirableForager ReadProtoHirableForager(ProtoReader reader, ProtoHirableForager retval = null)
	{
		if (retval == null)
		{
			retval = new ProtoHirableForager();
		}
		int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
			case 255:
			{
				SubItemToken token5 = ProtoReader.StartSubItem(reader);
				retval = ReadProtoHirableForager(reader, retval);
				ProtoReader.EndSubItem(token5, reader);
				break;
			}
			case 2:
				retval.hireOptionsGameSettingsKey = reader.ReadString();
				break;
			case 3:
				retval.trialDurationsGameSettingsKey = reader.ReadString();
				break;
			case 4:
				retval.rehireDiscountGameSettingsKey = reader.ReadString();
				break;
			case 5:
				retval.cooldownDuration = reader.ReadInt32();
				break;
			case 6:
				retval.lootPriceDiscountPct = reader.ReadInt32();
				break;
			case 7:
				retval.cooldown = reader.ReadInt32();
				break;
			case 8:
				retval.rehireDiscountDuration = reader.ReadInt32();
				break;
			case 9:
				retval.levelLock = reader.ReadInt32();
				break;
			case 10:
			{
				List<string> list = new List<string>();
				int fieldNumber = reader.FieldNumber;
				do
				{
					list.Add(reader.ReadString());
				}
				while (reader.TryReadFieldHeader(fieldNumber));
				retval.blacklistedParts = list.ToArray();
				break;
			}
			case 11:
				retval.levelLockedTitleKey = reader.ReadString();
				break;
			case 12:
				retval.levelLockedDescriptionKey = reader.ReadString();
				break;
			case 13:
				retval.levelLockedIconType = ReadGenericLockedPanel_IconType(reader);
				break;
			case 14:
				retval.hireNoneDescriptionKey = reader.ReadString();
				break;
			case 15:
				retval.trialHireDescriptionKey = reader.ReadString();
				break;
			case 16:
				retval.hireDescriptionKey = reader.ReadString();
				break;
			case 17:
				retval.rehireDiscountDescriptionKey = reader.ReadString();
				break;
			case 18:
				retval.searchDescriptionKey = reader.ReadString();
				break;
			case 19:
				retval.searchCompleteDescriptionKey = reader.ReadString();
				break;
			case 20:
				retval.cooldownDescriptionKey = reader.ReadString();
				break;
			case 21:
				retval.cooldownDoneLocalNotifKey = reader.ReadString();
				break;
			case 22:
			{
				List<Range<int>> list2 = new List<Range<int>>();
				int fieldNumber2 = reader.FieldNumber;
				do
				{
					// Each Range<int> element is its own nested message, so the bracket is opened
					// and closed per element inside the loop. TryReadFieldHeader then runs after
					// EndSubItem, outside the element's bounds, where the next element's header
					// sits.
					SubItemToken token6 = ProtoReader.StartSubItem(reader);
					list2.Add(ReadRange_System_Int32_(reader));
					ProtoReader.EndSubItem(token6, reader);
				}
				while (reader.TryReadFieldHeader(fieldNumber2));
				retval.lootOptions = list2.ToArray();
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
	/// Reads a quest series: its quest definitions, timing and priority values, setting ids,
	/// requirement and limit expressions, category lists, specific task sources, streak flag names,
	/// notification keys and a nested quantity config. Field 256 is the merge-into-self case.
	/// </summary>
	private static ProtoDynamicQuestSeries ReadProtoDynamicQuestSeries(ProtoReader reader, ProtoDynamicQuestSeries retval = null)
	{
		if (retval == null)
		{
			retval = new ProtoDynamicQuestSeries();
		}
		int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
			case 256:
			{
				SubItemToken token14 = ProtoReader.StartSubItem(reader);
				retval = ReadProtoDynamicQuestSeries(reader, retval);
				ProtoReader.EndSubItem(token14, reader);
				break;
			}
			case 2:
			{
				// Each quest definition is read into a fresh instance, since no retval is passed,
				// and only consecutive field-2 headers go into one array.
				List<ProtoDynamicQuest> list2 = new List<ProtoDynamicQuest>();
				int fieldNumber2 = reader.FieldNumber;
				do
				{
					SubItemToken token15 = ProtoReader.StartSubItem(reader);
					list2.Add(ReadProtoDynamicQuest(reader));
					ProtoReader.EndSubItem(token15, reader);
				}
				while (reader.TryReadFieldHeader(fieldNumber2));
				retval.questDefinitions = list2.ToArray();
				break;
			}
			case 3:
				retval.activeSeconds = reader.ReadInt32();
				break;
			case 4:
				retval.questLogPriority = reader.ReadInt32();
				break;
			case 5:
				retval.questHistoryFilterSettingId = reader.ReadString();
				break;
			case 6:
				retval.questTaskHistoryFilterSettingId = reader.ReadString();
				break;
			case 7:
				retval.recentContentLevelRangeSettingId = reader.ReadString();
				break;
			case 8:
			{
				SubItemToken token11 = ProtoReader.StartSubItem(reader);
				retval.requirementExpression = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token11, reader);
				break;
			}
			case 9:
			{
				SubItemToken token12 = ProtoReader.StartSubItem(reader);
				retval.maxNumQuestsExpression = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token12, reader);
				break;
			}
			case 10:
			{
				List<string> list3 = new List<string>();
				int fieldNumber3 = reader.FieldNumber;
				do
				{
					list3.Add(reader.ReadString());
				}
				while (reader.TryReadFieldHeader(fieldNumber3));
				retval.guaranteeAtLeastOneTaskFromTheseCategories = list3.ToArray();
				break;
			}
			case 11:
			{
				List<ProtoDynamicQuestTaskSource> list4 = new List<ProtoDynamicQuestTaskSource>();
				int fieldNumber4 = reader.FieldNumber;
				do
				{
					SubItemToken token13 = ProtoReader.StartSubItem(reader);
					list4.Add(ReadProtoDynamicQuestTaskSource(reader));
					ProtoReader.EndSubItem(token13, reader);
				}
				while (reader.TryReadFieldHeader(fieldNumber4));
				retval.specificTaskSources = list4.ToArray();
				break;
			}
			// There is no case 12, so such a field is skipped by the default branch.
			case 13:
				retval.longestWinStreakFlagName = reader.ReadString();
				break;
			case 14:
				retval.winStreakFlagName = reader.ReadString();
				break;
			case 15:
				retval.loseStreakFlagName = reader.ReadString();
				break;
			case 16:
				retval.dynamicTuningPrefix = reader.ReadString();
				break;
			case 17:
				retval.notifLocKey = reader.ReadString();
				break;
			case 18:
			{
				SubItemToken token9 = ProtoReader.StartSubItem(reader);
				retval.maxTimeSecondsExpression = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token9, reader);
				break;
			}
			case 19:
			{
				SubItemToken token10 = ProtoReader.StartSubItem(reader);
				retval.targetNumSessionsExpression = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token10, reader);
				break;
			}
			case 20:
				// useAllTasks and defaultTaskWeight are plain scalars; when absent from the input
				// they keep the instance's existing values.
				retval.useAllTasks = reader.ReadBoolean();
				break;
			case 21:
				retval.defaultTaskWeight = reader.ReadInt32();
				break;
			case 22:
			{
				List<string> list = new List<string>();
				int fieldNumber = reader.FieldNumber;
				do
				{
					list.Add(reader.ReadString());
				}
				while (reader.TryReadFieldHeader(fieldNumber));
				retval.excludeCategories = list.ToArray();
				break;
			}
			case 23:
				retval.almostDoneNotifLocKey = reader.ReadString();
				break;
			case 24:
				retval.almostDoneNotifSeconds = reader.ReadInt32();
				break;
			case 25:
			{
				SubItemToken token6 = ProtoReader.StartSubItem(reader);
				// The quantity config is a nested message read into a new ProtoDQQuantityConfig,
				// replacing any config already on the series.
				retval.dqTaskQuantityConfig = ReadProtoDQQuantityConfig(reader);
				ProtoReader.EndSubItem(token6, reader);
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
	/// Reads the quantity tuning for a quest series: a crop-task cap expression plus five floats
	/// for base, low and high ruin add chances and low and high ruin add seconds. Each float is
	/// stored as read, with no range checks here.
	/// </summary>
	private static ProtoDQQuantityConfig ReadProtoDQQuantityConfig(ProtoReader reader, ProtoDQQuantityConfig retval = null)
	{
		if (retval == null)
		{
			retval = new ProtoDQQuantityConfig();
		}
		int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
			case 1:
			{
				SubItemToken token6 = ProtoReader.StartSubItem(reader);
				retval.cropTaskCapExpression = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token6, reader);
				break;
			}
			case 2:
				retval.baseRuinAddChance = ReadFloat(reader);
				break;
			case 3:
				retval.lowRuinAddChance = ReadFloat(reader);
				break;
			case 4:
				retval.highRuinAddChance = ReadFloat(reader);
				break;
			case 5:
				retval.lowRuinAddSeconds = ReadFloat(reader);
				break;
			case 6:
				retval.highRuinAddSeconds = ReadFloat(reader);
				break;
			default:
				reader.SkipField();
				break;
			}
		}
		return retval;
	}

	/// <summary>
	/// Reads one quest definition. The four filters share one type and reader and differ only by
	/// field numbers 6 to 9, each bracketed as a nested message. There is no merge-into-self field,
	/// so every number without a case is skipped.
	/// </summary>
	private static ProtoDynamicQuest ReadProtoDynamicQuest(ProtoReader reader, ProtoDynamicQuest retval = null)
	{
		if (retval == null)
		{
			retval = new ProtoDynamicQuest();
		}
		int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
			case 1:
				retval.questId = reader.ReadString();
				break;
			case 2:
				retval.giverName = reader.ReadString();
				break;
			case 3:
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.filterExpression = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 4:
				retval.rewardLootTableId = reader.ReadString();
				break;
			case 5:
				retval.mustMatchAll = reader.ReadBoolean();
				break;
			case 6:
			{
				SubItemToken token2 = ProtoReader.StartSubItem(reader);
				retval.typeFilter = ReadProtoDynamicQuestFilter(reader);
				ProtoReader.EndSubItem(token2, reader);
				break;
			}
			case 7:
			{
				SubItemToken token3 = ProtoReader.StartSubItem(reader);
				retval.paramFilter = ReadProtoDynamicQuestFilter(reader);
				ProtoReader.EndSubItem(token3, reader);
				break;
			}
			case 8:
			{
				SubItemToken token4 = ProtoReader.StartSubItem(reader);
				retval.categoryFilter = ReadProtoDynamicQuestFilter(reader);
				ProtoReader.EndSubItem(token4, reader);
				break;
			}
			case 9:
			{
				SubItemToken token5 = ProtoReader.StartSubItem(reader);
				retval.idFilter = ReadProtoDynamicQuestFilter(reader);
				ProtoReader.EndSubItem(token5, reader);
				break;
			}
			case 10:
				retval.rewardIconOverride = reader.ReadString();
				break;
			case 11:
				retval.rewardTextOverride = reader.ReadString();
				break;
			case 12:
				retval.progressDialog = reader.ReadString();
				break;
			case 13:
				retval.completeDialog = reader.ReadString();
				break;
			case 14:
				retval.giverProgressAnimation = reader.ReadString();
				break;
			case 15:
				retval.giverCompletionAnimation = reader.ReadString();
				break;
			case 16:
				retval.rewardIsLootTable = reader.ReadBoolean();
				break;
			default:
				reader.SkipField();
				break;
			}
		}
		return retval;
	}

	/// <summary>
	/// Reads a quest filter: its filter type, then filterParams and paramFrequencies as two
	/// separate repeated fields. Their element counts come from the input alone; this reader does
	/// not pair or compare them.
	/// </summary>
	private static ProtoDynamicQuestFilter ReadProtoDynamicQuestFilter(ProtoReader reader, ProtoDynamicQuestFilter retval = null)
	{
		if (retval == null)
		{
			retval = new ProtoDynamicQuestFilter();
		}
		int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
			case 1:
				retval.filterType = ReadQuestFictionFilterType(reader);
				break;
			case 2:
			{
				List<string> list = new List<string>();
				int fieldNumber = reader.FieldNumber;
				do
				{
					list.Add(reader.ReadString());
				}
				while (reader.TryReadFieldHeader(fieldNumber));
				retval.filterParams = list.ToArray();
				break;
			}
			case 3:
			{
				List<int> list2 = new List<int>();
				int fieldNumber2 = reader.FieldNumber;
				do
				{
					list2.Add(reader.ReadInt32());
				}
				while (reader.TryReadFieldHeader(fieldNumber2));
				retval.paramFrequencies = list2.ToArray();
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
	/// A task source is a task id and an integer weight, unlike the float weight read for a
	/// weighted-list entry.
	/// </summary>
	private static ProtoDynamicQuestTaskSource ReadProtoDynamicQuestTaskSource(ProtoReader reader, ProtoDynamicQuestTaskSource retval = null)
	{
		if (retval == null)
		{
			retval = new ProtoDynamicQuestTaskSource();
		}
		int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
			case 1:
				retval.taskId = reader.ReadString();
				break;
			case 2:
				retval.weight = reader.ReadInt32();
				break;
			default:
				reader.SkipField();
				break;
			}
		}
		return retval;
	}

	/// <summary>
	/// Reads a quest task template: categories, type and subtype, icon, how a parameter is chosen,
	/// fixed params and a list of possible params, localization settings, several amount, price and
	/// timing expressions, exclusive categories and task ids, and a filter expression. Field 257 is
	/// the merge-into-self case; field 1 has no case.
	/// </summary>
	private static ProtoDynamicQuestTask ReadProtoDynamicQuestTask(ProtoReader reader, ProtoDynamicQuestTask retval = null)
	{
		if (retval == null)
		{
			retval = new ProtoDynamicQuestTask();
		}
		int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
			case 257:
			{
				SubItemToken token6 = ProtoReader.StartSubItem(reader);
				retval = ReadProtoDynamicQuestTask(reader, retval);
				ProtoReader.EndSubItem(token6, reader);
				break;
			}
			case 2:
			{
				List<string> list = new List<string>();
				int fieldNumber = reader.FieldNumber;
				do
				{
					list.Add(reader.ReadString());
				}
				while (reader.TryReadFieldHeader(fieldNumber));
				retval.categories = list.ToArray();
				break;
			}
			case 3:
				retval.type = ReadQuestTaskType(reader);
				break;
			case 4:
				retval.subType = reader.ReadString();
				break;
			case 5:
				retval.genericIcon = reader.ReadString();
				break;
			case 6:
				retval.paramChoiceTarget = ReadParamChoiceTarget(reader);
				break;
			case 7:
				retval.paramChoiceType = ReadParamChoiceType(reader);
				break;
			case 8:
				retval.param = reader.ReadString();
				break;
			case 9:
				retval.param2 = reader.ReadString();
				break;
			case 10:
			{
				List<ProtoDynamicQuestTaskParam> list2 = new List<ProtoDynamicQuestTaskParam>();
				int fieldNumber2 = reader.FieldNumber;
				do
				{
					SubItemToken token7 = ProtoReader.StartSubItem(reader);
					// Each possible param is read into a fresh instance inside its own sub-item
					// bracket.
					list2.Add(ReadProtoDynamicQuestTaskParam(reader));
					ProtoReader.EndSubItem(token7, reader);
				}
				while (reader.TryReadFieldHeader(fieldNumber2));
				retval.possibleParams = list2.ToArray();
				break;
			}
			case 11:
				retval.locKey = reader.ReadString();
				break;
			case 12:
				retval.paramLocClass = ReadParamLocClass(reader);
				break;
			case 13:
				retval.param2LocClass = ReadParamLocClass(reader);
				break;
			case 14:
			{
				SubItemToken token5 = ProtoReader.StartSubItem(reader);
				retval.amountBaseExpression = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token5, reader);
				break;
			}
			case 15:
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				// Hard and soft skip prices are held as expressions, not numbers, so their values
				// are decided wherever those expressions are evaluated.
				retval.hardSkipPrice = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 16:
			{
				SubItemToken token2 = ProtoReader.StartSubItem(reader);
				retval.softSkipPrice = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token2, reader);
				break;
			}
			case 17:
			{
				SubItemToken token3 = ProtoReader.StartSubItem(reader);
				retval.rewardValueMultiplier = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token3, reader);
				break;
			}
			case 18:
			{
				SubItemToken token19 = ProtoReader.StartSubItem(reader);
				retval.timePerUnitExpression = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token19, reader);
				break;
			}
			case 19:
			{
				SubItemToken token22 = ProtoReader.StartSubItem(reader);
				retval.amountMultiplierExpression = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token22, reader);
				break;
			}
			case 20:
			{
				SubItemToken token23 = ProtoReader.StartSubItem(reader);
				retval.amountCapExpression = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token23, reader);
				break;
			}
			case 21:
			{
				List<string> list3 = new List<string>();
				int fieldNumber3 = reader.FieldNumber;
				do
				{
					list3.Add(reader.ReadString());
				}
				while (reader.TryReadFieldHeader(fieldNumber3));
				retval.xorCategories = list3.ToArray();
				break;
			}
			case 22:
			{
				List<string> list4 = new List<string>();
				int fieldNumber4 = reader.FieldNumber;
				do
				{
					list4.Add(reader.ReadString());
				}
				while (reader.TryReadFieldHeader(fieldNumber4));
				retval.xorTaskIds = list4.ToArray();
				break;
			}
			case 23:
			{
				SubItemToken token4 = ProtoReader.StartSubItem(reader);
				retval.filterExpression = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token4, reader);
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
	/// A task param is a param string plus optional filter and weight expressions; an expression
	/// absent from the input keeps the instance's existing value.
	/// </summary>
	private static ProtoDynamicQuestTaskParam ReadProtoDynamicQuestTaskParam(ProtoReader reader, ProtoDynamicQuestTaskParam retval = null)
	{
		if (retval == null)
		{
			retval = new ProtoDynamicQuestTaskParam();
		}
		int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
			case 1:
				retval.param = reader.ReadString();
				break;
			case 2:
			{
				SubItemToken token2 = ProtoReader.StartSubItem(reader);
				retval.filterExpression = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token2, reader);
				break;
			}
			case 3:
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.weightExpression = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token, reader);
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
	/// Reads an experiment definition: default value, variants and variables each as one string, a
	/// list of value validators and a guild flag. Field 131 is the merge-into-self case; field 1
	/// has no case.
	/// </summary>
	private static ProtoEosExperiment ReadProtoEosExperiment(ProtoReader reader, ProtoEosExperiment retval = null)
	{
		if (retval == null)
		{
			retval = new ProtoEosExperiment();
		}
		int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
			case 131:
			{
				SubItemToken token2 = ProtoReader.StartSubItem(reader);
				retval = ReadProtoEosExperiment(reader, retval);
				ProtoReader.EndSubItem(token2, reader);
				break;
			}
			case 2:
				retval.defaultValue = reader.ReadString();
				break;
			case 3:
				retval.variants = reader.ReadString();
				break;
			case 4:
				retval.variables = reader.ReadString();
				break;
			case 5:
			{
				List<ProtoEosExperiment.ValueValidator> list2 = new List<ProtoEosExperiment.ValueValidator>();
				int fieldNumber2 = reader.FieldNumber;
				do
				{
					SubItemToken token3 = ProtoReader.StartSubItem(reader);
					// Each validator is a fresh instance in its own bracket, and only consecutive
					// field-5 headers form one array.
					list2.Add(ReadProtoEosExperiment_ValueValidator(reader));
					ProtoReader.EndSubItem(token3, reader);
				}
				while (reader.TryReadFieldHeader(fieldNumber2));
				retval.validators = list2.ToArray();
				break;
			}
			case 6:
				retval.isGuild = reader.ReadBoolean();
				break;
			default:
				reader.SkipField();
				break;
			}
		}
		return retval;
	}

	/// <summary>
	/// A validator carries its own variants and variables strings and an expression held as a
	/// nested message.
	/// </summary>
	private static ProtoEosExperiment.ValueValidator ReadProtoEosExperiment_ValueValidator(ProtoReader reader, ProtoEosExperiment.ValueValidator retval = null)
	{
		if (retval == null)
		{
			retval = new ProtoEosExperiment.ValueValidator();
		}
		int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
			case 1:
				retval.variants = reader.ReadString();
				break;
			case 2:
				retval.variables = reader.ReadString();
				break;
			case 3:
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.validator = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token, reader);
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
	/// Reads a reward reel's flat fields: loot and teaser table ids, spin and respin cost item and
	/// amount, a free-spin item, a minimum teaser count and a first teaser item. No field here is a
	/// nested message, so there are no sub-item brackets and no recursion.
	/// </summary>
	private static ProtoRewardReel ReadProtoRewardReel(ProtoReader reader, ProtoRewardReel retval = null)
	{
		if (retval == null)
		{
			retval = new ProtoRewardReel();
		}
		int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
			case 1:
				retval.lootTableId = reader.ReadString();
				break;
			case 2:
				retval.spinCostItem = reader.ReadString();
				break;
			case 3:
				retval.spinCostAmount = reader.ReadInt32();
				break;
			case 4:
				retval.respinCostItem = reader.ReadString();
				break;
			case 5:
				retval.respinCostAmount = reader.ReadInt32();
				break;
			case 6:
				retval.freeSpinItem = reader.ReadString();
				break;
			case 7:
				retval.teaserLootTableId = reader.ReadString();
				break;
			case 8:
				retval.minTeaserCount = reader.ReadInt32();
				break;
			case 9:
				retval.firstTeaserItemId = reader.ReadString();
				break;
			default:
				reader.SkipField();
				break;
			}
		}
		return retval;
	}
}
