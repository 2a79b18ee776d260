/*
 * Applies one value to one member of a Connect4 event, leaderboard, treasure hunt, prize box or
 * game-of-chance configuration object, which is addressed by a field path. Every method has the
 * same shape: SplitField returns a number that picks the member, and through its out argument it
 * replaces field with what is left of the path. Scalar members take val converted with the
 * invariant culture. Nested objects and collection elements receive the rest of the path and val
 * through their own OverrideValue, so one path can pass down through several of these methods.
 * Each method returns a short label for what it handled, or null when the number matches no case.
 */
using System;
using System.Globalization;

public static partial class PelneVexSerializer2Overrides
{
	/// <summary>
	/// Entry point for a Connect4 event. As a worked case, if SplitField yields 7 and then 2,
	/// element 2 of gemTabs receives whatever path remains after both pieces have been consumed.
	/// </summary>
	public static string OverrideValue(this ProtoConnect4EventV2 pd, string field, object val) 
	{
		
		// A null result means the selector matched none of the listed members.
		string log = null;
		// Because field is reassigned through the out argument, each nested call sees only the
		// rest of the path. Each level consumes one piece, so the same variable is passed on
		// shorter at every step.
		switch (SplitField(field, out field)) 
		{
			case 2: 
				// This is an unboxing cast, not a conversion. val must be a boxed
				// ProtoEventV2State or its exact underlying type. A string, or a boxed value of a
				// different integral type, throws InvalidCastException.
				pd.state = (ProtoEventV2State)val;
				log = "state";
				break;
			case 3: 
				// The nested call's label is appended after the "startTimestamp:" prefix. If the
				// nested call returns null, string concatenation treats null as empty, so the
				// result is the bare prefix rather than null. A non-null result here therefore
				// does not prove that the nested member was set.
				log = "startTimestamp:" + pd.startTimestamp.OverrideValue(field, val);
				break;
			case 4: 
				log = "endTimestamp:" + pd.endTimestamp.OverrideValue(field, val);
				break;
			case 5: 
				log = "requirements:" + pd.requirements.OverrideValue(field, val);
				break;
			case 6: 
				// Convert.ToInt32 accepts numeric types and strings parsed with the invariant
				// number format. Fractional numbers are rounded to the nearest even value, so 2.5
				// becomes 2 and 3.5 becomes 4. Values outside the Int32 range throw
				// OverflowException, and strings that cannot be parsed throw FormatException.
				pd.levelUnlock = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "levelUnlock";
				break;
			case 7: 
				// A second SplitField call reads the element index. After it, field holds only the
				// path inside that element.
				var i7 = SplitField(field, out field);
				pd.gemTabs[i7].OverrideValue(field, val);
				// Unlike nested objects, the element's own label is discarded here. The returned
				// label holds the member name and its selector number rather than the index, so
				// "gemTabs.7" comes back for every element.
				log = "gemTabs.7";
				break;
			case 8: 
				// Convert.ToString with the invariant provider formats numbers without
				// culture-specific separators. A double 1.5 is stored as "1.5" whatever culture
				// the process runs under.
				pd.introFTUEQuestId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "introFTUEQuestId";
				break;
			case 9: 
				pd.endFTUEQuestId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "endFTUEQuestId";
				break;
			case 10: 
				var i10 = SplitField(field, out field);
				pd.bonusQuests[i10].OverrideValue(field, val);
				log = "bonusQuests.10";
				break;
			case 11: 
				pd.experiment = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "experiment";
				break;
			case 12: 
				var i12 = SplitField(field, out field);
				pd.tempBuildings[i12].OverrideValue(field, val);
				log = "tempBuildings.12";
				break;
			case 100: 
				pd.GemDialog = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "GemDialog";
				break;
			case 101: 
				pd.RewardDialog = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "RewardDialog";
				break;
			case 102: 
				pd.CleanupDialog = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "CleanupDialog";
				break;
			case 103: 
				pd.BonusRewardDialog = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "BonusRewardDialog";
				break;
			case 104: 
				pd.BonusQuestProgressPanel = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "BonusQuestProgressPanel";
				break;
			case 1000: 
				var i1000 = SplitField(field, out field);
				pd.phases[i1000].OverrideValue(field, val);
				log = "phases.1000";
				break;
			case 1001: 
				var i1001 = SplitField(field, out field);
				// offerSets holds plain strings, so val is cast directly to string. A non-string
				// val throws InvalidCastException, and a null val is stored as null.
				pd.offerSets[i1001] = (string)val;
				log = "offerSets.1001";
				break;
			case 1002: 
				pd.eventPointsItem = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "eventPointsItem";
				break;
			case 1003: 
				pd.OrderBoardDialog = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "OrderBoardDialog";
				break;
			case 1004: 
				// The three pointsReward members (selectors 1004–1006) and the three
				// prizeBoxReward members (1007–1009) are each set independently. Nothing here
				// keeps them consistent with one another.
				pd.pointsReward1x = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "pointsReward1x";
				break;
			case 1005: 
				pd.pointsReward2x = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "pointsReward2x";
				break;
			case 1006: 
				pd.pointsReward3x = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "pointsReward3x";
				break;
			case 1007: 
				pd.prizeBoxReward1x = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "prizeBoxReward1x";
				break;
			case 1008: 
				pd.prizeBoxReward2x = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "prizeBoxReward2x";
				break;
			case 1009: 
				pd.prizeBoxReward3x = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "prizeBoxReward3x";
				break;
			case 1010: 
				var i1010 = SplitField(field, out field);
				pd.subRewards[i1010].OverrideValue(field, val);
				log = "subRewards.1010";
				break;
			case 1011: 
				pd.sideQuestLine = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "sideQuestLine";
				break;
		}
		return log;
	}
	/// <summary>
	/// Handles sub-reward elements, which are reached through selector 1010 of the Connect4 event.
	/// </summary>
	public static string OverrideValue(this ProtoConnect4SubReward pd, string field, object val) 
	{
		
		string log = null;
		switch (SplitField(field, out field)) 
		{
			case 2: 
				pd.pointsId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "pointsId";
				break;
			case 3: 
				pd.pointsAmount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "pointsAmount";
				break;
			case 4: 
				pd.prizeBoxId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "prizeBoxId";
				break;
		}
		return log;
	}
	/// <summary>
	/// Handles phase elements, which are reached through selector 1000 of the Connect4 event. All
	/// three members are strings.
	/// </summary>
	public static string OverrideValue(this ProtoConnect4EventV2Phase pd, string field, object val) 
	{
		
		string log = null;
		switch (SplitField(field, out field)) 
		{
			case 2: 
				pd.phaseId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "phaseId";
				break;
			case 3: 
				pd.rewardsLootTableId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "rewardsLootTableId";
				break;
			case 4: 
				pd.phaseQuestId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "phaseQuestId";
				break;
		}
		return log;
	}
	/// <summary>
	/// minLevel and maxLevel are written separately, so setting one is never checked against the
	/// other. Selectors 8 and 9 have no case and return null.
	/// </summary>
	public static string OverrideValue(this ProtoConnect4OfferSet pd, string field, object val) 
	{
		
		string log = null;
		switch (SplitField(field, out field)) 
		{
			case 2: 
				pd.minLevel = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "minLevel";
				break;
			case 3: 
				pd.maxLevel = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "maxLevel";
				break;
			case 4: 
				log = "requirements:" + pd.requirements.OverrideValue(field, val);
				break;
			case 5: 
				pd.fastFinishTimeSeconds = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "fastFinishTimeSeconds";
				break;
			case 6: 
				pd.fastFinishBonus = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "fastFinishBonus";
				break;
			case 7: 
				pd.buyThroughPrice = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "buyThroughPrice";
				break;
			case 10: 
				var i10 = SplitField(field, out field);
				pd.offers[i10].OverrideValue(field, val);
				log = "offers.10";
				break;
			case 11: 
				pd.priority = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "priority";
				break;
		}
		return log;
	}
	/// <summary>
	/// Handles a single offer inside an offer set, reached through that set's selector 10.
	/// </summary>
	public static string OverrideValue(this ProtoConnect4Offer pd, string field, object val) 
	{
		
		string log = null;
		switch (SplitField(field, out field)) 
		{
			case 1: 
				pd.id = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "id";
				break;
			case 2: 
				pd.item = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "item";
				break;
			case 3: 
				pd.amount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "amount";
				break;
			case 4: 
				pd.points = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "points";
				break;
			case 5: 
				pd.coins = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "coins";
				break;
			case 6: 
				pd.xp = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "xp";
				break;
			case 7: 
				// Convert.ToBoolean accepts "True" or "false" in any letter case, and it accepts
				// numbers, where any non-zero value is true. Other strings, such as "1" or "yes",
				// throw FormatException.
				pd.isJackpot = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "isJackpot";
				break;
			case 8: 
				// The same unboxing rule as the event state applies: val must already be a boxed
				// Connect4OfferState.
				pd.initialState = (Connect4OfferState)val;
				log = "initialState";
				break;
		}
		return log;
	}
	/// <summary>
	/// Selectors 2 through 104 match the Connect4 event one for one, member names included; only
	/// the 1000-range members differ. The two methods share no code, so an edit to a shared case in
	/// one does not reach the other.
	/// </summary>
	public static string OverrideValue(this ProtoLeaderboardEventV2 pd, string field, object val) 
	{
		
		string log = null;
		switch (SplitField(field, out field)) 
		{
			case 2: 
				pd.state = (ProtoEventV2State)val;
				log = "state";
				break;
			case 3: 
				log = "startTimestamp:" + pd.startTimestamp.OverrideValue(field, val);
				break;
			case 4: 
				log = "endTimestamp:" + pd.endTimestamp.OverrideValue(field, val);
				break;
			case 5: 
				log = "requirements:" + pd.requirements.OverrideValue(field, val);
				break;
			case 6: 
				pd.levelUnlock = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "levelUnlock";
				break;
			case 7: 
				var i7 = SplitField(field, out field);
				pd.gemTabs[i7].OverrideValue(field, val);
				log = "gemTabs.7";
				break;
			case 8: 
				pd.introFTUEQuestId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "introFTUEQuestId";
				break;
			case 9: 
				pd.endFTUEQuestId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "endFTUEQuestId";
				break;
			case 10: 
				var i10 = SplitField(field, out field);
				pd.bonusQuests[i10].OverrideValue(field, val);
				log = "bonusQuests.10";
				break;
			case 11: 
				pd.experiment = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "experiment";
				break;
			case 12: 
				var i12 = SplitField(field, out field);
				pd.tempBuildings[i12].OverrideValue(field, val);
				log = "tempBuildings.12";
				break;
			case 100: 
				pd.GemDialog = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "GemDialog";
				break;
			case 101: 
				pd.RewardDialog = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "RewardDialog";
				break;
			case 102: 
				pd.CleanupDialog = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "CleanupDialog";
				break;
			case 103: 
				pd.BonusRewardDialog = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "BonusRewardDialog";
				break;
			case 104: 
				pd.BonusQuestProgressPanel = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "BonusQuestProgressPanel";
				break;
			// leaderboardStages uses selector 1000, the same number that phases uses on the
			// Connect4 event. The same path therefore means a different member depending on the
			// root type.
			case 1000: 
				var i1000 = SplitField(field, out field);
				pd.leaderboardStages[i1000].OverrideValue(field, val);
				log = "leaderboardStages.1000";
				break;
			case 1002: 
				pd.eventPointsItemId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "eventPointsItemId";
				break;
			case 1003: 
				pd.currentStageZRuntime = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "currentStageZRuntime";
				break;
		}
		return log;
	}
	/// <summary>
	/// Only leaderboardId, at selector 2, can be overridden on a stage.
	/// </summary>
	public static string OverrideValue(this ProtoLeaderboardStage pd, string field, object val) 
	{
		
		string log = null;
		switch (SplitField(field, out field)) 
		{
			case 2: 
				pd.leaderboardId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "leaderboardId";
				break;
		}
		return log;
	}
	/// <summary>
	/// The legacy leaderboard numbers its selectors from 1, whereas both V2 events start at 2.
	/// </summary>
	public static string OverrideValue(this ProtoLeaderboardLegacy pd, string field, object val) 
	{
		
		string log = null;
		switch (SplitField(field, out field)) 
		{
			case 1: 
				// startTime and endTime are nested objects, so the path continues into their own
				// OverrideValue instead of taking val directly.
				log = "startTime:" + pd.startTime.OverrideValue(field, val);
				break;
			case 2: 
				log = "endTime:" + pd.endTime.OverrideValue(field, val);
				break;
			case 3: 
				pd.leaderboardServerKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "leaderboardServerKey";
				break;
			case 4: 
				log = "tierSelector:" + pd.tierSelector.OverrideValue(field, val);
				break;
			case 5: 
				pd.leaderboardOverrideZruntime = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "leaderboardOverrideZruntime";
				break;
			case 6: 
				// Reward tiers are addressed by index in the same way as the event collections,
				// and the tier's own label is dropped.
				var i6 = SplitField(field, out field);
				pd.rewardTiers[i6].OverrideValue(field, val);
				log = "rewardTiers.6";
				break;
			case 7: 
				pd.inventoryPointKey = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "inventoryPointKey";
				break;
		}
		return log;
	}
	public static string OverrideValue(this ProtoLeaderboardRewardTier pd, string field, object val) 
	{
		
		string log = null;
		switch (SplitField(field, out field)) 
		{
			case 2: 
				pd.tierId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "tierId";
				break;
			case 3: 
				pd.lootTableId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "lootTableId";
				break;
			case 4: 
				pd.iconName = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "iconName";
				break;
			case 5: 
				// Because of the invariant format, Convert.ToSingle parses a string such as "0.25"
				// only with a dot as the decimal separator. Doubles are narrowed to float
				// precision.
				pd.rankPercentile = Convert.ToSingle(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "rankPercentile";
				break;
		}
		return log;
	}
	/// <summary>
	/// Only limit, at selector 2, is reachable; any other selector returns null.
	/// </summary>
	public static string OverrideValue(this ProtoBoostGroup pd, string field, object val) 
	{
		
		string log = null;
		switch (SplitField(field, out field)) 
		{
			case 2: 
				pd.limit = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "limit";
				break;
		}
		return log;
	}
	/// <summary>
	/// Only hero, at selector 2, is reachable.
	/// </summary>
	public static string OverrideValue(this ProtoSeaSector pd, string field, object val) 
	{
		
		string log = null;
		switch (SplitField(field, out field)) 
		{
			case 2: 
				pd.hero = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "hero";
				break;
		}
		return log;
	}
	/// <summary>
	/// Handles search-tool elements, which are reached through selector 6 of a treasure hunt.
	/// </summary>
	public static string OverrideValue(this ProtoTreasureHuntTool pd, string field, object val) 
	{
		
		string log = null;
		switch (SplitField(field, out field)) 
		{
			case 1: 
				pd.tool = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "tool";
				break;
			case 2: 
				pd.searchTime = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "searchTime";
				break;
			case 3: 
				pd.lootTableId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "lootTableId";
				break;
			case 4: 
				// searchTimeExpression is a separate nested object from searchTime, so setting one
				// leaves the other unchanged.
				log = "searchTimeExpression:" + pd.searchTimeExpression.OverrideValue(field, val);
				break;
		}
		return log;
	}
	/// <summary>
	/// Handles animation elements, which are reached through selector 7 of a treasure hunt. Every
	/// member except priority is a string.
	/// </summary>
	public static string OverrideValue(this ProtoTreasureHuntAnim pd, string field, object val) 
	{
		
		string log = null;
		switch (SplitField(field, out field)) 
		{
			case 1: 
				pd.id = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "id";
				break;
			case 2: 
				pd.prefabPath = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "prefabPath";
				break;
			case 3: 
				pd.parent = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "parent";
				break;
			case 4: 
				pd.attachPoint = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "attachPoint";
				break;
			case 5: 
				pd.priority = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "priority";
				break;
			case 6: 
				pd.multiGroup = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "multiGroup";
				break;
		}
		return log;
	}
	/// <summary>
	/// Holds three nested expression members and two indexed collections. The collections forward
	/// to the tool and animation methods above. Selector 1 has no case.
	/// </summary>
	public static string OverrideValue(this ProtoTreasureHunt pd, string field, object val) 
	{
		
		string log = null;
		switch (SplitField(field, out field)) 
		{
			case 2: 
				log = "requirements:" + pd.requirements.OverrideValue(field, val);
				break;
			case 3: 
				pd.experimentVariant = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "experimentVariant";
				break;
			case 4: 
				log = "progressExpression:" + pd.progressExpression.OverrideValue(field, val);
				break;
			case 5: 
				log = "completeExpression:" + pd.completeExpression.OverrideValue(field, val);
				break;
			case 6: 
				var i6 = SplitField(field, out field);
				pd.searchTools[i6].OverrideValue(field, val);
				log = "searchTools.6";
				break;
			case 7: 
				var i7 = SplitField(field, out field);
				pd.searchAnims[i7].OverrideValue(field, val);
				log = "searchAnims.7";
				break;
		}
		return log;
	}
	/// <summary>
	/// lootOrDeckIds and lootOrDeckAmounts use separate selectors, 3 and 6. Changing an id
	/// therefore does not touch the amount at the same index.
	/// </summary>
	public static string OverrideValue(this ProtoPrizeBox pd, string field, object val) 
	{
		
		string log = null;
		switch (SplitField(field, out field)) 
		{
			case 2: 
				pd.prizeBoxDialogPrefab = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "prizeBoxDialogPrefab";
				break;
			case 3: 
				var i3 = SplitField(field, out field);
				// This is a direct cast, so val must be a string or null.
				pd.lootOrDeckIds[i3] = (string)val;
				log = "lootOrDeckIds.3";
				break;
			case 4: 
				pd.prizeBoxPrefab = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "prizeBoxPrefab";
				break;
			case 5: 
				pd.groupId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "groupId";
				break;
			case 6: 
				var i6 = SplitField(field, out field);
				// This is an unboxing cast to int, so a boxed long, a double or a string throws
				// InvalidCastException. The Convert calls elsewhere, by contrast, accept any
				// numeric type.
				pd.lootOrDeckAmounts[i6] = (int)val;
				log = "lootOrDeckAmounts.6";
				break;
			case 7: 
				pd.statKingdom = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "statKingdom";
				break;
			case 8: 
				pd.ignoreBlobSave = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "ignoreBlobSave";
				break;
			case 9: 
				pd.showDialogImmediately = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "showDialogImmediately";
				break;
			case 10: 
				pd.icon = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "icon";
				break;
			case 11: 
				pd.visual3D = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "visual3D";
				break;
			case 12: 
				pd.consumeItem = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "consumeItem";
				break;
		}
		return log;
	}
	/// <summary>
	/// Has nested expression members at selectors 3, 12 and 17. pickCosts elements are forwarded to
	/// the PickCost method below.
	/// </summary>
	public static string OverrideValue(this ProtoGameOfChance pd, string field, object val) 
	{
		
		string log = null;
		switch (SplitField(field, out field)) 
		{
			case 2: 
				pd.weightedListOfLootTables = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "weightedListOfLootTables";
				break;
			case 3: 
				log = "enabledExpression:" + pd.enabledExpression.OverrideValue(field, val);
				break;
			case 4: 
				pd.initialPickCount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "initialPickCount";
				break;
			case 7: 
				// Stored as a float through Convert.ToSingle. Nothing here limits the value to the
				// 0–1 range.
				pd.chanceOfRevealAll = Convert.ToSingle(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "chanceOfRevealAll";
				break;
			case 8: 
				pd.canUseCredits = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "canUseCredits";
				break;
			case 9: 
				pd.revealAllIcon = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "revealAllIcon";
				break;
			case 10: 
				var i10 = SplitField(field, out field);
				pd.pickCosts[i10].OverrideValue(field, val);
				log = "pickCosts.10";
				break;
			case 11: 
				break;
			case 12: 
				log = "costModifierExpression:" + pd.costModifierExpression.OverrideValue(field, val);
				break;
			case 13: 
				pd.numberOfRewards = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "numberOfRewards";
				break;
			case 14: 
				// These two members are Int64, so Convert.ToInt64 accepts values beyond the Int32
				// range. Fractional inputs still round to the nearest even value, as with the
				// Int32 members.
				pd.purchaseCostResetDuration = Convert.ToInt64(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "purchaseCostResetDuration";
				break;
			case 15: 
				pd.freeGameCooldown = Convert.ToInt64(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "freeGameCooldown";
				break;
			case 16: 
				pd.gameName = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "gameName";
				break;
			case 17: 
				log = "visibleExpression:" + pd.visibleExpression.OverrideValue(field, val);
				break;
		}
		return log;
	}
	/// <summary>
	/// PurchaseCost has the same two selectors and conversions as PickCost. PickCost is the one
	/// that the game-of-chance method forwards pickCosts elements to.
	/// </summary>
	public static string OverrideValue(this ProtoGameOfChance.PurchaseCost pd, string field, object val) 
	{
		
		string log = null;
		switch (SplitField(field, out field)) 
		{
			case 1: 
				pd.itemName = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "itemName";
				break;
			case 2: 
				pd.itemAmount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "itemAmount";
				break;
		}
		return log;
	}
	public static string OverrideValue(this ProtoGameOfChance.PickCost pd, string field, object val) 
	{
		
		string log = null;
		switch (SplitField(field, out field)) 
		{
			case 1: 
				pd.itemName = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "itemName";
				break;
			case 2: 
				pd.itemAmount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "itemAmount";
				break;
		}
		return log;
	}
	public static string OverrideValue(this ProtoWeightedListOfProtoIds pd, string field, object val) 
	{
		
		string log = null;
		var num = SplitField(field, out field);
		switch (num) 
		{
			case 2: 
				break;
		}
		return log;
	}
	/// <summary>
	/// weight is a float and maxCount is an int, and neither is range-checked here.
	/// customExpression is a nested object that receives the rest of the path.
	/// </summary>
	public static string OverrideValue(this ProtoWeightedListOfProtoIds.Entry pd, string field, object val) 
	{
		
		string log = null;
		switch (SplitField(field, out field)) 
		{
			case 1: 
				pd.protoId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "protoId";
				break;
			case 2: 
				pd.weight = Convert.ToSingle(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "weight";
				break;
			case 3: 
				pd.maxCount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "maxCount";
				break;
			case 4: 
				log = "customExpression:" + pd.customExpression.OverrideValue(field, val);
				break;
		}
		return log;
	}
	/// <summary>
	/// Selector 2 reads a string key and stores val under that key in specialItems. The label
	/// includes the key, so a key gems gives "specialItems.gems".
	/// </summary>
	public static string OverrideValue(this ProtoGameOfChanceGlobalSettings pd, string field, object val) 
	{
		
		string log = null;
		switch (SplitField(field, out field)) 
		{
			case 1: 
				break;
			case 2: 
				// Unlike the indexed collections, this selector uses SplitFieldString, so the next
				// piece of the path is read as text rather than as a number.
				var key2 = SplitFieldString(field, out field);
				// The whole SpecialItem is replaced by a cast, so val must already be a
				// SpecialItem object. The cast does not merge val into any existing entry.
				pd.specialItems[key2] = (ProtoGameOfChanceGlobalSettings.SpecialItem)val;
				log = "specialItems." + key2;
				break;
			case 3: 
				break;
		}
		return log;
	}
	/// <summary>
	/// The range bounds are set one at a time, and min is never checked against max.
	/// </summary>
	public static string OverrideValue(this ProtoGameOfChanceGlobalSettings.Range pd, string field, object val) 
	{
		
		string log = null;
		switch (SplitField(field, out field)) 
		{
			case 1: 
				pd.min = Convert.ToSingle(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "min";
				break;
			case 2: 
				pd.max = Convert.ToSingle(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "max";
				break;
		}
		return log;
	}
	/// <summary>
	/// Both members are Int32 and are converted the same way as the other Int32 members in this
	/// file.
	/// </summary>
	public static string OverrideValue(this ProtoGameOfChanceGlobalSettings.SpecialItem pd, string field, object val) 
	{
		
		string log = null;
		switch (SplitField(field, out field)) 
		{
			case 1: 
				pd.minRequiredAmount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "minRequiredAmount";
				break;
			case 2: 
				pd.leaderboardItemValue = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "leaderboardItemValue";
				break;
		}
		return log;
	}
	/// <summary>
	/// Selector 1 stores an int price under a string key, read in the same way as the specialItems
	/// keys.
	/// </summary>
	public static string OverrideValue(this ProtoGameOfChanceGlobalSettings.CreditPackage pd, string field, object val) 
	{
		
		string log = null;
		switch (SplitField(field, out field)) 
		{
			case 1: 
				var key1 = SplitFieldString(field, out field);
				// This is an unboxing cast, so val must be a boxed int exactly. A boxed long or a
				// numeric string throws InvalidCastException.
				pd.price[key1] = (int)val;
				log = "price." + key1;
				break;
			case 2: 
				pd.creditAmount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
				log = "creditAmount";
				break;
		}
		return log;
	}
}
