/*
 * Decodes protobuf-net wire data into social-feed packages, loot table changes and timed event
 * definitions, including the coop and crafting event subtypes. Every reader follows one pattern.
 * It reads field headers until the reader returns 0 at the end of the current message, dispatches
 * on the field number, and skips anything it does not handle. Nested messages are bracketed by
 * StartSubItem and EndSubItem. Repeated fields are gathered from consecutive entries with the same
 * number into arrays. For event data, a subtype field makes ReadProtoEventV2 swap in a derived
 * object, and the derived readers call back into it for field 237, so base and subtype fields end
 * up on one instance.
 */
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;

public partial class PelneVexSerializer2 : TypeModel {

/// <summary>
/// Fills retval when one is passed, otherwise a new package; fields absent from the input keep
/// whatever the object already held. The loop ends when ReadFieldHeader returns 0, which
/// protobuf-net does at the end of the current sub-item or of the stream.
/// </summary>
static ProtoTwitterPackage ReadProtoTwitterPackage(ProtoReader reader, ProtoTwitterPackage retval = null) {
	if(retval == null) retval = new ProtoTwitterPackage();
	int field;
	while((field = reader.ReadFieldHeader()) > 0) {
		switch(field) {
			// Field 235 wraps a nested message whose fields are read back into this same object by
			// the recursive call, so its values merge with, and can overwrite, those read at this
			// level.
			case 235: {
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval = ReadProtoTwitterPackage(reader, retval);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 2: {
				List<ProtoTwitterTweet> list = new List<ProtoTwitterTweet>(0);
				// Remembers the number so the do/while keeps consuming entries only while the next
				// header repeats it; each entry is its own length-delimited sub-message.
				int fieldNumber = reader.FieldNumber;
				do {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					// Passing null makes each element a fresh object, so list entries never share
					// state.
					list.Add(ReadProtoTwitterTweet(reader, null));
					ProtoReader.EndSubItem(token, reader);
				} while(reader.TryReadFieldHeader(fieldNumber));
				// The array replaces any earlier one, so only the latest consecutive run of field
				// 2 survives: for headers 2, 2, 7, 2 the first pair is built, then the lone last
				// entry replaces it and tweets ends with one element.
				retval.tweets = list.ToArray();
				break;
			}
			case 6: {
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.requirements = ReadProtoExpression(reader, null);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 7: retval.cogs = reader.ReadString(); break;
			case 8: retval.experimentVariant = reader.ReadInt32(); break;
			// Unknown field numbers are skipped rather than rejected, so data carrying extra
			// fields still decodes.
			default: reader.SkipField(); break;
		}
	}
	return retval;
}
/// <summary>
/// Flat message of three strings with no nested parts; if a field appears twice, the later value
/// wins.
/// </summary>
static ProtoTwitterTweet ReadProtoTwitterTweet(ProtoReader reader, ProtoTwitterTweet retval = null) {
	if(retval == null) retval = new ProtoTwitterTweet();
	int field;
	while((field = reader.ReadFieldHeader()) > 0) {
		switch(field) {
			case 1: retval.message = reader.ReadString(); break;
			case 2: retval.url = reader.ReadString(); break;
			case 3: retval.icon = reader.ReadString(); break;
			default: reader.SkipField(); break;
		}
	}
	return retval;
}
/// <summary>
/// Same layout as the package reader: field 236 merges a nested copy into this object, and fields 2
/// to 4 each build a typed array from their consecutive run of entries.
/// </summary>
static ProtoLootTableChanges ReadProtoLootTableChanges(ProtoReader reader, ProtoLootTableChanges retval = null) {
	if(retval == null) retval = new ProtoLootTableChanges();
	int field;
	while((field = reader.ReadFieldHeader()) > 0) {
		switch(field) {
			case 236: {
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval = ReadProtoLootTableChanges(reader, retval);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 2: {
				List<ProtoFixedLootInfo> list = new List<ProtoFixedLootInfo>(0);
				int fieldNumber = reader.FieldNumber;
				do {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					list.Add(ReadProtoFixedLootInfo(reader, null));
					ProtoReader.EndSubItem(token, reader);
				} while(reader.TryReadFieldHeader(fieldNumber));
				retval.fixedDrops = list.ToArray();
				break;
			}
			case 3: {
				List<ProtoRandomLootInfo> list = new List<ProtoRandomLootInfo>(0);
				int fieldNumber = reader.FieldNumber;
				do {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					list.Add(ReadProtoRandomLootInfo(reader, null));
					ProtoReader.EndSubItem(token, reader);
				} while(reader.TryReadFieldHeader(fieldNumber));
				retval.randomDrops = list.ToArray();
				break;
			}
			case 4: {
				List<ProtoHeroLootInfo> list = new List<ProtoHeroLootInfo>(0);
				int fieldNumber = reader.FieldNumber;
				do {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					list.Add(ReadProtoHeroLootInfo(reader, null));
					ProtoReader.EndSubItem(token, reader);
				} while(reader.TryReadFieldHeader(fieldNumber));
				retval.heroDrops = list.ToArray();
				break;
			}
			case 5: retval.tableName = reader.ReadString(); break;
			default: reader.SkipField(); break;
		}
	}
	return retval;
}
/// <summary>
/// Reads an event definition whose concrete type is decided by the data. Fields 238, 239, 240, 246
/// and 258 each replace retval with a derived object built from the nested message. Base fields
/// that follow are stored on that derived object, while base fields read before the subtype field
/// stay on the replaced instance. The caller gets a derived type only if one of those fields
/// appears.
/// </summary>
static ProtoEventV2 ReadProtoEventV2(ProtoReader reader, ProtoEventV2 retval = null) {
	if(retval == null) retval = new ProtoEventV2();
	int field;
	while((field = reader.ReadFieldHeader()) > 0) {
		switch(field) {
			case 238: {
				SubItemToken token = ProtoReader.StartSubItem(reader);
				// Null is passed, so the coop reader builds its own ProtoCoopEventV2 starting
				// empty; the result becomes retval for every later field in this loop.
				retval = ReadProtoCoopEventV2(reader, null);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 239: {
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval = ReadProtoCraftingEventV2(reader, null);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 240: {
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval = ReadProtoLeaderboardEventV2(reader, null);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 246: {
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval = ReadProtoConnect4EventV2(reader, null);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 258: {
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval = ReadProtoWeeklyChallengeEventV2(reader, null);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			// Field 237 holds base fields nested one level deeper; they are read into the current
			// retval, which may already be a derived object, and the same instance comes back
			// unless the nested data holds a subtype field.
			case 237: {
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval = ReadProtoEventV2(reader, retval);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			// The state is read straight from the current field with no sub-item bracket, unlike
			// the expression fields below, which are nested messages.
			case 2: retval.state = ReadProtoEventV2State(reader); break;
			case 3: {
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.startTimestamp = ReadProtoExpression(reader, null);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 4: {
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.endTimestamp = ReadProtoExpression(reader, null);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 5: {
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.requirements = ReadProtoExpression(reader, null);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 6: retval.levelUnlock = reader.ReadInt32(); break;
			// Gem tabs, bonus quests and temp buildings each collect a consecutive run into an
			// array that replaces any earlier array for the same field.
			case 7: {
				List<ProtoEventV2GemTab> list = new List<ProtoEventV2GemTab>(0);
				int fieldNumber = reader.FieldNumber;
				do {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					list.Add(ReadProtoEventV2GemTab(reader, null));
					ProtoReader.EndSubItem(token, reader);
				} while(reader.TryReadFieldHeader(fieldNumber));
				retval.gemTabs = list.ToArray();
				break;
			}
			case 8: retval.introFTUEQuestId = reader.ReadString(); break;
			case 9: retval.endFTUEQuestId = reader.ReadString(); break;
			case 10: {
				List<ProtoEventV2BonusQuest> list = new List<ProtoEventV2BonusQuest>(0);
				int fieldNumber = reader.FieldNumber;
				do {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					list.Add(ReadProtoEventV2BonusQuest(reader, null));
					ProtoReader.EndSubItem(token, reader);
				} while(reader.TryReadFieldHeader(fieldNumber));
				retval.bonusQuests = list.ToArray();
				break;
			}
			case 11: retval.experiment = reader.ReadString(); break;
			case 12: {
				List<ProtoEventV2TempBuilding> list = new List<ProtoEventV2TempBuilding>(0);
				int fieldNumber = reader.FieldNumber;
				do {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					list.Add(ReadProtoEventV2TempBuilding(reader, null));
					ProtoReader.EndSubItem(token, reader);
				} while(reader.TryReadFieldHeader(fieldNumber));
				retval.tempBuildings = list.ToArray();
				break;
			}
			// Fields 100 to 104 are plain strings numbered apart from the core event fields; the
			// derived readers handle the same numbers.
			case 100: retval.GemDialog = reader.ReadString(); break;
			case 101: retval.RewardDialog = reader.ReadString(); break;
			case 102: retval.CleanupDialog = reader.ReadString(); break;
			case 103: retval.BonusRewardDialog = reader.ReadString(); break;
			case 104: retval.BonusQuestProgressPanel = reader.ReadString(); break;
			default: reader.SkipField(); break;
		}
	}
	return retval;
}
/// <summary>
/// A questType or autoGrantReward missing from the input keeps the value the new object was
/// constructed with.
/// </summary>
static ProtoEventV2BonusQuest ReadProtoEventV2BonusQuest(ProtoReader reader, ProtoEventV2BonusQuest retval = null) {
	if(retval == null) retval = new ProtoEventV2BonusQuest();
	int field;
	while((field = reader.ReadFieldHeader()) > 0) {
		switch(field) {
			case 1: retval.questId = reader.ReadString(); break;
			case 2: retval.lootTableId = reader.ReadString(); break;
			case 3: retval.autoGrantReward = reader.ReadBoolean(); break;
			case 4: retval.questType = reader.ReadInt32(); break;
			default: reader.SkipField(); break;
		}
	}
	return retval;
}
/// <summary>
/// Three strings plus an optional unlock condition, which field 4 carries as a nested expression
/// message.
/// </summary>
static ProtoEventV2GemTab ReadProtoEventV2GemTab(ProtoReader reader, ProtoEventV2GemTab retval = null) {
	if(retval == null) retval = new ProtoEventV2GemTab();
	int field;
	while((field = reader.ReadFieldHeader()) > 0) {
		switch(field) {
			case 1: retval.name = reader.ReadString(); break;
			case 2: retval.icon = reader.ReadString(); break;
			case 3: retval.prefab = reader.ReadString(); break;
			case 4: {
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.unlockExpression = ReadProtoExpression(reader, null);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			default: reader.SkipField(); break;
		}
	}
	return retval;
}
/// <summary>
/// Handles only field 1; every other field is skipped, so a single if/else does the job of a
/// switch.
/// </summary>
static ProtoEventV2TempBuilding ReadProtoEventV2TempBuilding(ProtoReader reader, ProtoEventV2TempBuilding retval = null) {
	if(retval == null) retval = new ProtoEventV2TempBuilding();
	int field;
	while((field = reader.ReadFieldHeader()) > 0) {
		if(field == 1) retval.name = reader.ReadString();
		else reader.SkipField();
	}
	return retval;
}
/// <summary>
/// Reads a coop event. Fields 2 to 12 and 100 to 104 repeat the base layout of ReadProtoEventV2, so
/// base fields stored directly in this message land on the same object; any change to base field
/// numbers has to be made in both places. Fields from 1000 up hold the coop-only data.
/// </summary>
static ProtoCoopEventV2 ReadProtoCoopEventV2(ProtoReader reader, ProtoCoopEventV2 retval = null) {
	if(retval == null) retval = new ProtoCoopEventV2();
	int field;
	while((field = reader.ReadFieldHeader()) > 0) {
		switch(field) {
			// A nested 238 message merges into this same object through recursion.
			case 238: {
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval = ReadProtoCoopEventV2(reader, retval);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 237: {
				SubItemToken token = ProtoReader.StartSubItem(reader);
				// ReadProtoEventV2 returns the object it was given unless the nested data has its
				// own subtype field. If the nested data carries 239, for example, it returns a
				// crafting event, and this cast throws InvalidCastException.
				retval = (ProtoCoopEventV2)ReadProtoEventV2(reader, retval);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 2: retval.state = ReadProtoEventV2State(reader); break;
			case 3: {
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.startTimestamp = ReadProtoExpression(reader, null);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 4: {
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.endTimestamp = ReadProtoExpression(reader, null);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 5: {
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.requirements = ReadProtoExpression(reader, null);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 6: retval.levelUnlock = reader.ReadInt32(); break;
			case 7: {
				List<ProtoEventV2GemTab> list = new List<ProtoEventV2GemTab>(0);
				int fieldNumber = reader.FieldNumber;
				do {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					list.Add(ReadProtoEventV2GemTab(reader, null));
					ProtoReader.EndSubItem(token, reader);
				} while(reader.TryReadFieldHeader(fieldNumber));
				retval.gemTabs = list.ToArray();
				break;
			}
			case 8: retval.introFTUEQuestId = reader.ReadString(); break;
			case 9: retval.endFTUEQuestId = reader.ReadString(); break;
			case 10: {
				List<ProtoEventV2BonusQuest> list = new List<ProtoEventV2BonusQuest>(0);
				int fieldNumber = reader.FieldNumber;
				do {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					list.Add(ReadProtoEventV2BonusQuest(reader, null));
					ProtoReader.EndSubItem(token, reader);
				} while(reader.TryReadFieldHeader(fieldNumber));
				retval.bonusQuests = list.ToArray();
				break;
			}
			case 11: retval.experiment = reader.ReadString(); break;
			case 12: {
				List<ProtoEventV2TempBuilding> list = new List<ProtoEventV2TempBuilding>(0);
				int fieldNumber = reader.FieldNumber;
				do {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					list.Add(ReadProtoEventV2TempBuilding(reader, null));
					ProtoReader.EndSubItem(token, reader);
				} while(reader.TryReadFieldHeader(fieldNumber));
				retval.tempBuildings = list.ToArray();
				break;
			}
			case 100: retval.GemDialog = reader.ReadString(); break;
			case 101: retval.RewardDialog = reader.ReadString(); break;
			case 102: retval.CleanupDialog = reader.ReadString(); break;
			case 103: retval.BonusRewardDialog = reader.ReadString(); break;
			case 104: retval.BonusQuestProgressPanel = reader.ReadString(); break;
			// Challenges and themes come from separate runs of fields 1000 and 1001; each array is
			// rebuilt from scratch, so two separate runs of field 1000 leave only the second.
			case 1000: {
				List<ProtoCoopChallenge> list = new List<ProtoCoopChallenge>(0);
				int fieldNumber = reader.FieldNumber;
				do {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					list.Add(ReadProtoCoopChallenge(reader, null));
					ProtoReader.EndSubItem(token, reader);
				} while(reader.TryReadFieldHeader(fieldNumber));
				retval.challenges = list.ToArray();
				break;
			}
			case 1001: {
				List<ProtoCoopChallengeTheme> list = new List<ProtoCoopChallengeTheme>(0);
				int fieldNumber = reader.FieldNumber;
				do {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					list.Add(ReadProtoCoopChallengeTheme(reader, null));
					ProtoReader.EndSubItem(token, reader);
				} while(reader.TryReadFieldHeader(fieldNumber));
				retval.themes = list.ToArray();
				break;
			}
			// The win condition is a nested expression message, bracketed like the timestamps.
			case 1002: {
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.megaRewardWinCondition = ReadProtoExpression(reader, null);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 1003: retval.megaRewardLootTableId = reader.ReadString(); break;
			case 1004: retval.eventPointItemId = reader.ReadString(); break;
			case 1005: retval.currentChallengeZRuntime = reader.ReadString(); break;
			case 1100: retval.ChallengeRewardDialog = reader.ReadString(); break;
			case 1101: retval.ChallengeLostDialog = reader.ReadString(); break;
			case 1102: retval.BoostDialog = reader.ReadString(); break;
			case 1103: retval.PrizeBoxDialog = reader.ReadString(); break;
			default: reader.SkipField(); break;
		}
	}
	return retval;
}
/// <summary>
/// Reads one coop challenge. Field 1 is not handled and falls to SkipField. Duration, startTime and
/// jackpotMultiplier are nested expression messages, while the goal and limits are plain 32-bit
/// integers.
/// </summary>
static ProtoCoopChallenge ReadProtoCoopChallenge(ProtoReader reader, ProtoCoopChallenge retval = null) {
	if(retval == null) retval = new ProtoCoopChallenge();
	int field;
	while((field = reader.ReadFieldHeader()) > 0) {
		switch(field) {
			case 2: retval.challengeId = reader.ReadString(); break;
			case 3: {
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.duration = ReadProtoExpression(reader, null);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 4: retval.rewardsLootTableId = reader.ReadString(); break;
			case 5: retval.baseGoal = reader.ReadInt32(); break;
			case 6: retval.maxContribution = reader.ReadInt32(); break;
			case 7: retval.maxNumOfOrders = reader.ReadInt32(); break;
			case 8: {
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.startTime = ReadProtoExpression(reader, null);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 9: retval.guildCurrencyName = reader.ReadString(); break;
			case 10: {
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.jackpotMultiplier = ReadProtoExpression(reader, null);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			default: reader.SkipField(); break;
		}
	}
	return retval;
}
/// <summary>
/// Three string fields numbered from 2; anything else, field 1 included, is skipped.
/// </summary>
static ProtoCoopChallengeTheme ReadProtoCoopChallengeTheme(ProtoReader reader, ProtoCoopChallengeTheme retval = null) {
	if(retval == null) retval = new ProtoCoopChallengeTheme();
	int field;
	while((field = reader.ReadFieldHeader()) > 0) {
		switch(field) {
			case 2: retval.themeId = reader.ReadString(); break;
			case 3: retval.merchantName = reader.ReadString(); break;
			case 4: retval.themeIcon = reader.ReadString(); break;
			default: reader.SkipField(); break;
		}
	}
	return retval;
}
/// <summary>
/// Mirrors the coop reader. Field 239 merges a nested crafting message into this object, and 237
/// runs the base reader on the same instance. Fields 2 to 12 and 100 to 104 repeat the base layout
/// and must stay in step with ReadProtoEventV2. Fields 1000 to 1003 carry the phases and
/// last-chance settings.
/// </summary>
static ProtoCraftingEventV2 ReadProtoCraftingEventV2(ProtoReader reader, ProtoCraftingEventV2 retval = null) {
	if(retval == null) retval = new ProtoCraftingEventV2();
	int field;
	while((field = reader.ReadFieldHeader()) > 0) {
		switch(field) {
			case 239: {
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval = ReadProtoCraftingEventV2(reader, retval);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 237: {
				SubItemToken token = ProtoReader.StartSubItem(reader);
				// As in the coop reader, the cast holds only while the nested base message carries
				// no subtype field of its own.
				retval = (ProtoCraftingEventV2)ReadProtoEventV2(reader, retval);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 2: retval.state = ReadProtoEventV2State(reader); break;
			case 3: {
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.startTimestamp = ReadProtoExpression(reader, null);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 4: {
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.endTimestamp = ReadProtoExpression(reader, null);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 5: {
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.requirements = ReadProtoExpression(reader, null);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 6: retval.levelUnlock = reader.ReadInt32(); break;
			case 7: {
				List<ProtoEventV2GemTab> list = new List<ProtoEventV2GemTab>(0);
				int fieldNumber = reader.FieldNumber;
				do {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					list.Add(ReadProtoEventV2GemTab(reader, null));
					ProtoReader.EndSubItem(token, reader);
				} while(reader.TryReadFieldHeader(fieldNumber));
				retval.gemTabs = list.ToArray();
				break;
			}
			case 8: retval.introFTUEQuestId = reader.ReadString(); break;
			case 9: retval.endFTUEQuestId = reader.ReadString(); break;
			case 10: {
				List<ProtoEventV2BonusQuest> list = new List<ProtoEventV2BonusQuest>(0);
				int fieldNumber = reader.FieldNumber;
				do {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					list.Add(ReadProtoEventV2BonusQuest(reader, null));
					ProtoReader.EndSubItem(token, reader);
				} while(reader.TryReadFieldHeader(fieldNumber));
				retval.bonusQuests = list.ToArray();
				break;
			}
			case 11: retval.experiment = reader.ReadString(); break;
			case 12: {
				List<ProtoEventV2TempBuilding> list = new List<ProtoEventV2TempBuilding>(0);
				int fieldNumber = reader.FieldNumber;
				do {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					list.Add(ReadProtoEventV2TempBuilding(reader, null));
					ProtoReader.EndSubItem(token, reader);
				} while(reader.TryReadFieldHeader(fieldNumber));
				retval.tempBuildings = list.ToArray();
				break;
			}
			case 100: retval.GemDialog = reader.ReadString(); break;
			case 101: retval.RewardDialog = reader.ReadString(); break;
			case 102: retval.CleanupDialog = reader.ReadString(); break;
			case 103: retval.BonusRewardDialog = reader.ReadString(); break;
			case 104: retval.BonusQuestProgressPanel = reader.ReadString(); break;
			// Each phase is a sub-message; a later, separate run of field 1000 replaces the phases
			// array rather than extending it.
			case 1000: {
				List<ProtoCraftingEventV2Phase> list = new List<ProtoCraftingEventV2Phase>(0);
				int fieldNumber = reader.FieldNumber;
				do {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					list.Add(ReadProtoCraftingEventV2Phase(reader, null));
					ProtoReader.EndSubItem(token, reader);
				} while(reader.TryReadFieldHeader(fieldNumber));
				retval.phases = list.ToArray();
				break;
			}
			// The last-chance time and price are plain 32-bit integers, and the currency is a
			// string.
			case 1001: retval.lastChanceTimeSeconds = reader.ReadInt32(); break;
			case 1002: retval.lastChanceBuyPrice = reader.ReadInt32(); break;
			case 1003: retval.lastChanceBuyCurrency = reader.ReadString(); break;
			default: reader.SkipField(); break;
		}
	}
	return retval;
}
/// <summary>
/// Reads one crafting phase; fields 1 and 5, along with any unknown numbers, are skipped.
/// </summary>
static ProtoCraftingEventV2Phase ReadProtoCraftingEventV2Phase(ProtoReader reader, ProtoCraftingEventV2Phase retval = null) {
	if(retval == null) retval = new ProtoCraftingEventV2Phase();
	int field;
	while((field = reader.ReadFieldHeader()) > 0) {
		switch(field) {
			case 2: retval.phaseId = reader.ReadString(); break;
			case 3: retval.rewardsLootTableId = reader.ReadString(); break;
			case 4: retval.phaseQuestId = reader.ReadString(); break;
			// Strings are length-delimited values on the wire, so the run of field 6 is read
			// directly without StartSubItem; headers 6, 6, 6 give an array of three quest ids.
			case 6: {
				List<string> list = new List<string>(0);
				int fieldNumber = reader.FieldNumber;
				do {
					list.Add(reader.ReadString());
				} while(reader.TryReadFieldHeader(fieldNumber));
				retval.subPhaseQuestIds = list.ToArray();
				break;
			}
			// The discount goes through the ReadFloat helper rather than a ProtoReader method.
			case 7: retval.buyThroughDiscount = ReadFloat(reader); break;
			case 8: retval.adaptiveTuningId = reader.ReadString(); break;
			// Adaptive tuning is a nested message with its own reader, separate from the
			// adaptiveTuningId string in field 8.
			case 9: {
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.adaptiveTuning = ReadProtoCraftingEventV2AdaptiveTuning(reader, null);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 10: {
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.unlockExpression = ReadProtoExpression(reader, null);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 11: retval.unlockPrice = reader.ReadInt32(); break;
			default: reader.SkipField(); break;
		}
	}
	return retval;
}
/// <summary>
/// Handles only field 8, storing it in phaseId; every other field is skipped, so a tuning message
/// holding only fields 1 and 2 yields an object whose phaseId keeps its constructed value.
/// </summary>
static ProtoCraftingEventV2AdaptiveTuning ReadProtoCraftingEventV2AdaptiveTuning(ProtoReader reader, ProtoCraftingEventV2AdaptiveTuning retval = null) {
	if(retval == null) retval = new ProtoCraftingEventV2AdaptiveTuning();
	int field;
	while((field = reader.ReadFieldHeader()) > 0) {
		if(field == 8) retval.phaseId = reader.ReadString();
		else reader.SkipField();
	}
	return retval;
}
}
