/*
 * Applies one override value at a time to leaderboard, league, weekly challenge, blob upgrade,
 * message, community link and critter data objects, changing the passed object in place. Each
 * extension method reads the first selector of the field path with SplitField, which also hands
 * back the rest of the path. A switch maps that number to one member. Leaf members take the
 * converted value, while nested objects, list elements and subtype casts pass the rest of the path
 * and the same value down to another OverrideValue. Each method returns a key naming what it
 * changed, or null when the selector matches none of its cases.
 */
using System;
using System.Globalization;

public static partial class PelneVexSerializer2Overrides
{
    /// <summary>
    /// Sets one tuning value on a weekly challenge threshold. Example: a path whose selectors are
    /// 11 then 2, with a boxed float 1.5, stores 1.5 in madMultipliers[2] and returns
    /// "madMultipliers.11".
    /// </summary>
    public static string OverrideValue(this ProtoWeeklyChallengeEventV2Threshold pd, string field, object val)
    {
        // Stays null unless a case runs, so an unmatched selector leaves pd unchanged and the
        // caller gets null.
        string key = null;
        // SplitField overwrites field with the rest of the path, so each case below sees only the
        // selectors after this one.
        switch(SplitField(field, out field))
        {
            // For a nested object, the rest of the path goes to its own OverrideValue and the
            // returned key is prefixed with the member name. If the inner call returns null,
            // string concatenation still yields "tierBaseValue:" with nothing after it.
            // tierBaseValue must be non-null whenever the inner method reaches one of its cases,
            // since that method reads members of it.
            case 3: key = "tierBaseValue:" + pd.tierBaseValue.OverrideValue(field, val); break;
            // The next selector is the element index. The value is unboxed with a plain cast, so
            // val must already be a boxed float; a boxed double or int throws
            // InvalidCastException, and an index outside the collection throws too. The key
            // carries the field number 4, not the index, so overrides of different elements report
            // the same key.
            case 4: { int idx = SplitField(field, out field); pd.tierMultipliers[idx] = (float)val; } key = "tierMultipliers.4"; break;
            // Convert accepts numbers of other types as well as strings, and strings are parsed
            // with invariant rules, so the decimal separator is always '.' whatever the machine's
            // culture.
            case 5: pd.prevProgressPercentSubtract = Convert.ToSingle(val, CultureInfo.InvariantCulture.NumberFormat); key = "prevProgressPercentSubtract"; break;
            case 6: pd.prevProgressPercentMultiplier = Convert.ToSingle(val, CultureInfo.InvariantCulture.NumberFormat); key = "prevProgressPercentMultiplier"; break;
            // Convert.ToInt32 rounds fractional input to the nearest even integer, so 7.5 becomes
            // 8 and 6.5 becomes 6. It throws OverflowException for values outside the int range.
            case 7: pd.LvlPctAdd_MinLvl = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat); key = "LvlPctAdd_MinLvl"; break;
            case 8: pd.LvlPctAdd_MaxLvl = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat); key = "LvlPctAdd_MaxLvl"; break;
            case 9: pd.LvlPctAdd_MinPct = Convert.ToSingle(val, CultureInfo.InvariantCulture.NumberFormat); key = "LvlPctAdd_MinPct"; break;
            case 10: pd.LvlPctAdd_MaxPct = Convert.ToSingle(val, CultureInfo.InvariantCulture.NumberFormat); key = "LvlPctAdd_MaxPct"; break;
            case 11: { int idx = SplitField(field, out field); pd.madMultipliers[idx] = (float)val; } key = "madMultipliers.11"; break;
            // A string val is returned as it is; the format provider only matters when a number or
            // other convertible value is turned into text.
            case 12: pd.experimentName = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "experimentName"; break;
            // Same shape as tierMultipliers, but the elements are ints, so val must be a boxed
            // int; a boxed long or a numeric string throws InvalidCastException.
            case 13: { int idx = SplitField(field, out field); pd.variants[idx] = (int)val; } key = "variants.13"; break;
        }
        return key;
    }
    /// <summary>
    /// Sets a tournament's string ids or passes the rest of the path to one buff reel element.
    /// </summary>
    public static string OverrideValue(this ProtoWeeklyChallengeTournament pd, string field, object val)
    {
        string key = null;
        switch(SplitField(field, out field))
        {
            case 1: pd.id = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "id"; break;
            // The element is changed through its own OverrideValue, but the key that call returns
            // is discarded. The caller only gets "tournamentBuffReels.2", with neither the index
            // nor the inner member.
            case 2: { int idx = SplitField(field, out field); pd.tournamentBuffReels[idx].OverrideValue(field, val); } key = "tournamentBuffReels.2"; break;
            case 3: pd.fauxLeaderboardId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "fauxLeaderboardId"; break;
            case 4: pd.realLeaderboardId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "realLeaderboardId"; break;
        }
        return key;
    }
    /// <summary>
    /// Sets reward tier fields. tierIdx follows the ToInt32 rounding and overflow rules described
    /// above.
    /// </summary>
    public static string OverrideValue(this ProtoWeeklyChallengeRewardTier pd, string field, object val)
    {
        string key = null;
        switch(SplitField(field, out field))
        {
            case 2: pd.tierIdx = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat); key = "tierIdx"; break;
            case 3: pd.lootTableId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "lootTableId"; break;
            case 4: pd.experimentName = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "experimentName"; break;
            // As with thresholds, the key holds the field number 5 rather than the index, and val
            // must be a boxed int.
            case 5: { int idx = SplitField(field, out field); pd.variants[idx] = (int)val; } key = "variants.5"; break;
        }
        return key;
    }
    /// <summary>
    /// Routes an upgrade override either to toVersion or into one of four nested upgrade objects.
    /// Their keys come back prefixed with the member name. For example, selectors 6 then 1 with a
    /// text key reach the heroes mapping and return "heroesUpgrade:mappings." followed by that key.
    /// </summary>
    public static string OverrideValue(this ProtoBlobUpgrade pd, string field, object val)
    {
        string key = null;
        switch(SplitField(field, out field))
        {
            case 2: break;
            case 3: pd.toVersion = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat); key = "toVersion"; break;
            // Each nested upgrade object must be non-null for its inner method to set anything;
            // the inner method reads its members.
            case 4: key = "expansionsUpgrade:" + pd.expansionsUpgrade.OverrideValue(field, val); break;
            case 5: key = "entitiesUpgrade:" + pd.entitiesUpgrade.OverrideValue(field, val); break;
            case 6: key = "heroesUpgrade:" + pd.heroesUpgrade.OverrideValue(field, val); break;
            case 7: key = "entityTransformsUpgrade:" + pd.entityTransformsUpgrade.OverrideValue(field, val); break;
        }
        return key;
    }
    /// <summary>
    /// Sets message display fields. All of them are text except the three target offsets.
    /// </summary>
    public static string OverrideValue(this ProtoGenericMotdData pd, string field, object val)
    {
        string key = null;
        switch(SplitField(field, out field))
        {
            case 2: pd.title_locKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "title_locKey"; break;
            case 3: pd.subtitle_locKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "subtitle_locKey"; break;
            case 4: pd.button_locKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "button_locKey"; break;
            case 5: pd.button_messageName = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "button_messageName"; break;
            case 6: pd.content1_title_locKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "content1_title_locKey"; break;
            case 7: pd.content1_desc_locKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "content1_desc_locKey"; break;
            case 8: pd.content1_image = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "content1_image"; break;
            case 9: pd.content1_visualHeadUI = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "content1_visualHeadUI"; break;
            case 10: pd.content2_title_locKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "content2_title_locKey"; break;
            case 11: pd.content2_desc_locKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "content2_desc_locKey"; break;
            case 12: pd.content2_image = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "content2_image"; break;
            case 13: pd.content2_visualHeadUI = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "content2_visualHeadUI"; break;
            case 14: pd.content3_title_locKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "content3_title_locKey"; break;
            case 15: pd.content3_desc_locKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "content3_desc_locKey"; break;
            case 16: pd.content3_image = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "content3_image"; break;
            case 17: pd.content3_visualHeadUI = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "content3_visualHeadUI"; break;
            case 18: pd.target_map_entity = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "target_map_entity"; break;
            // The offsets and zoom are the only float members here. An int or a numeric string
            // such as "2" converts to 2f.
            case 19: pd.target_offset_x = Convert.ToSingle(val, CultureInfo.InvariantCulture.NumberFormat); key = "target_offset_x"; break;
            case 20: pd.target_offset_y = Convert.ToSingle(val, CultureInfo.InvariantCulture.NumberFormat); key = "target_offset_y"; break;
            case 21: pd.target_offset_zoom = Convert.ToSingle(val, CultureInfo.InvariantCulture.NumberFormat); key = "target_offset_zoom"; break;
        }
        return key;
    }
    /// <summary>
    /// Sets the three text fields of a community link.
    /// </summary>
    public static string OverrideValue(this ProtoCommunityLink pd, string field, object val)
    {
        string key = null;
        switch(SplitField(field, out field))
        {
            case 2: pd.title_locKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "title_locKey"; break;
            case 3: pd.image_name = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "image_name"; break;
            case 4: pd.link_URL = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "link_URL"; break;
        }
        return key;
    }
    /// <summary>
    /// Selectors 263, 264 and 270 pick a concrete subtype, cast pd to it and let that type's
    /// OverrideValue read the rest of the path. Selectors 2 to 4 set the shared timing fields
    /// directly. Example: selectors 263 then 100 with val 3600 set periodSeconds to 3600 through
    /// the periodic overload and return "periodSeconds" with no prefix.
    /// </summary>
    public static string OverrideValue(this ProtoAbstractLeaderboard pd, string field, object val)
    {
        string key = null;
        switch(SplitField(field, out field))
        {
            // The cast throws InvalidCastException when pd is not actually that subtype, so the
            // selector must match pd's runtime type. The subtype's key is returned unprefixed,
            // unlike nested object keys.
            case 263: key = ((ProtoPeriodicLeaderboard)pd).OverrideValue(field, val); break;
            case 264: key = ((ProtoFauxPeriodicLeaderboard)pd).OverrideValue(field, val); break;
            case 270: key = ((ProtoRealLeaderboard)pd).OverrideValue(field, val); break;
            case 2: pd.durationSeconds = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat); key = "durationSeconds"; break;
            // startDateTimestamp is a 64-bit field, so it uses Convert.ToInt64 and accepts values
            // past the int range that ToInt32 would reject.
            case 3: pd.startDateTimestamp = Convert.ToInt64(val, CultureInfo.InvariantCulture.NumberFormat); key = "startDateTimestamp"; break;
            case 4: pd.updateFrequencySeconds = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat); key = "updateFrequencySeconds"; break;
        }
        return key;
    }
    /// <summary>
    /// Repeats the timing cases of the abstract level, adds periodSeconds at 100, and forwards 264
    /// and 270 to the faux and real subtypes by cast. A path from the abstract level can therefore
    /// run 263, 264, 201 to set curvesPrefabName on a faux leaderboard.
    /// </summary>
    public static string OverrideValue(this ProtoPeriodicLeaderboard pd, string field, object val)
    {
        string key = null;
        switch(SplitField(field, out field))
        {
            // Throws InvalidCastException if pd is a periodic leaderboard of another runtime type.
            case 264: key = ((ProtoFauxPeriodicLeaderboard)pd).OverrideValue(field, val); break;
            case 270: key = ((ProtoRealLeaderboard)pd).OverrideValue(field, val); break;
            case 2: pd.durationSeconds = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat); key = "durationSeconds"; break;
            case 3: pd.startDateTimestamp = Convert.ToInt64(val, CultureInfo.InvariantCulture.NumberFormat); key = "startDateTimestamp"; break;
            case 4: pd.updateFrequencySeconds = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat); key = "updateFrequencySeconds"; break;
            case 100: pd.periodSeconds = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat); key = "periodSeconds"; break;
        }
        return key;
    }
    /// <summary>
    /// Handles the timing fields, participant and league id lists and a curves prefab name. There
    /// are no further subtype selectors at this level.
    /// </summary>
    public static string OverrideValue(this ProtoFauxPeriodicLeaderboard pd, string field, object val)
    {
        string key = null;
        switch(SplitField(field, out field))
        {
            case 2: pd.durationSeconds = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat); key = "durationSeconds"; break;
            case 3: pd.startDateTimestamp = Convert.ToInt64(val, CultureInfo.InvariantCulture.NumberFormat); key = "startDateTimestamp"; break;
            case 4: pd.updateFrequencySeconds = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat); key = "updateFrequencySeconds"; break;
            case 100: pd.periodSeconds = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat); key = "periodSeconds"; break;
            // The list elements are strings set by a plain cast, so val must be a string; any
            // other type throws InvalidCastException instead of being converted.
            case 200: { int idx = SplitField(field, out field); pd.potentialParticipantProtoIds[idx] = (string)val; } key = "potentialParticipantProtoIds.200"; break;
            case 201: pd.curvesPrefabName = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "curvesPrefabName"; break;
            // leagueProtoIds uses selector 202 here but 201 on the real leaderboard, and each key
            // carries its own number.
            case 202: { int idx = SplitField(field, out field); pd.leagueProtoIds[idx] = (string)val; } key = "leagueProtoIds.202"; break;
        }
        return key;
    }
    /// <summary>
    /// Selectors 266 and 271 switch to the faux and real league overloads by cast; 2 and 4 set the
    /// fields those overloads also handle.
    /// </summary>
    public static string OverrideValue(this ProtoLeague pd, string field, object val)
    {
        string key = null;
        switch(SplitField(field, out field))
        {
            // The cast throws if pd is not a ProtoFauxLeague, and the inner key is returned
            // without a prefix.
            case 266: key = ((ProtoFauxLeague)pd).OverrideValue(field, val); break;
            case 271: key = ((ProtoRealLeague)pd).OverrideValue(field, val); break;
            case 2: pd.numParticipants = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat); key = "numParticipants"; break;
            case 4: pd.iconName = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "iconName"; break;
        }
        return key;
    }
    /// <summary>
    /// Sets faux league fields, including a nested requirements object and two element lists.
    /// </summary>
    public static string OverrideValue(this ProtoFauxLeague pd, string field, object val)
    {
        string key = null;
        switch(SplitField(field, out field))
        {
            case 2: pd.numParticipants = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat); key = "numParticipants"; break;
            case 4: pd.iconName = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "iconName"; break;
            // If the inner call matches nothing, the result is "entryRequirements:" with nothing
            // after it.
            case 100: key = "entryRequirements:" + pd.entryRequirements.OverrideValue(field, val); break;
            // val must be a string for this plain cast.
            case 101: { int idx = SplitField(field, out field); pd.rankRewardLootIds[idx] = (string)val; } key = "rankRewardLootIds.101"; break;
            // The element is overridden through its own OverrideValue. Its key is dropped, as with
            // the tournament buff reels.
            case 102: { int idx = SplitField(field, out field); pd.weeklychallengeTuningThreshholds[idx].OverrideValue(field, val); } key = "weeklychallengeTuningThreshholds.102"; break;
        }
        return key;
    }
    /// <summary>
    /// Sets a fake leaderboard member's display text and score-update settings. The interval
    /// follows the ToInt32 rounding and overflow rules.
    /// </summary>
    public static string OverrideValue(this ProtoFauxLeaderboardMember pd, string field, object val)
    {
        string key = null;
        switch(SplitField(field, out field))
        {
            case 2: pd.portraitName = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "portraitName"; break;
            case 3: pd.nameLocKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "nameLocKey"; break;
            case 4: pd.scoreUpdateIntervalSeconds = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat); key = "scoreUpdateIntervalSeconds"; break;
            case 5: pd.scoreUpdateCurveId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "scoreUpdateCurveId"; break;
        }
        return key;
    }
    /// <summary>
    /// Handles timing fields, a server key, a league id list, a nested matchmaking score and
    /// noLeaguesId.
    /// </summary>
    public static string OverrideValue(this ProtoRealLeaderboard pd, string field, object val)
    {
        string key = null;
        switch(SplitField(field, out field))
        {
            case 2: pd.durationSeconds = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat); key = "durationSeconds"; break;
            case 3: pd.startDateTimestamp = Convert.ToInt64(val, CultureInfo.InvariantCulture.NumberFormat); key = "startDateTimestamp"; break;
            case 4: pd.updateFrequencySeconds = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat); key = "updateFrequencySeconds"; break;
            case 100: pd.periodSeconds = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat); key = "periodSeconds"; break;
            case 200: pd.leaderboardServerKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "leaderboardServerKey"; break;
            case 201: { int idx = SplitField(field, out field); pd.leagueProtoIds[idx] = (string)val; } key = "leagueProtoIds.201"; break;
            // matchmakingScore must be non-null when the inner method reaches a case. A null inner
            // key leaves "matchmakingScore:" alone.
            case 202: key = "matchmakingScore:" + pd.matchmakingScore.OverrideValue(field, val); break;
            case 203: pd.noLeaguesId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "noLeaguesId"; break;
        }
        return key;
    }
    /// <summary>
    /// Sets real league fields: text and int leaves, two lists of nested elements, and one enum.
    /// </summary>
    public static string OverrideValue(this ProtoRealLeague pd, string field, object val)
    {
        string key = null;
        switch(SplitField(field, out field))
        {
            case 2: pd.numParticipants = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat); key = "numParticipants"; break;
            case 4: pd.iconName = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "iconName"; break;
            case 100: pd.tierPrefix = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "tierPrefix"; break;
            // Elements of tiers and rewards receive the rest of the path. Their returned keys are
            // dropped, so the caller sees only the list name and field number.
            case 101: { int idx = SplitField(field, out field); pd.tiers[idx].OverrideValue(field, val); } key = "tiers.101"; break;
            case 102: { int idx = SplitField(field, out field); pd.rewards[idx].OverrideValue(field, val); } key = "rewards.102"; break;
            case 104: pd.promoteRank = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat); key = "promoteRank"; break;
            case 105: pd.demoteRank = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat); key = "demoteRank"; break;
            case 107: pd.leagueIcon = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "leagueIcon"; break;
            // The enum is set by a plain cast with no parsing, so a name given as text is not
            // accepted. val must be a boxed value that unboxes to LeagueCategory.
            case 108: pd.leagueCategory = (LeagueCategory)val; key = "leagueCategory"; break;
            case 109: pd.leagueLevel = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat); key = "leagueLevel"; break;
            case 110: pd.promoteLootTableId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "promoteLootTableId"; break;
        }
        return key;
    }
    /// <summary>
    /// A tier has two text ids and a nested requirements object. The nested key is prefixed with
    /// "requirements:".
    /// </summary>
    public static string OverrideValue(this ProtoRealLeagueTier pd, string field, object val)
    {
        string key = null;
        switch(SplitField(field, out field))
        {
            case 2: pd.tierPrefix = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "tierPrefix"; break;
            case 3: pd.tierId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "tierId"; break;
            case 4: key = "requirements:" + pd.requirements.OverrideValue(field, val); break;
        }
        return key;
    }
    /// <summary>
    /// Sets a reward's id, rank and loot table. rank goes through ToInt32 with its rounding and
    /// overflow rules.
    /// </summary>
    public static string OverrideValue(this ProtoRealLeagueReward pd, string field, object val)
    {
        string key = null;
        switch(SplitField(field, out field))
        {
            case 2: pd.id = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "id"; break;
            case 3: pd.rank = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat); key = "rank"; break;
            case 5: pd.lootTableId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "lootTableId"; break;
        }
        return key;
    }
    /// <summary>
    /// Holds a single dictionary member, addressed by a text key instead of a numeric index.
    /// </summary>
    public static string OverrideValue(this ProtoBlobExpansionsUpgrade pd, string field, object val)
    {
        string key = null;
        switch(SplitField(field, out field))
        {
            // SplitFieldString takes the next path segment as a text key. The indexer assignment
            // adds the entry or replaces an existing one. Unlike the list cases, the returned key
            // includes that dictionary key.
            case 1: { string idx = SplitFieldString(field, out field); pd.mappings[idx] = (string)val; key = "mappings." + idx; } break;
        }
        return key;
    }
    /// <summary>
    /// Works the same way as the expansions mapping override.
    /// </summary>
    public static string OverrideValue(this ProtoBlobEntitiesUpgrade pd, string field, object val)
    {
        string key = null;
        switch(SplitField(field, out field))
        {
            case 1: { string idx = SplitFieldString(field, out field); pd.mappings[idx] = (string)val; key = "mappings." + idx; } break;
        }
        return key;
    }
    public static string OverrideValue(this ProtoBlobEntityTransformsUpgrade pd, string field, object val)
    {
        string key = null;
        switch(SplitField(field, out field))
        {
            case 1: break;
        }
        return key;
    }
    /// <summary>
    /// Sets the three text fields of one entity transform entry.
    /// </summary>
    public static string OverrideValue(this ProtoBlobEntityTransformsUpgrade.ProtoBlobEntityTransformsUpgradeEntry pd, string field, object val)
    {
        string key = null;
        switch(SplitField(field, out field))
        {
            case 1: pd.entityName = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "entityName"; break;
            case 2: pd.propertyName = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "propertyName"; break;
            case 3: pd.propertyValue = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "propertyValue"; break;
        }
        return key;
    }
    /// <summary>
    /// Works the same way as the expansions mapping override.
    /// </summary>
    public static string OverrideValue(this ProtoBlobHeroesUpgrade pd, string field, object val)
    {
        string key = null;
        switch(SplitField(field, out field))
        {
            case 1: { string idx = SplitFieldString(field, out field); pd.mappings[idx] = (string)val; key = "mappings." + idx; } break;
        }
        return key;
    }
    /// <summary>
    /// Mixes text and int leaves, two dictionaries, one list of nested levels and an enum on a
    /// critter habitat.
    /// </summary>
    public static string OverrideValue(this ProtoCritterHabitat pd, string field, object val)
    {
        string key = null;
        switch(SplitField(field, out field))
        {
            // The dictionary value is cast straight to ProtoCritterHabitatFeed, so val must
            // already be that type. The key includes the text key taken from the path.
            case 2: { string idx = SplitFieldString(field, out field); pd.feeds[idx] = (ProtoCritterHabitatFeed)val; key = "feeds." + idx; } break;
            case 3: pd.icon = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "icon"; break;
            case 4: pd.xpItem = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "xpItem"; break;
            // Each level element is overridden through its own OverrideValue. The key reports only
            // "levels.5".
            case 5: { int idx = SplitField(field, out field); pd.levels[idx].OverrideValue(field, val); } key = "levels.5"; break;
            // val must be a boxed int for this unboxing cast. A new text key adds an entry and an
            // existing key is replaced.
            case 6: { string idx = SplitFieldString(field, out field); pd.expansionCosts[idx] = (int)val; key = "expansionCosts." + idx; } break;
            // The enum nested in the habitat type is set by a plain cast, so text names are not
            // parsed.
            case 7: pd.uiBackground = (ProtoCritterHabitat.UI_BACKGROUND)val; key = "uiBackground"; break;
            case 9: pd.levelUnlock = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat); key = "levelUnlock"; break;
            case 10: pd.constructionTimeSeconds = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat); key = "constructionTimeSeconds"; break;
            case 11: pd.constructionAccelerationCashCost = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat); key = "constructionAccelerationCashCost"; break;
            case 12: pd.constructionLoot = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "constructionLoot"; break;
            case 13: pd.defaultCritterUIBackground = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "defaultCritterUIBackground"; break;
        }
        return key;
    }
    /// <summary>
    /// Sets one habitat level's xp requirement and reward fields. xp follows the ToInt32 rules.
    /// </summary>
    public static string OverrideValue(this ProtoCritterHabitatLevel pd, string field, object val)
    {
        string key = null;
        switch(SplitField(field, out field))
        {
            case 1: pd.xp = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat); key = "xp"; break;
            case 2: pd.rewardLocKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "rewardLocKey"; break;
            case 3: pd.rewardIcon = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "rewardIcon"; break;
            case 4: pd.bonusLootTable = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "bonusLootTable"; break;
        }
        return key;
    }
    /// <summary>
    /// Sets critter visuals, loot, rarity, requirements and sounds. The rarity enum and drop icon
    /// list are set by direct casts.
    /// </summary>
    public static string OverrideValue(this ProtoCritter pd, string field, object val)
    {
        string key = null;
        switch(SplitField(field, out field))
        {
            case 2: pd.visual = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "visual"; break;
            case 3: pd.visualUI = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "visualUI"; break;
            case 4: pd.visualUIBackground = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "visualUIBackground"; break;
            case 5: pd.visualController = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "visualController"; break;
            case 6: pd.overrideController = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "overrideController"; break;
            case 7: pd.lootTableId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "lootTableId"; break;
            // A plain cast: val must unbox to ProtoCritter.RARITY, and no parsing from text
            // happens.
            case 8: pd.rarity = (ProtoCritter.RARITY)val; key = "rarity"; break;
            case 9: pd.habitatLevelRequired = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat); key = "habitatLevelRequired"; break;
            case 10: pd.photoItem = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "photoItem"; break;
            case 11: pd.favoriteFeedIcon = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "favoriteFeedIcon"; break;
            // The next selector is the list index and val must be a string. The key holds field
            // number 12, not the index.
            case 12: { int idx = SplitField(field, out field); pd.specialDropIcons[idx] = (string)val; } key = "specialDropIcons.12"; break;
            case 13: pd.soundIdEnter = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat); key = "soundIdEnter"; break;
            case 14: pd.lockScreenPriority = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat); key = "lockScreenPriority"; break;
        }
        return key;
    }
}
