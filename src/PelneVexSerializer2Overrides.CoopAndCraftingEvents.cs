/*
 * Applies one override value to one member of a nested prototype object, picking the member by the
 * number SplitField returns from the front of a field path. Each OverrideValue extension handles
 * one type. Scalar cases convert val under invariant-culture rules and assign it. Object and list
 * cases pass the rest of the path to the child type's own OverrideValue, so the path is used up
 * one number per level as the call walks down the object tree. Each method returns a label for
 * what it reached, or null when the number matches no case; ProtoEventV2 also hands five high
 * numbers to subtype overloads through casts.
 */
using System;
using System.Globalization;

public static partial class PelneVexSerializer2Overrides
{
    /// <summary>
    /// Handles numbers 2 to 6 only; 1 or any other number falls to default, leaves pd unchanged and
    /// returns null. For the Int32 members, val 250 or the string "250" gives 250, a boxed double
    /// 2.5 rounds to even and gives 2, the string "2.5" throws FormatException, and a value beyond
    /// Int32 range throws OverflowException.
    /// </summary>
    public static string OverrideValue(this ProtoOrderboardBonus pd, string field, object val)
    {
        string result = null;
        string subField;
        // The returned number selects the member, and the remainder of the path is written to
        // subField. Scalar cases ignore subField, while object and list cases pass it on to the
        // child.
        switch (SplitField(field, out subField))
        {
            // Passing the invariant NumberFormat makes string parsing the same on every device
            // culture, so "1234" always becomes 1234.
            case 2: pd.totalXP = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);result="totalXP"; break;
            case 3: pd.numberofFills = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);result="numberofFills"; break;
            case 4: pd.buythroughCost = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);result="buythroughCost"; break;
            // List case, with steps that must stay in this order: a second SplitField takes the
            // element index off the remainder and overwrites subField with what is left, and that
            // shorter path goes to the element. If the outer number is 5, the index is 0 and the
            // next number is 2, then rewards[0].rewardAmount is set. idx is used with no range
            // check here, and the fixed label "rewards.5" is returned whatever the element call
            // returned.
            case 5: { int idx = SplitField(subField, out subField); pd.rewards[idx].OverrideValue(subField, val);result="rewards.5";  } break;
            case 6: pd.level = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);result="level"; break;
            default: break;
        }
        // A null return is the only sign that the number hit no case.
        return result;
    }
    /// <summary>
    /// Reward entries are reached through ProtoOrderboardBonus number 5. Numbers 1 to 3 map to id,
    /// amount and chance.
    /// </summary>
    public static string OverrideValue(this ProtoOrderboardBonusReward pd, string field, object val)
    {
        string result = null;
        string subField;
        switch (SplitField(field, out subField))
        {
            case 1: pd.rewardId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="rewardId"; break;
            case 2: pd.rewardAmount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);result="rewardAmount"; break;
            // Convert.ToSingle parses strings with the invariant culture and allows thousands
            // separators, so "0.25" gives 0.25f, while "0,25" is read with the comma as a group
            // separator and gives 25.
            case 3: pd.chance = Convert.ToSingle(val, CultureInfo.InvariantCulture.NumberFormat);result="chance"; break;
            default: break;
        }
        return result;
    }
    /// <summary>
    /// Numbers 2 to 6 are handled. Only xpRequirement is numeric; the other four take the string
    /// form of val as given.
    /// </summary>
    public static string OverrideValue(this ProtoCustomMidLevelDialog pd, string field, object val)
    {
        string result = null;
        string subField;
        switch (SplitField(field, out subField))
        {
            case 2: pd.xpRequirement = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);result="xpRequirement"; break;
            // Convert.ToString receives the invariant provider, so numbers or other formattable
            // values passed here become text in invariant format, for example 1.5 gives "1.5".
            case 3: pd.lootTableId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="lootTableId"; break;
            case 4: pd.customTitle = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="customTitle"; break;
            case 5: pd.lootTableId2 = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="lootTableId2"; break;
            case 6: pd.lootTableId3 = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="lootTableId3"; break;
            default: break;
        }
        return result;
    }
    /// <summary>
    /// Mastery is the top of a three-level chain: number 4 picks a tier, whose number 3 picks a
    /// task. One path therefore carries the field number and the element index for each level it
    /// passes through.
    /// </summary>
    public static string OverrideValue(this ProtoMastery pd, string field, object val)
    {
        string result = null;
        string subField;
        switch (SplitField(field, out subField))
        {
            case 2: pd.itemId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="itemId"; break;
            case 3: pd.difficulty = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);result="difficulty"; break;
            // As in every list case, the label "tiers.4" is fixed and does not report whether the
            // tier's own call matched a member.
            case 4: { int idx = SplitField(subField, out subField); pd.tiers[idx].OverrideValue(subField, val);result="tiers.4";  } break;
            case 5: pd.prefab = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="prefab"; break;
            case 6: pd.groupName = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="groupName"; break;
            // The nested result gets a "filterExpression:" prefix. If the nested call returns
            // null, C# string concatenation treats null as empty, so the result is the bare prefix
            // and not null. Callers cannot take a non-null return from this case as proof that a
            // value was written.
            case 7: result ="filterExpression:" + pd.filterExpression.OverrideValue(subField, val); break;
            case 8: pd.newspaperIconPrefab = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="newspaperIconPrefab"; break;
            default: break;
        }
        return result;
    }
    /// <summary>
    /// Reached from ProtoMastery number 4 after the tier index. Numbers 1 to 5 are handled.
    /// </summary>
    public static string OverrideValue(this ProtoMasteryTier pd, string field, object val)
    {
        string result = null;
        string subField;
        switch (SplitField(field, out subField))
        {
            // This is a direct cast, not a Convert call, so val must already be a boxed value that
            // can unbox to the enum. A string or a boxed value of another size throws
            // InvalidCastException, and null throws NullReferenceException.
            case 1: pd.boostType = (BoostModifierType)val;result="boostType"; break;
            case 2: pd.lootTableId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="lootTableId"; break;
            // Same index-then-remainder step as the other list cases. A full path from
            // ProtoMastery to a task field holds five numbers: 4, tier index, 3, task index and
            // task field.
            case 3: { int idx = SplitField(subField, out subField); pd.tasks[idx].OverrideValue(subField, val);result="tasks.3";  } break;
            case 4: pd.rewardIcon = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="rewardIcon"; break;
            case 5: pd.lootTableId2 = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="lootTableId2"; break;
            default: break;
        }
        return result;
    }
    /// <summary>
    /// This is the deepest level of the mastery chain. It handles numbers 1 to 6 and has no child
    /// objects of its own, so any remainder left in subField is ignored.
    /// </summary>
    public static string OverrideValue(this ProtoMasteryTask pd, string field, object val)
    {
        string result = null;
        string subField;
        switch (SplitField(field, out subField))
        {
            case 1: pd.itemId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="itemId"; break;
            case 2: pd.amount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);result="amount"; break;
            case 3: pd.lootTableId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="lootTableId"; break;
            // dropRate uses the same float parsing as chance above, so a decimal comma is read as
            // a group separator.
            case 4: pd.dropRate = Convert.ToSingle(val, CultureInfo.InvariantCulture.NumberFormat);result="dropRate"; break;
            case 5: pd.drainItemId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="drainItemId"; break;
            case 6: pd.lootTableId2 = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="lootTableId2"; break;
            default: break;
        }
        return result;
    }
    /// <summary>
    /// Only numbers 2, 6, 7 and 8 are handled. Numbers 1 and 3 to 5 return null without touching
    /// pd.
    /// </summary>
    public static string OverrideValue(this ProtoTwitterPackage pd, string field, object val)
    {
        string result = null;
        string subField;
        switch (SplitField(field, out subField))
        {
            case 2: { int idx = SplitField(subField, out subField); pd.tweets[idx].OverrideValue(subField, val);result="tweets.2";  } break;
            // Passes the remainder to the requirements object and returns its result prefixed with
            // "requirements:". A null nested result still yields the non-null prefix.
            case 6: result ="requirements:" + pd.requirements.OverrideValue(subField, val); break;
            case 7: pd.cogs = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="cogs"; break;
            case 8: pd.experimentVariant = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);result="experimentVariant"; break;
            default: break;
        }
        return result;
    }
    /// <summary>
    /// Reached through ProtoTwitterPackage number 2 after the tweet index. Numbers 1 to 3 map to
    /// message, url and icon, all taken as strings.
    /// </summary>
    public static string OverrideValue(this ProtoTwitterTweet pd, string field, object val)
    {
        string result = null;
        string subField;
        switch (SplitField(field, out subField))
        {
            case 1: pd.message = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="message"; break;
            case 2: pd.url = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="url"; break;
            case 3: pd.icon = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="icon"; break;
            default: break;
        }
        return result;
    }
    /// <summary>
    /// Three list members share one pattern, each taking an element index from the remainder.
    /// Number 5 sets tableName directly.
    /// </summary>
    public static string OverrideValue(this ProtoLootTableChanges pd, string field, object val)
    {
        string result = null;
        string subField;
        switch (SplitField(field, out subField))
        {
            case 2: { int idx = SplitField(subField, out subField); pd.fixedDrops[idx].OverrideValue(subField, val);result="fixedDrops.2";  } break;
            case 3: { int idx = SplitField(subField, out subField); pd.randomDrops[idx].OverrideValue(subField, val);result="randomDrops.3";  } break;
            case 4: { int idx = SplitField(subField, out subField); pd.heroDrops[idx].OverrideValue(subField, val);result="heroDrops.4";  } break;
            case 5: pd.tableName = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="tableName"; break;
            default: break;
        }
        return result;
    }
    /// <summary>
    /// Shared event handler. Numbers 2 to 12 and 100 to 104 write members of the event object
    /// itself. The five high numbers 238, 239, 240, 246 and 258 route the remainder to a subtype
    /// handler.
    /// </summary>
    public static string OverrideValue(this ProtoEventV2 pd, string field, object val)
    {
        string result = null;
        string subField;
        switch (SplitField(field, out subField))
        {
            // Extension methods bind by the static type of the receiver, so the cast is what picks
            // the ProtoCoopEventV2 overload instead of this one. If pd's runtime type does not
            // support the cast, an InvalidCastException is thrown. The subtype's result is
            // returned with no prefix, so it reads the same as a direct call on the subtype.
            case 238: result = ((ProtoCoopEventV2)pd).OverrideValue(subField, val); break;
            case 239: result = ((ProtoCraftingEventV2)pd).OverrideValue(subField, val); break;
            case 240: result = ((ProtoLeaderboardEventV2)pd).OverrideValue(subField, val); break;
            case 246: result = ((ProtoConnect4EventV2)pd).OverrideValue(subField, val); break;
            case 258: result = ((ProtoWeeklyChallengeEventV2)pd).OverrideValue(subField, val); break;
            // Unboxing cast with the same rules as the BoostModifierType case: val must already
            // hold the enum or a matching boxed value.
            case 2: pd.state = (ProtoEventV2State)val;result="state"; break;
            // Timestamp members are nested objects. Their handler gets the remainder, and its
            // result is prefixed with the member name.
            case 3: result ="startTimestamp:" + pd.startTimestamp.OverrideValue(subField, val); break;
            case 4: result ="endTimestamp:" + pd.endTimestamp.OverrideValue(subField, val); break;
            case 5: result ="requirements:" + pd.requirements.OverrideValue(subField, val); break;
            case 6: pd.levelUnlock = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);result="levelUnlock"; break;
            // gemTabs, bonusQuests and tempBuildings each take an index from the remainder before
            // forwarding. Each returns a fixed label built from its name and case number.
            case 7: { int idx = SplitField(subField, out subField); pd.gemTabs[idx].OverrideValue(subField, val);result="gemTabs.7";  } break;
            case 8: pd.introFTUEQuestId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="introFTUEQuestId"; break;
            case 9: pd.endFTUEQuestId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="endFTUEQuestId"; break;
            case 10: { int idx = SplitField(subField, out subField); pd.bonusQuests[idx].OverrideValue(subField, val);result="bonusQuests.10";  } break;
            case 11: pd.experiment = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="experiment"; break;
            case 12: { int idx = SplitField(subField, out subField); pd.tempBuildings[idx].OverrideValue(subField, val);result="tempBuildings.12";  } break;
            case 100: pd.GemDialog = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="GemDialog"; break;
            case 101: pd.RewardDialog = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="RewardDialog"; break;
            case 102: pd.CleanupDialog = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="CleanupDialog"; break;
            case 103: pd.BonusRewardDialog = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="BonusRewardDialog"; break;
            case 104: pd.BonusQuestProgressPanel = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="BonusQuestProgressPanel"; break;
            default: break;
        }
        return result;
    }
    /// <summary>
    /// Bonus quests are reached through number 10 plus an index on any event type. Numbers 1 to 4
    /// are handled.
    /// </summary>
    public static string OverrideValue(this ProtoEventV2BonusQuest pd, string field, object val)
    {
        string result = null;
        string subField;
        switch (SplitField(field, out subField))
        {
            case 1: pd.questId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="questId"; break;
            case 2: pd.lootTableId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="lootTableId"; break;
            // Convert.ToBoolean accepts "true" or "False" in any letter case and treats a boxed
            // nonzero number as true. The string "1" throws FormatException.
            case 3: pd.autoGrantReward = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);result="autoGrantReward"; break;
            case 4: pd.questType = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);result="questType"; break;
            default: break;
        }
        return result;
    }
    /// <summary>
    /// Tabs come from event number 7 plus an index. Number 4 forwards to unlockExpression with a
    /// prefix; numbers 1 to 3 are plain strings.
    /// </summary>
    public static string OverrideValue(this ProtoEventV2GemTab pd, string field, object val)
    {
        string result = null;
        string subField;
        switch (SplitField(field, out subField))
        {
            case 1: pd.name = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="name"; break;
            case 2: pd.icon = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="icon"; break;
            case 3: pd.prefab = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="prefab"; break;
            case 4: result ="unlockExpression:" + pd.unlockExpression.OverrideValue(subField, val); break;
            default: break;
        }
        return result;
    }
    /// <summary>
    /// Only number 1 (name) is handled. Every other number returns null.
    /// </summary>
    public static string OverrideValue(this ProtoEventV2TempBuilding pd, string field, object val)
    {
        string result = null;
        string subField;
        switch (SplitField(field, out subField))
        {
            case 1: pd.name = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="name"; break;
            default: break;
        }
        return result;
    }
    /// <summary>
    /// Reached from ProtoEventV2 number 238. The shared numbers 2 to 12 and 100 to 104 are repeated
    /// here because a path routed through the subtype must still reach the shared members. Numbers
    /// from 1000 upward hold cooperative-event members.
    /// </summary>
    public static string OverrideValue(this ProtoCoopEventV2 pd, string field, object val)
    {
        string result = null;
        string subField;
        switch (SplitField(field, out subField))
        {
            case 2: pd.state = (ProtoEventV2State)val;result="state"; break;
            case 3: result ="startTimestamp:" + pd.startTimestamp.OverrideValue(subField, val); break;
            case 4: result ="endTimestamp:" + pd.endTimestamp.OverrideValue(subField, val); break;
            case 5: result ="requirements:" + pd.requirements.OverrideValue(subField, val); break;
            case 6: pd.levelUnlock = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);result="levelUnlock"; break;
            case 7: { int idx = SplitField(subField, out subField); pd.gemTabs[idx].OverrideValue(subField, val);result="gemTabs.7";  } break;
            case 8: pd.introFTUEQuestId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="introFTUEQuestId"; break;
            case 9: pd.endFTUEQuestId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="endFTUEQuestId"; break;
            case 10: { int idx = SplitField(subField, out subField); pd.bonusQuests[idx].OverrideValue(subField, val);result="bonusQuests.10";  } break;
            case 11: pd.experiment = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="experiment"; break;
            case 12: { int idx = SplitField(subField, out subField); pd.tempBuildings[idx].OverrideValue(subField, val);result="tempBuildings.12";  } break;
            case 100: pd.GemDialog = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="GemDialog"; break;
            case 101: pd.RewardDialog = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="RewardDialog"; break;
            case 102: pd.CleanupDialog = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="CleanupDialog"; break;
            case 103: pd.BonusRewardDialog = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="BonusRewardDialog"; break;
            case 104: pd.BonusQuestProgressPanel = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="BonusQuestProgressPanel"; break;
            // Challenges and themes are lists, so their paths carry an index after 1000 or 1001.
            case 1000:{ int idx = SplitField(subField, out subField); pd.challenges[idx].OverrideValue(subField, val);result="challenges.1000";  } break;
            case 1001:{ int idx = SplitField(subField, out subField); pd.themes[idx].OverrideValue(subField, val);result="themes.1001";  } break;
            // megaRewardWinCondition is a nested object whose result is prefixed with its member
            // name. A null nested result still returns the prefix.
            case 1002: result ="megaRewardWinCondition:" + pd.megaRewardWinCondition.OverrideValue(subField, val); break;
            case 1003: pd.megaRewardLootTableId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="megaRewardLootTableId"; break;
            case 1004: pd.eventPointItemId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="eventPointItemId"; break;
            case 1005: pd.currentChallengeZRuntime = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="currentChallengeZRuntime"; break;
            case 1100: pd.ChallengeRewardDialog = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="ChallengeRewardDialog"; break;
            case 1101: pd.ChallengeLostDialog = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="ChallengeLostDialog"; break;
            case 1102: pd.BoostDialog = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="BoostDialog"; break;
            case 1103: pd.PrizeBoxDialog = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="PrizeBoxDialog"; break;
            default: break;
        }
        return result;
    }
    /// <summary>
    /// Reached from ProtoCoopEventV2 number 1000 plus an index. duration, startTime and
    /// jackpotMultiplier are nested objects forwarded with prefixes; numbers 5 to 7 are Int32
    /// limits converted as in the bonus handler.
    /// </summary>
    public static string OverrideValue(this ProtoCoopChallenge pd, string field, object val)
    {
        string result = null;
        string subField;
        switch (SplitField(field, out subField))
        {
            case 2: pd.challengeId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="challengeId"; break;
            case 3: result ="duration:" + pd.duration.OverrideValue(subField, val); break;
            case 4: pd.rewardsLootTableId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="rewardsLootTableId"; break;
            case 5: pd.baseGoal = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);result="baseGoal"; break;
            case 6: pd.maxContribution = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);result="maxContribution"; break;
            case 7: pd.maxNumOfOrders = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);result="maxNumOfOrders"; break;
            case 8: result ="startTime:" + pd.startTime.OverrideValue(subField, val); break;
            case 9: pd.guildCurrencyName = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="guildCurrencyName"; break;
            case 10: result ="jackpotMultiplier:" + pd.jackpotMultiplier.OverrideValue(subField, val); break;
            default: break;
        }
        return result;
    }
    /// <summary>
    /// Reached from ProtoCoopEventV2 number 1001 plus an index. Only numbers 2 to 4 are handled,
    /// all strings.
    /// </summary>
    public static string OverrideValue(this ProtoCoopChallengeTheme pd, string field, object val)
    {
        string result = null;
        string subField;
        switch (SplitField(field, out subField))
        {
            case 2: pd.themeId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="themeId"; break;
            case 3: pd.merchantName = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="merchantName"; break;
            case 4: pd.themeIcon = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="themeIcon"; break;
            default: break;
        }
        return result;
    }
    /// <summary>
    /// Reached from ProtoEventV2 number 239. It repeats the shared event numbers and adds the
    /// crafting members at 1000 to 1003.
    /// </summary>
    public static string OverrideValue(this ProtoCraftingEventV2 pd, string field, object val)
    {
        string result = null;
        string subField;
        switch (SplitField(field, out subField))
        {
            case 2: pd.state = (ProtoEventV2State)val;result="state"; break;
            case 3: result ="startTimestamp:" + pd.startTimestamp.OverrideValue(subField, val); break;
            case 4: result ="endTimestamp:" + pd.endTimestamp.OverrideValue(subField, val); break;
            case 5: result ="requirements:" + pd.requirements.OverrideValue(subField, val); break;
            case 6: pd.levelUnlock = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);result="levelUnlock"; break;
            case 7: { int idx = SplitField(subField, out subField); pd.gemTabs[idx].OverrideValue(subField, val);result="gemTabs.7";  } break;
            case 8: pd.introFTUEQuestId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="introFTUEQuestId"; break;
            case 9: pd.endFTUEQuestId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="endFTUEQuestId"; break;
            case 10: { int idx = SplitField(subField, out subField); pd.bonusQuests[idx].OverrideValue(subField, val);result="bonusQuests.10";  } break;
            case 11: pd.experiment = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="experiment"; break;
            case 12: { int idx = SplitField(subField, out subField); pd.tempBuildings[idx].OverrideValue(subField, val);result="tempBuildings.12";  } break;
            case 100: pd.GemDialog = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="GemDialog"; break;
            case 101: pd.RewardDialog = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="RewardDialog"; break;
            case 102: pd.CleanupDialog = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="CleanupDialog"; break;
            case 103: pd.BonusRewardDialog = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="BonusRewardDialog"; break;
            case 104: pd.BonusQuestProgressPanel = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="BonusQuestProgressPanel"; break;
            // A phase path needs an index after 1000, and the phase handler then reads the next
            // number.
            case 1000:{ int idx = SplitField(subField, out subField); pd.phases[idx].OverrideValue(subField, val);result="phases.1000";  } break;
            case 1001: pd.lastChanceTimeSeconds = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);result="lastChanceTimeSeconds"; break;
            case 1002: pd.lastChanceBuyPrice = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);result="lastChanceBuyPrice"; break;
            case 1003: pd.lastChanceBuyCurrency = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="lastChanceBuyCurrency"; break;
            default: break;
        }
        return result;
    }
    /// <summary>
    /// Number 5 is not handled and returns null. Number 9 forwards into adaptiveTuning, which in
    /// turn handles only number 8.
    /// </summary>
    public static string OverrideValue(this ProtoCraftingEventV2Phase pd, string field, object val)
    {
        string result = null;
        string subField;
        switch (SplitField(field, out subField))
        {
            case 2: pd.phaseId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="phaseId"; break;
            case 3: pd.rewardsLootTableId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="rewardsLootTableId"; break;
            case 4: pd.phaseQuestId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="phaseQuestId"; break;
            // Elements of this list are set directly with a cast, not through Convert, so val must
            // be a string or null; any other type throws InvalidCastException. The index comes
            // from the remainder the same way as in the other list cases.
            case 6: { int idx = SplitField(subField, out subField); pd.subPhaseQuestIds[idx] = (string)val;result="subPhaseQuestIds.6";  } break;
            // buyThroughDiscount is parsed as a float with invariant rules, so "0.2" gives 0.2f.
            case 7: pd.buyThroughDiscount = Convert.ToSingle(val, CultureInfo.InvariantCulture.NumberFormat);result="buyThroughDiscount"; break;
            case 8: pd.adaptiveTuningId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="adaptiveTuningId"; break;
            case 9: result ="adaptiveTuning:" + pd.adaptiveTuning.OverrideValue(subField, val); break;
            case 10: result ="unlockExpression:" + pd.unlockExpression.OverrideValue(subField, val); break;
            case 11: pd.unlockPrice = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);result="unlockPrice"; break;
            default: break;
        }
        return result;
    }
    /// <summary>
    /// Only number 8 sets a member. Any other number, including a path reaching here through phase
    /// number 9 with a different trailing number, returns null, so the phase's result becomes the
    /// bare "adaptiveTuning:" prefix.
    /// </summary>
    public static string OverrideValue(this ProtoCraftingEventV2AdaptiveTuning pd, string field, object val)
    {
        string result = null;
        string subField;
        switch (SplitField(field, out subField))
        {
            case 8: pd.phaseId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);result="phaseId"; break;
            default: break;
        }
        return result;
    }
}
