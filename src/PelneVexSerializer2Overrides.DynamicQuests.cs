/*
 * Applies one override value to a single member of a loaded proto definition, with the member
 * chosen by a numeric field path. Each OverrideValue overload calls SplitField to take the leading
 * number off the path, switches on that number to pick a member, then converts or casts the value
 * into the member and returns a label naming what was set. A member that is itself an object hands
 * the rest of the path to the overload for its type, so one path can go several objects deep. A
 * list member reads one more number from the path as the element position. A leading number with
 * no matching case leaves the object untouched and yields null.
 */
using System;
using System.Globalization;

public static partial class PelneVexSerializer2Overrides
{
  
  /// <summary>
  /// Maps path numbers 2 to 19 onto an event board event. A leading 1, or any number above 19,
  /// falls to default and returns null. The label comes in three shapes: a plain member name for a
  /// scalar, the name plus ":" plus the inner label for a sub-object, and the name plus "." plus
  /// this member's case number for a list element.
  /// </summary>
  public static string OverrideValue(this ProtoEventBoardEvent pd, string field, object val)
    {
        string retVal = null;
        string remainingField;
        // SplitField takes off the leading number and leaves the rest of the path in
        // remainingField. Only the nested and indexed cases read remainingField, so extra segments
        // after a scalar member's number are ignored.
        switch (SplitField(field, out remainingField))
        {
           
        case 2:
                // Convert uses the invariant number format, so a string such as "42" parses the
                // same on any machine culture. A double such as 41.5 is rounded half to even,
                // giving 42. A null val gives 0. A string such as "4.2" throws FormatException,
                // and eventID keeps its old value.
                pd.eventID = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "eventID";
                break;

            case 3:
                // This is an unboxing cast, not a conversion. A string holding the enum's name, or
                // a value boxed as some unrelated type, throws InvalidCastException and leaves
                // type unchanged.
                pd.type = (EventBoardType)val;
                retVal = "type";
                break;

            case 4:
                // The rest of the path goes to the overload for the timestamp's type. If that call
                // returns null because its number matched nothing, concatenating with null still
                // gives "startTimestamp:". A non-null label here does not prove that an inner
                // member changed.
                retVal =  "startTimestamp" + ":" + OverrideValue(pd.startTimestamp, remainingField, val);
                break;

            case 5:
                retVal =  "stopTimestamp" + ":" + OverrideValue(pd.stopTimestamp, remainingField, val);
                break;

            case 6:
                // Convert.ToString turns a null val into an empty string, not null. Numeric values
                // are written out with invariant formatting, so 1.5 becomes "1.5" on every
                // machine.
                pd.sessionBoostId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "sessionBoostId";
                break;

            case 7:
                pd.questId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "questId";
                break;

            case 8:
                // Reads the next path number as the element position. Passing remainingField both
                // in and out of the same call works, because its current value is copied into the
                // argument before SplitField writes the out value. For example, a path whose
                // numbers are 8 then 3 targets milestones[3].
                int in_milestones = SplitField(remainingField, out remainingField);
                // The (Int32) cast needs val to be a boxed int. A boxed long or short, or a
                // numeric string, throws InvalidCastException, unlike the Convert-based scalar
                // cases. The value is written through the indexer; nothing here adds an element.
                pd.milestones[in_milestones] = (Int32)val;
                // The suffix is the member's case number, not the element index. Writes to
                // milestones[0] and milestones[5] both return "milestones.8".
                retVal = "milestones.8";
                break;

            case 9:
                int in_milestoneLootTables = SplitField(remainingField, out remainingField);
                // The (String) cast accepts null and stores it as the element. Any non-string
                // value throws InvalidCastException.
                pd.milestoneLootTables[in_milestoneLootTables] = (String)val;
                retVal = "milestoneLootTables.9";
                break;

            case 10:
                int in_milestoneIncompleteIcons = SplitField(remainingField, out remainingField);
                pd.milestoneIncompleteIcons[in_milestoneIncompleteIcons] = (String)val;
                retVal = "milestoneIncompleteIcons.10";
                break;

            case 11:
                int in_milestoneIncompleteRewardId = SplitField(remainingField, out remainingField);
                pd.milestoneIncompleteRewardId[in_milestoneIncompleteRewardId] = (String)val;
                retVal = "milestoneIncompleteRewardId.11";
                break;

            case 12:
                // The localisation and icon keys from here to case 17 all follow the same
                // Convert.ToString rule, so a null val becomes an empty key, not a null one.
                pd.descriptionTitleKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "descriptionTitleKey";
                break;

            case 13:
                pd.descriptionKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "descriptionKey";
                break;

            case 14:
                pd.icon = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "icon";
                break;

            case 15:
                pd.bonusIcon = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "bonusIcon";
                break;

            case 16:
                pd.bonusQuantityKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "bonusQuantityKey";
                break;

            case 17:
                pd.bonusDescriptionKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "bonusDescriptionKey";
                break;

            case 18:
                // Requirement expressions use the same nested dispatch as the timestamps. The
                // label is built as the prefix plus whatever the expression's overload returns.
                retVal =  "activeRequirementsExpression" + ":" + OverrideValue(pd.activeRequirementsExpression, remainingField, val);
                break;

            case 19:
                retVal =  "wouldBeActiveRequirementsExpression" + ":" + OverrideValue(pd.wouldBeActiveRequirementsExpression, remainingField, val);
                break;


            default:
                // No change.
                break;
        }
        // Returns null only when no case assigned a label: from default here, and from explicit
        // no-op cases in other overloads.
        return retVal;
    }

   /// <summary>
   /// Maps path numbers 2 to 22 onto a hirable forager. There are no nested objects here, so the
   /// only use of the rest of the path is the blacklistedParts index.
   /// </summary>
   public static string OverrideValue(this ProtoHirableForager pd, string field, object val)
    {
        string retVal = null;
        string remainingField;
        switch (SplitField(field, out remainingField))
        {
           
        case 2:
                pd.hireOptionsGameSettingsKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "hireOptionsGameSettingsKey";
                break;

            case 3:
                pd.trialDurationsGameSettingsKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "trialDurationsGameSettingsKey";
                break;

            case 4:
                pd.rehireDiscountGameSettingsKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "rehireDiscountGameSettingsKey";
                break;

            case 5:
                // Durations, percentages and the level lock are stored as Int32. A value outside
                // that range, such as 3000000000L, throws OverflowException and leaves the member
                // as it was.
                pd.cooldownDuration = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "cooldownDuration";
                break;

            case 6:
                pd.lootPriceDiscountPct = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "lootPriceDiscountPct";
                break;

            case 7:
                pd.cooldown = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "cooldown";
                break;

            case 8:
                pd.rehireDiscountDuration = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "rehireDiscountDuration";
                break;

            case 9:
                pd.levelLock = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "levelLock";
                break;

            case 10:
                // The next path number picks the blacklistedParts element. For example, numbers 10
                // then 0 set blacklistedParts[0] and return "blacklistedParts.10".
                int in_blacklistedParts = SplitField(remainingField, out remainingField);
                pd.blacklistedParts[in_blacklistedParts] = (String)val;
                retVal = "blacklistedParts.10";
                break;

            case 11:
                pd.levelLockedTitleKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "levelLockedTitleKey";
                break;

            case 12:
                pd.levelLockedDescriptionKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "levelLockedDescriptionKey";
                break;

            case 13:
                // The value must be boxed as the nested GenericLockedPanel.IconType enum. A plain
                // string or an unrelated boxed type throws InvalidCastException.
                pd.levelLockedIconType = (GenericLockedPanel.IconType)val;
                retVal = "levelLockedIconType";
                break;

            case 14:
                pd.hireNoneDescriptionKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "hireNoneDescriptionKey";
                break;

            case 15:
                pd.trialHireDescriptionKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "trialHireDescriptionKey";
                break;

            case 16:
                pd.hireDescriptionKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "hireDescriptionKey";
                break;

            case 17:
                pd.rehireDiscountDescriptionKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "rehireDiscountDescriptionKey";
                break;

            case 18:
                pd.searchDescriptionKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "searchDescriptionKey";
                break;

            case 19:
                pd.searchCompleteDescriptionKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "searchCompleteDescriptionKey";
                break;

            case 20:
                pd.cooldownDescriptionKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "cooldownDescriptionKey";
                break;

            case 21:
                pd.cooldownDoneLocalNotifKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "cooldownDoneLocalNotifKey";
                break;

            // Number 22 is accepted but sets nothing and returns null. A caller sees the same
            // result as for an unknown number.
            case 22:
                break;


            default:
                // No change.
                break;
        }
        return retVal;
    }

   /// <summary>
   /// Maps path numbers 2 to 25, except 12, onto a quest series. It mixes scalars, string lists,
   /// nested expressions and lists of objects that are each edited through their own overload.
   /// </summary>
   public static string OverrideValue(this ProtoDynamicQuestSeries pd, string field, object val)
    {
        string retVal = null;
        string remainingField;
        switch (SplitField(field, out remainingField))
        {
           
        case 2:
                // The first number after 2 picks which element of questDefinitions to edit.
                // Everything after it goes to that element's overload.
                int in_questDefinitions = SplitField(remainingField, out remainingField);
                // The inner overload's label is discarded. The returned string names only the
                // list, so it shows neither the index, the inner member, nor whether the inner
                // number matched anything.
                OverrideValue(pd.questDefinitions[in_questDefinitions], remainingField, val);
                retVal = "questDefinitions.2";
                break;

            case 3:
                pd.activeSeconds = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "activeSeconds";
                break;

            case 4:
                pd.questLogPriority = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "questLogPriority";
                break;

            case 5:
                pd.questHistoryFilterSettingId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "questHistoryFilterSettingId";
                break;

            case 6:
                pd.questTaskHistoryFilterSettingId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "questTaskHistoryFilterSettingId";
                break;

            case 7:
                pd.recentContentLevelRangeSettingId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "recentContentLevelRangeSettingId";
                break;

            case 8:
                retVal =  "requirementExpression" + ":" + OverrideValue(pd.requirementExpression, remainingField, val);
                break;

            case 9:
                retVal =  "maxNumQuestsExpression" + ":" + OverrideValue(pd.maxNumQuestsExpression, remainingField, val);
                break;

            case 10:
                int in_guaranteeAtLeastOneTaskFromTheseCategories = SplitField(remainingField, out remainingField);
                pd.guaranteeAtLeastOneTaskFromTheseCategories[in_guaranteeAtLeastOneTaskFromTheseCategories] = (String)val;
                retVal = "guaranteeAtLeastOneTaskFromTheseCategories.10";
                break;

            case 11:
                int in_specificTaskSources = SplitField(remainingField, out remainingField);
                // Handled like questDefinitions: the index comes from the path, the element's own
                // overload does the edit, and its label is dropped.
                OverrideValue(pd.specificTaskSources[in_specificTaskSources], remainingField, val);
                retVal = "specificTaskSources.11";
                break;

            case 13:
                // Number 12 has no case, so a path starting with 12 returns null and changes
                // nothing.
                pd.longestWinStreakFlagName = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "longestWinStreakFlagName";
                break;

            case 14:
                pd.winStreakFlagName = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "winStreakFlagName";
                break;

            case 15:
                pd.loseStreakFlagName = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "loseStreakFlagName";
                break;

            case 16:
                pd.dynamicTuningPrefix = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "dynamicTuningPrefix";
                break;

            case 17:
                pd.notifLocKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "notifLocKey";
                break;

            case 18:
                retVal =  "maxTimeSecondsExpression" + ":" + OverrideValue(pd.maxTimeSecondsExpression, remainingField, val);
                break;

            case 19:
                retVal =  "targetNumSessionsExpression" + ":" + OverrideValue(pd.targetNumSessionsExpression, remainingField, val);
                break;

            case 20:
                // Convert.ToBoolean accepts a bool, a number (nonzero means true) or the strings
                // "True" and "False" in any letter case. A string such as "1" or "yes" throws
                // FormatException, and null gives false.
                pd.useAllTasks = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "useAllTasks";
                break;

            case 21:
                // The default task weight follows the same Int32 conversion and overflow rule as
                // the other integer members.
                pd.defaultTaskWeight = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "defaultTaskWeight";
                break;

            case 22:
                // The next path number is the excludeCategories position. The stored value must be
                // a string or null.
                int in_excludeCategories = SplitField(remainingField, out remainingField);
                pd.excludeCategories[in_excludeCategories] = (String)val;
                retVal = "excludeCategories.22";
                break;

            case 23:
                pd.almostDoneNotifLocKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "almostDoneNotifLocKey";
                break;

            case 24:
                pd.almostDoneNotifSeconds = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "almostDoneNotifSeconds";
                break;

            case 25:
                // The quantity config is a nested object. Its overload, which numbers its members
                // from 1, receives the rest of the path.
                retVal =  "dqTaskQuantityConfig" + ":" + OverrideValue(pd.dqTaskQuantityConfig, remainingField, val);
                break;


            default:
                // No change.
                break;
        }
        return retVal;
    }

   /// <summary>
   /// Numbering starts at 1 here, unlike the overloads that start at 2. Members 2 to 6 are floats,
   /// and member 1 is a nested expression.
   /// </summary>
   public static string OverrideValue(this ProtoDQQuantityConfig pd, string field, object val)
    {
        string retVal = null;
        string remainingField;
        switch (SplitField(field, out remainingField))
        {
           
        case 1:
                retVal =  "cropTaskCapExpression" + ":" + OverrideValue(pd.cropTaskCapExpression, remainingField, val);
                break;

            case 2:
                // Convert.ToSingle with the invariant format reads the string "0.25" as 0.25,
                // whatever the machine's decimal separator is. A double is narrowed to float, so
                // very precise values lose digits. Null gives 0.
                pd.baseRuinAddChance = Convert.ToSingle(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "baseRuinAddChance";
                break;

            case 3:
                pd.lowRuinAddChance = Convert.ToSingle(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "lowRuinAddChance";
                break;

            case 4:
                pd.highRuinAddChance = Convert.ToSingle(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "highRuinAddChance";
                break;

            case 5:
                pd.lowRuinAddSeconds = Convert.ToSingle(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "lowRuinAddSeconds";
                break;

            case 6:
                pd.highRuinAddSeconds = Convert.ToSingle(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "highRuinAddSeconds";
                break;


            default:
                // No change.
                break;
        }
        return retVal;
    }

   /// <summary>
   /// Maps path numbers 1 to 16 onto a single dynamic quest. Cases 3 and 6 to 9 hand the rest of
   /// the path to nested filter objects, and the rest are scalars.
   /// </summary>
   public static string OverrideValue(this ProtoDynamicQuest pd, string field, object val)
    {
        string retVal = null;
        string remainingField;
        switch (SplitField(field, out remainingField))
        {
           
        case 1:
                pd.questId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "questId";
                break;

            case 2:
                pd.giverName = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "giverName";
                break;

            case 3:
                retVal =  "filterExpression" + ":" + OverrideValue(pd.filterExpression, remainingField, val);
                break;

            case 4:
                pd.rewardLootTableId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "rewardLootTableId";
                break;

            case 5:
                // mustMatchAll follows the Convert.ToBoolean rules. The string "false" is
                // accepted, and "0" as a string throws.
                pd.mustMatchAll = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "mustMatchAll";
                break;

            case 6:
                // The type, param, category and id filters each get the rest of the path through
                // their own overload. Their labels come back prefixed with the filter's name.
                retVal =  "typeFilter" + ":" + OverrideValue(pd.typeFilter, remainingField, val);
                break;

            case 7:
                retVal =  "paramFilter" + ":" + OverrideValue(pd.paramFilter, remainingField, val);
                break;

            case 8:
                retVal =  "categoryFilter" + ":" + OverrideValue(pd.categoryFilter, remainingField, val);
                break;

            case 9:
                retVal =  "idFilter" + ":" + OverrideValue(pd.idFilter, remainingField, val);
                break;

            case 10:
                pd.rewardIconOverride = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "rewardIconOverride";
                break;

            case 11:
                pd.rewardTextOverride = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "rewardTextOverride";
                break;

            case 12:
                pd.progressDialog = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "progressDialog";
                break;

            case 13:
                pd.completeDialog = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "completeDialog";
                break;

            case 14:
                pd.giverProgressAnimation = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "giverProgressAnimation";
                break;

            case 15:
                pd.giverCompletionAnimation = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "giverCompletionAnimation";
                break;

            case 16:
                // rewardIsLootTable uses the same boolean conversion, so a numeric val sets it
                // true whenever the value is nonzero.
                pd.rewardIsLootTable = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "rewardIsLootTable";
                break;


            default:
                // No change.
                break;
        }
        return retVal;
    }

   /// <summary>
   /// Handles a quest filter's three members. Two of them are lists indexed by the next path
   /// number.
   /// </summary>
   public static string OverrideValue(this ProtoDynamicQuestFilter pd, string field, object val)
    {
        string retVal = null;
        string remainingField;
        switch (SplitField(field, out remainingField))
        {
           
        case 1:
                // An unboxing cast: val must be boxed as QuestFictionFilterType, and anything else
                // throws InvalidCastException.
                pd.filterType = (QuestFictionFilterType)val;
                retVal = "filterType";
                break;

            case 2:
                int in_filterParams = SplitField(remainingField, out remainingField);
                // Sets the filterParams element picked by the next path number. The label is
                // always "filterParams.2", whatever the index.
                pd.filterParams[in_filterParams] = (String)val;
                retVal = "filterParams.2";
                break;

            case 3:
                int in_paramFrequencies = SplitField(remainingField, out remainingField);
                // paramFrequencies needs a boxed int. A long or a string throws
                // InvalidCastException, even when the number would fit.
                pd.paramFrequencies[in_paramFrequencies] = (Int32)val;
                retVal = "paramFrequencies.3";
                break;


            default:
                // No change.
                break;
        }
        return retVal;
    }

   /// <summary>
   /// A flat two-member source: 1 sets taskId and 2 sets weight. Neither member is nested or
   /// indexed, so remainingField is never read.
   /// </summary>
   public static string OverrideValue(this ProtoDynamicQuestTaskSource pd, string field, object val)
    {
        string retVal = null;
        string remainingField;
        switch (SplitField(field, out remainingField))
        {
           
        case 1:
                pd.taskId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "taskId";
                break;

            case 2:
                // weight uses the invariant Int32 conversion. The string "7" gives 7, null gives
                // 0, and "7.5" throws FormatException.
                pd.weight = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "weight";
                break;


            default:
                // No change.
                break;
        }
        return retVal;
    }

   /// <summary>
   /// Maps path numbers 2 to 23 onto a quest task. It covers string lists, several enum members set
   /// by unboxing casts, a list of parameter objects and a set of nested expressions for amounts,
   /// prices and time.
   /// </summary>
   public static string OverrideValue(this ProtoDynamicQuestTask pd, string field, object val)
    {
        string retVal = null;
        string remainingField;
        switch (SplitField(field, out remainingField))
        {
           
        case 2:
                int in_categories = SplitField(remainingField, out remainingField);
                pd.categories[in_categories] = (String)val;
                retVal = "categories.2";
                break;

            case 3:
                // type, paramChoiceTarget, paramChoiceType and the two loc-class members all need
                // val already boxed as their own enum type. A string name throws
                // InvalidCastException.
                pd.type = (QuestTaskType)val;
                retVal = "type";
                break;

            case 4:
                pd.subType = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "subType";
                break;

            case 5:
                pd.genericIcon = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "genericIcon";
                break;

            case 6:
                pd.paramChoiceTarget = (ParamChoiceTarget)val;
                retVal = "paramChoiceTarget";
                break;

            case 7:
                pd.paramChoiceType = (ParamChoiceType)val;
                retVal = "paramChoiceType";
                break;

            case 8:
                pd.param = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "param";
                break;

            case 9:
                pd.param2 = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "param2";
                break;

            case 10:
                // Picks the possibleParams element from the next path number. The rest of the path
                // goes to that element's overload.
                int in_possibleParams = SplitField(remainingField, out remainingField);
                // As with the other object lists, the returned label drops the inner label. It
                // stays "possibleParams.10" even when the inner number matched nothing.
                OverrideValue(pd.possibleParams[in_possibleParams], remainingField, val);
                retVal = "possibleParams.10";
                break;

            case 11:
                pd.locKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "locKey";
                break;

            case 12:
                pd.paramLocClass = (ParamLocClass)val;
                retVal = "paramLocClass";
                break;

            case 13:
                pd.param2LocClass = (ParamLocClass)val;
                retVal = "param2LocClass";
                break;

            case 14:
                // The amount, price, multiplier, time and cap members from 14 to 20, and the
                // filter at 23, are all nested. Each one is edited through the overload for its
                // own type with the rest of the path.
                retVal =  "amountBaseExpression" + ":" + OverrideValue(pd.amountBaseExpression, remainingField, val);
                break;

            case 15:
                retVal =  "hardSkipPrice" + ":" + OverrideValue(pd.hardSkipPrice, remainingField, val);
                break;

            case 16:
                retVal =  "softSkipPrice" + ":" + OverrideValue(pd.softSkipPrice, remainingField, val);
                break;

            case 17:
                retVal =  "rewardValueMultiplier" + ":" + OverrideValue(pd.rewardValueMultiplier, remainingField, val);
                break;

            case 18:
                retVal =  "timePerUnitExpression" + ":" + OverrideValue(pd.timePerUnitExpression, remainingField, val);
                break;

            case 19:
                retVal =  "amountMultiplierExpression" + ":" + OverrideValue(pd.amountMultiplierExpression, remainingField, val);
                break;

            case 20:
                retVal =  "amountCapExpression" + ":" + OverrideValue(pd.amountCapExpression, remainingField, val);
                break;

            case 21:
                int in_xorCategories = SplitField(remainingField, out remainingField);
                // xorCategories and xorTaskIds both take a string or null at the position given by
                // the next path number.
                pd.xorCategories[in_xorCategories] = (String)val;
                retVal = "xorCategories.21";
                break;

            case 22:
                int in_xorTaskIds = SplitField(remainingField, out remainingField);
                pd.xorTaskIds[in_xorTaskIds] = (String)val;
                retVal = "xorTaskIds.22";
                break;

            case 23:
                retVal =  "filterExpression" + ":" + OverrideValue(pd.filterExpression, remainingField, val);
                break;


            default:
                // No change.
                break;
        }
        return retVal;
    }

   /// <summary>
   /// A quest task parameter: 1 is a plain string, while 2 and 3 pass the rest of the path into
   /// nested expressions.
   /// </summary>
   public static string OverrideValue(this ProtoDynamicQuestTaskParam pd, string field, object val)
    {
        string retVal = null;
        string remainingField;
        switch (SplitField(field, out remainingField))
        {
           
        case 1:
                pd.param = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "param";
                break;

            case 2:
                retVal =  "filterExpression" + ":" + OverrideValue(pd.filterExpression, remainingField, val);
                break;

            case 3:
                retVal =  "weightExpression" + ":" + OverrideValue(pd.weightExpression, remainingField, val);
                break;


            default:
                // No change.
                break;
        }
        return retVal;
    }

   /// <summary>
   /// Maps path numbers 2 to 6 onto an experiment. Three members are strings, one is a boolean, and
   /// validators is a list whose elements are edited through their own overload.
   /// </summary>
   public static string OverrideValue(this ProtoEosExperiment pd, string field, object val)
    {
        string retVal = null;
        string remainingField;
        switch (SplitField(field, out remainingField))
        {
           
        case 2:
                // The experiment's defaultValue, variants and variables are plain strings here, so
                // Convert.ToString stores numbers or other values in their invariant text form.
                pd.defaultValue = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "defaultValue";
                break;

            case 3:
                pd.variants = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "variants";
                break;

            case 4:
                pd.variables = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "variables";
                break;

            case 5:
                // The next path number picks which validators element to edit. Its overload's
                // label is discarded, and the result is always "validators.5".
                int in_validators = SplitField(remainingField, out remainingField);
                OverrideValue(pd.validators[in_validators], remainingField, val);
                retVal = "validators.5";
                break;

            case 6:
                // isGuild follows the Convert.ToBoolean rules: a bool or a number is accepted,
                // "True" or "False" in any case is parsed, and other strings throw.
                pd.isGuild = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "isGuild";
                break;


            default:
                // No change.
                break;
        }
        return retVal;
    }

   /// <summary>
   /// The nested validator type has its own numbering from 1 to 3. Only case 3 descends further,
   /// into the validator sub-object.
   /// </summary>
   public static string OverrideValue(this ProtoEosExperiment.ValueValidator pd, string field, object val)
    {
        string retVal = null;
        string remainingField;
        switch (SplitField(field, out remainingField))
        {
           
        case 1:
                pd.variants = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "variants";
                break;

            case 2:
                pd.variables = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "variables";
                break;

            case 3:
                // The label comes back as "validator:" plus the inner label. An inner miss still
                // leaves the bare "validator:" prefix.
                retVal =  "validator" + ":" + OverrideValue(pd.validator, remainingField, val);
                break;


            default:
                // No change.
                break;
        }
        return retVal;
    }

   /// <summary>
   /// A reward reel has only scalar members, numbered 1 to 9, so the rest of the path is never
   /// used. Item ids and loot table ids are strings, and costs and counts are Int32.
   /// </summary>
   public static string OverrideValue(this ProtoRewardReel pd, string field, object val)
    {
        string retVal = null;
        string remainingField;
        switch (SplitField(field, out remainingField))
        {
           
        case 1:
                pd.lootTableId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "lootTableId";
                break;

            case 2:
                pd.spinCostItem = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "spinCostItem";
                break;

            case 3:
                // Spin costs go through Convert.ToInt32. A double 2.5 rounds half to even, giving
                // 2, and a string that is not a whole number throws FormatException.
                pd.spinCostAmount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "spinCostAmount";
                break;

            case 4:
                pd.respinCostItem = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "respinCostItem";
                break;

            case 5:
                pd.respinCostAmount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "respinCostAmount";
                break;

            case 6:
                pd.freeSpinItem = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "freeSpinItem";
                break;

            case 7:
                pd.teaserLootTableId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "teaserLootTableId";
                break;

            case 8:
                pd.minTeaserCount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "minTeaserCount";
                break;

            case 9:
                pd.firstTeaserItemId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "firstTeaserItemId";
                break;


            default:
                // No change.
                break;
        }
        return retVal;
    }

   /// <summary>
   /// Numbering is sparse here: 2 to 12, 100 to 104, and 1000 to 1007. A number in a gap, such as
   /// 13 or 105, returns null and changes nothing.
   /// </summary>
   public static string OverrideValue(this ProtoWeeklyChallengeEventV2 pd, string field, object val)
    {
        string retVal = null;
        string remainingField;
        switch (SplitField(field, out remainingField))
        {
           
        case 2:
                // state needs val boxed as ProtoEventV2State. It is an unboxing cast, so a string
                // name or an unrelated boxed type throws InvalidCastException.
                pd.state = (ProtoEventV2State)val;
                retVal = "state";
                break;

            case 3:
                retVal =  "startTimestamp" + ":" + OverrideValue(pd.startTimestamp, remainingField, val);
                break;

            case 4:
                retVal =  "endTimestamp" + ":" + OverrideValue(pd.endTimestamp, remainingField, val);
                break;

            case 5:
                retVal =  "requirements" + ":" + OverrideValue(pd.requirements, remainingField, val);
                break;

            case 6:
                pd.levelUnlock = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "levelUnlock";
                break;

            case 7:
                int in_gemTabs = SplitField(remainingField, out remainingField);
                // gemTabs, bonusQuests, tempBuildings, thresholds, rewardTiers and
                // tournamentConfigs are all lists of objects. Each takes an index from the next
                // path number and hands the rest of the path to that element's overload.
                OverrideValue(pd.gemTabs[in_gemTabs], remainingField, val);
                retVal = "gemTabs.7";
                break;

            case 8:
                pd.introFTUEQuestId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "introFTUEQuestId";
                break;

            case 9:
                pd.endFTUEQuestId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "endFTUEQuestId";
                break;

            case 10:
                int in_bonusQuests = SplitField(remainingField, out remainingField);
                OverrideValue(pd.bonusQuests[in_bonusQuests], remainingField, val);
                retVal = "bonusQuests.10";
                break;

            case 11:
                pd.experiment = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "experiment";
                break;

            case 12:
                int in_tempBuildings = SplitField(remainingField, out remainingField);
                OverrideValue(pd.tempBuildings[in_tempBuildings], remainingField, val);
                retVal = "tempBuildings.12";
                break;

            case 100:
                // The dialog and panel members numbered 100 to 104 are plain strings, and a null
                // val stores an empty string.
                pd.GemDialog = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "GemDialog";
                break;

            case 101:
                pd.RewardDialog = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "RewardDialog";
                break;

            case 102:
                pd.CleanupDialog = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "CleanupDialog";
                break;

            case 103:
                pd.BonusRewardDialog = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "BonusRewardDialog";
                break;

            case 104:
                pd.BonusQuestProgressPanel = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "BonusQuestProgressPanel";
                break;

            case 1000:
                // These two durations use Int64, so a value such as 3000000000 fits here even
                // though it would overflow the Int32 members.
                pd.challengeTimeSeconds = Convert.ToInt64(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "challengeTimeSeconds";
                break;

            case 1001:
                pd.coolDownTimeSeconds = Convert.ToInt64(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "coolDownTimeSeconds";
                break;

            case 1002:
                pd.eventPointsItemId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "eventPointsItemId";
                break;

            case 1003:
                pd.numSlotsPerTier = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "numSlotsPerTier";
                break;

            case 1004:
                int in_thresholds = SplitField(remainingField, out remainingField);
                OverrideValue(pd.thresholds[in_thresholds], remainingField, val);
                // The label suffix is the member number 1004, not the element position. It reads
                // "thresholds.1004" for every index.
                retVal = "thresholds.1004";
                break;

            case 1005:
                int in_rewardTiers = SplitField(remainingField, out remainingField);
                OverrideValue(pd.rewardTiers[in_rewardTiers], remainingField, val);
                retVal = "rewardTiers.1005";
                break;

            case 1006:
                pd.challengeIcon = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
                retVal = "challengeIcon";
                break;

            case 1007:
                int in_tournamentConfigs = SplitField(remainingField, out remainingField);
                OverrideValue(pd.tournamentConfigs[in_tournamentConfigs], remainingField, val);
                retVal = "tournamentConfigs.1007";
                break;


            default:
                // No change.
                break;
        }
        // Besides null for unknown numbers, the returned label carries the member name, and for
        // lists the case number, but never the element index or the value written.
        return retVal;
    }

}
