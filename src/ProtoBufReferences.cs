/*
 * Declares protobuf-net data contracts for game configuration records: mill recipes and mills,
 * loot tables and their drop entries, decorations, heroes and hero houses, merchants, and order
 * boards with their item, schema, recipient and scripted-order parts. protobuf-net identifies each
 * serialized member by its ProtoMember tag, not by where it is declared, so tags can appear in any
 * order but must not be renumbered once data exists. Loot entries form an inheritance chain,
 * ProtoFixedLootInfo to ProtoBaseRandomLootInfo to ProtoRandomLootInfo or ProtoHeroLootInfo, and
 * ProtoLootTable holds one array of each leaf kind. The only logic is in a few computed
 * properties: splitting a comma list, building a loot id from groupName, and classifying heroes
 * and houses as pets.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// One mill recipe: its costs as item id and amount pairs, a wait time, the loot table or item it
/// yields, the level that unlocks it and an expression for its visibility.
/// </summary>
[ProtoContract]
public class ProtoMillRecipe {
	[ProtoMember (2, IsRequired = false)]
	public int waitTime;

	[ProtoIdReferenceValidator (typeof (ProtoLootTable), true, null)]
	[ProtoMember (3, IsRequired = false)]
	public string lootTableId;

	[ProtoIdReferenceValidator (typeof (ProtoInventoryItem), false, null)]
	[ProtoMember (4, IsRequired = false)]
	public string lootItem;

	[ProtoMember (5, IsRequired = false)]
	public int levelUnlock;

	/// <summary>
	/// costs carries tag 1 even though it is declared last; the wire format keys on the tag, so
	/// moving this declaration changes nothing, while changing the number would stop older data
	/// from filling this member.
	/// </summary>
	[ProtoMember (1, IsRequired = false)]
	[ProtoIdArrayReferenceValidator (typeof (ProtoInventoryItem), true, null)]
	public KeyValuePair<string, int>[] costs { get; set; }

	[ProtoMember (6, IsRequired = false)]
	public ProtoExpression visibleExpression { get; set; }

	/// <summary>
	/// Each constant equals the tag of the matching member, from COSTS = 1 to VISIBLE_EXPRESSION =
	/// 6, and LAST is one past the highest tag in use, here 7.
	/// </summary>
	protected enum Fields : int {
		COSTS = 1,
		TIME = 2,
		LOOT = 3,
		ITEM = 4,
		UNLOCKED_LEVEL = 5,
		VISIBLE_EXPRESSION = 6,
		LAST = 7,
	}
}

/// <summary>
/// The base loot entry: an item id with an amount, doober counts, display and level-check flags,
/// and expressions for filtering and for computing the amount; the random and hero entries below
/// inherit all of these members.
/// </summary>
[ProtoContract]
public class ProtoFixedLootInfo {
	[ProtoMember (1, IsRequired = false)]
	[ProtoIdReferenceValidator (typeof (ProtoData), true, null)]
	public string item;

	[ProtoMember (2, IsRequired = false)]
	public int amount;

	[ProtoMember (4, IsRequired = false)]
	public int dooberAmount;

	[ProtoMember (5, IsRequired = false)]
	public int maxDoober;

	/// <summary>
	/// showInUI uses tag 3 while it is declared after the members tagged 4 and 5; only the number
	/// matters for serialization.
	/// </summary>
	[ProtoMember (3, IsRequired = false)]
	public bool showInUI { get; set; }

	[ProtoMember (6, IsRequired = false)]
	public ProtoExpression filterExpression { get; set; }

	[ProtoMember (7, IsRequired = false)]
	public ProtoExpression amountExpression { get; set; }

	[ProtoMember (8, IsRequired = false)]
	public bool bypassLevelCheck { get; set; }

	[ProtoMember (9, IsRequired = false)]
	public bool allowMaxOverflow { get; set; }

	[ProtoMember (10, IsRequired = false)]
	public bool isSpecialItem { get; set; }

	/// <summary>
	/// Tags here run from 1 to 10 and LAST is 11, which is exactly where ProtoBaseRandomLootInfo's
	/// own Fields begin, so the derived entry types continue this numbering instead of reusing it.
	/// </summary>
	protected enum Fields : int {
		ITEM = 1,
		AMOUNT = 2,
		SHOW_IN_UI = 3,
		DOOBER_AMOUNT = 4,
		MAX_DOOBER = 5,
		FILTER_EXPRESSION = 6,
		AMOUNT_EXPRESSION = 7,
		BYPASS_LEVEL_CHECK = 8,
		ALLOW_MAX_OVERFLOW = 9,
		IS_SPECIAL_ITEM = 10,
		LAST = 11,
	}
}

/// <summary>
/// A loot entry that drops by chance, adding a drop rate, an expression that can compute that rate,
/// and a flag for a guarantee in the big POI skip case.
/// </summary>
[ProtoDerivedFromData (401, typeof (ProtoFixedLootInfo))]
[ProtoContract]
public class ProtoBaseRandomLootInfo : ProtoFixedLootInfo {
	[ProtoMember (11, IsRequired = false)]
	public float dropRate;

	/// <summary>
	/// firstTimeFlag has no ProtoMember attribute, so protobuf-net neither writes nor reads it; any
	/// value it holds is set by code rather than loaded from data.
	/// </summary>
	public string firstTimeFlag;

	[ProtoMember (12, IsRequired = false)]
	public ProtoExpression dropRateExpression { get; set; }

	[ProtoMember (14, IsRequired = false)]
	public bool guaranteeWithBigPOISkip { get; set; }

	/// <summary>
	/// These constants continue from the base class's LAST = 11 and end with LAST = 15; both
	/// ProtoRandomLootInfo and ProtoHeroLootInfo then start their own constants at 15.
	/// </summary>
	protected enum Fields : int {
		DROP_RATE = 11,
		DROP_RATE_EXPRESSION = 12,
		USE_PUSH_PULL = 13,
		GUARANTEE_WITH_BIG_POISKIP = 14,
		LAST = 15,
	}
}

[ProtoContract]
[ProtoDerivedFromData (411, typeof (ProtoBaseRandomLootInfo))]
public class ProtoRandomLootInfo : ProtoBaseRandomLootInfo {
	/// <summary>
	/// xorGroup uses tag 15, the same number as ProtoHeroLootInfo.hero; the two are sibling types,
	/// so each tag belongs to a different contract and they do not collide.
	/// </summary>
	[ProtoMember (15, IsRequired = false)]
	public string xorGroup;

	/// <summary>
	/// ownerBoostId has no ProtoMember attribute, so it is not part of the serialized form.
	/// </summary>
	public string ownerBoostId;

	protected enum Fields : int {
		XOR_GROUP = 15,
		LAST = 16,
	}
}

[ProtoDerivedFromData (412, typeof (ProtoBaseRandomLootInfo))]
[ProtoContract]
public class ProtoHeroLootInfo : ProtoBaseRandomLootInfo {
	[ProtoMember (15, IsRequired = false)]
	public string hero;

	[ProtoMember (16, IsRequired = false)]
	public int addAmount;

	[ProtoMember (17, IsRequired = false)]
	public bool firstTimeGuarantee;

	/// <summary>
	/// heroType here is a plain string, unlike ProtoHero.heroType, which is the HeroType enum; code
	/// comparing the two has to convert between them.
	/// </summary>
	[ProtoMember (18, IsRequired = false)]
	public string heroType { get; set; }

	/// <summary>
	/// Same layout as the sibling random entry: the constants start at 15, the base class's LAST,
	/// and HERO_TYPE = 18 gives LAST = 19.
	/// </summary>
	protected enum Fields : int {
		HERO = 15,
		ADD_AMOUNT = 16,
		FIRST_TIME_GUARANTEE = 17,
		HERO_TYPE = 18,
		LAST = 19,
	}
}

[ProtoDerivedFromData (201, typeof (ProtoData))]
[ProtoLootTableValidator]
[ProtoContract]
public class ProtoLootTable : ProtoData, IProtoLootTable {
	[ProtoMember (2, IsRequired = false)]
	public ProtoFixedLootInfo[] fixedDrops;

	[ProtoMember (3, IsRequired = false)]
	public ProtoRandomLootInfo[] randomDrops;

	[ProtoMember (4, IsRequired = false)]
	public ProtoHeroLootInfo[] heroDrops;

	/// <summary>
	/// Setting all three drop arrays to empty arrays means a newly constructed table never exposes
	/// null for a drop kind, so code can loop over them without null checks.
	/// </summary>
	public ProtoLootTable () {
		fixedDrops = new ProtoFixedLootInfo[0];
		randomDrops = new ProtoRandomLootInfo[0];
		heroDrops = new ProtoHeroLootInfo[0];
	}

	[IconReferenceValidator]
	[ProtoMember (5, IsRequired = false)]
	public string icon { get; set; }

	[ProtoMember (6, IsRequired = false)]
	[ResourcePathValidator]
	public string prefab { get; set; }

	[ProtoMember (7, IsRequired = false)]
	[ProtoIdArrayReferenceValidator (typeof (ProtoInventoryItem), true, null)]
	public KeyValuePair<string, int>[] purchaseCosts { get; set; }

	/// <summary>
	/// groups holds the raw comma-separated text as it is stored; read it through Groups to get the
	/// separate names.
	/// </summary>
	[ProtoMember (8, IsRequired = false)]
	public string groups { get; set; }

	/// <summary>
	/// Splits groups on commas with no trimming or removal of empty parts: "a,b" gives ["a","b"],
	/// "a, b" gives ["a"," b"], and "a,,b" yields an empty middle entry. Null or empty groups
	/// returns null rather than an empty array, so callers must check for null.
	/// </summary>
	public string[] Groups {
		get {
			if (!string.IsNullOrEmpty (groups)) {
				return groups.Split (new char[] { ',' });
			}
			return null;
		}
	}
}

[ProtoContract]
[ProtoDerivedFromData (202, typeof (ProtoMarketItem))]
public class ProtoDecoration : ProtoMarketItem, IProtoItem, IProtoPrefab {
	[IconReferenceValidator]
	[ProtoMember (2, IsRequired = false)]
	public string icon { get; set; }

	[ResourcePathValidator (DataValidatorProblemSeverity.Error)]
	[PrefabMeshValidator (new string[] { "FV2_Buildings", "FV2_Buildings2", "FV2_Buildings3" }, 40)]
	[ProtoMember (3, IsRequired = false)]
	public string prefab { get; set; }

	[ProtoMember (4, IsRequired = false)]
	public ProtoExpression groupLimitExpression { get; set; }
}

[ProtoMillValidator]
[ProtoDerivedFromData (204, typeof (ProtoMarketItem))]
[ProtoContract]
public class ProtoMill : ProtoMarketItem, IProtoItem, IProtoPrefab, IProtoVisual, IProtoMultiStageBuilding, IProtoMarketLimitedTime {
	/// <summary>
	/// Each element is a full ProtoMillRecipe message serialized under tag 2, so an entry's costs
	/// and loot travel inside this building's record.
	/// </summary>
	[ProtoMember (2, IsRequired = false)]
	public ProtoMillRecipe[] recipeList { get; set; }

	[PrefabMVBinderValidator]
	[ProtoMember (17, IsRequired = false)]
	[ResourcePathValidator (DataValidatorProblemSeverity.Error)]
	[PrefabMeshValidator (510)]
	public string prefab { get; set; }

	[IconReferenceValidator]
	[ProtoMember (19, IsRequired = false)]
	public string icon { get; set; }

	[ProtoMember (52, IsRequired = false)]
	[ProtoIdReferenceValidator (typeof (ProtoSound), false, null)]
	public string collectSound { get; set; }

	[ProtoMember (45, IsRequired = false)]
	[ProtoIdReferenceValidator (typeof (ProtoSound), false, null)]
	public string onTapToolInteractSound { get; set; }

	[ProtoIdReferenceValidator (typeof (ProtoSound), false, null)]
	[ProtoMember (46, IsRequired = false)]
	public string onTapToolCompleteSound { get; set; }

	[ProtoMember (57, IsRequired = false)]
	public bool allowKeyBuyout { get; set; }

	[ProtoIdReferenceValidator (typeof (ProtoRuin), false, null)]
	[ProtoMember (66, IsRequired = false)]
	public string ruinId { get; set; }

	[ProtoMember (67, IsRequired = false)]
	public string groupDisplayName { get; set; }

	[ProtoMember (21, IsRequired = false)]
	public int constructionTimeSeconds { get; set; }

	[ProtoMember (22, IsRequired = false)]
	public int constructionAccelerationCashCost { get; set; }

	[ProtoIdReferenceValidator (typeof (ProtoLootTable), false, null)]
	[ProtoMember (30, IsRequired = false)]
	public string constructionLoot { get; set; }

	[ProtoMember (60, IsRequired = false)]
	public ProtoExpression limitedTimeExpression { get; set; }

	[ProtoMember (68, IsRequired = false)]
	public ProtoExpression limitedTimeDuration { get; set; }

	[PrefabMeshValidator (510)]
	[ResourcePathValidator]
	[ProtoMember (58, IsRequired = false)]
	public string visual { get; set; }

	[ProtoMember (59, IsRequired = false)]
	[ResourcePathValidator]
	public string visualUI { get; set; }

	[ProtoMember (61, IsRequired = false)]
	[ResourcePathValidator]
	public string altVisual { get; set; }

	[ProtoMember (62, IsRequired = false)]
	[ResourcePathValidator]
	public string altVisualUI { get; set; }

	[ProtoMember (63, IsRequired = false)]
	public ProtoExpression altVisualExpression { get; set; }

	[ProtoMember (64, IsRequired = false)]
	public bool startHarvestable { get; set; }

	[ProtoMember (65, IsRequired = false)]
	public int finishCostOverride { get; set; }

	/// <summary>
	/// Builds the id from the inherited groupName: groupName "Orchard" gives
	/// "Orchard_FullyGrownHarvested_loot". C# concatenation treats a null groupName as empty,
	/// giving "_FullyGrownHarvested_loot". Only the id is built here; it is never checked against
	/// existing loot tables.
	/// </summary>
	public string GetFullyGrownHarvestedLootTableId () {
		return groupName + "_FullyGrownHarvested_loot";
	}

	[ProtoMember (69, IsRequired = false)]
	[ResourcePathValidator]
	public string visualHeadUI { get; set; }
}

[ProtoHeroValidator]
[ProtoDerivedFromData (205, typeof (ProtoMarketItem))]
[ProtoContract]
public class ProtoHero : ProtoMarketItem, IProtoItem, IProtoPrefab, IProtoVisual, IProtoMarketLimitedTime {
	/// <summary>
	/// specialItems starts as an empty array, so a hero built by this constructor never has a null
	/// list of special items.
	/// </summary>
	public ProtoHero () {
		specialItems = new string[0];
	}

	[ProtoMember (31, IsRequired = false)]
	public string gender { get; set; }

	/// <summary>
	/// Marked IsRequired, so protobuf-net writes heroType even when it holds the enum's default
	/// value; visualUI and visualHeadUI are marked the same way.
	/// </summary>
	[ProtoMember (32, IsRequired = true)]
	public HeroType heroType { get; set; }

	[ProtoMember (33, IsRequired = false)]
	public int sortPriority { get; set; }

	[ProtoIdReferenceValidator (typeof (ProtoRuin), false, typeof (IProtoMarketItem))]
	[ProtoMember (34, IsRequired = false)]
	public string unlockWithRuin { get; set; }

	[ProtoMember (35, IsRequired = false)]
	[ProtoIdReferenceValidator (typeof (ProtoHeroHouse), false, typeof (ProtoRuin))]
	public string heroHouse { get; set; }

	[ProtoMember (36, IsRequired = false)]
	public int reservedHeroHousePosition { get; set; }

	[ProtoMember (43, IsRequired = false)]
	public string overrideHeroId { get; set; }

	/// <summary>
	/// overridenByHeroId has no ProtoMember attribute and is not serialized, unlike overrideHeroId
	/// just above it, which uses tag 43.
	/// </summary>
	public string overridenByHeroId { get; set; }

	[ProtoMember (22, IsRequired = false)]
	[ProtoIdArrayReferenceValidator (typeof (ProtoInventoryItem), false, null)]
	public string[] specialItems { get; set; }

	[ProtoMember (45, IsRequired = false)]
	public string expirationMotdId { get; set; }

	[StringReferenceValidator ("Dialogs", 0, true)]
	[ProtoMember (46, IsRequired = false)]
	public string customPurchaseLocKey { get; set; }

	[ProtoMember (47, IsRequired = false)]
	public bool isTemp { get; set; }

	[PrefabMeshValidator (600)]
	[ProtoMember (37, IsRequired = false)]
	[ResourcePathValidator]
	public string visual { get; set; }

	[ProtoMember (38, IsRequired = true)]
	[ResourcePathValidator]
	public string visualUI { get; set; }

	[ResourcePathValidator]
	[ProtoMember (39, IsRequired = false)]
	public string altVisual { get; set; }

	[ProtoMember (40, IsRequired = false)]
	[ResourcePathValidator]
	public string altVisualUI { get; set; }

	[ProtoMember (41, IsRequired = false)]
	public ProtoExpression altVisualExpression { get; set; }

	[ResourcePathValidator]
	[ProtoMember (42, IsRequired = true)]
	public string visualHeadUI { get; set; }

	[ProtoMember (2, IsRequired = false)]
	[IconReferenceValidator]
	public string icon { get; set; }

	[ProtoMember (3, IsRequired = false)]
	[ResourcePathValidator (DataValidatorProblemSeverity.Error)]
	public string prefab { get; set; }

	[ProtoMember (21, IsRequired = false)]
	public ProtoExpression limitedTimeExpression { get; set; }

	[ProtoMember (23, IsRequired = false)]
	public ProtoExpression limitedTimeDuration { get; set; }

	[ProtoMember (24, IsRequired = false)]
	public ProtoExpression lendingEligibilityExpression { get; set; }

	[ProtoMember (25, IsRequired = false)]
	public bool canLend { get; set; }

	[ProtoMember (26, IsRequired = false)]
	public string nameColor { get; set; }

	[ProtoMember (27, IsRequired = false)]
	public string purchaseConfirmPrefab { get; set; }

	[ProtoMember (28, IsRequired = false)]
	public float purchaseConfirmAnchorScale { get; set; }

	/// <summary>
	/// True for exactly four HeroType values: Dog, Cat, Collectible and LimitedTime. Every other
	/// value, Human included, counts as not a pet, so a new HeroType member is treated as not a pet
	/// until it is added here.
	/// </summary>
	public bool IsPet {
		get {
			return heroType == HeroType.Dog || heroType == HeroType.Cat || heroType == HeroType.Collectible || heroType == HeroType.LimitedTime;
		}
	}
}

[ProtoDerivedFromData (231, typeof (ProtoMarketItem))]
[ProtoContract]
public class ProtoHeroHouse : ProtoMarketItem, IProtoItem, IProtoPrefab, IProtoMultiStageBuilding {
	/// <summary>
	/// Each entry is a TypeOfHero wrapper message rather than a bare enum, so every element
	/// serializes as its own message holding one required heroType.
	/// </summary>
	[ProtoMember (25, IsRequired = false)]
	public List<ProtoHeroHouse.TypeOfHero> heroTypes;

	[ProtoMember (26, IsRequired = false)]
	public ProtoExpression visualUnlockExpression;

	[IconReferenceValidator]
	[ProtoMember (2, IsRequired = false)]
	public string icon { get; set; }

	[ResourcePathValidator (DataValidatorProblemSeverity.Error)]
	[PrefabMeshValidator (180)]
	[ProtoMember (3, IsRequired = false)]
	public string prefab { get; set; }

	[ProtoMember (29, IsRequired = false)]
	public string customIntroMotd { get; set; }

	[ProtoMember (30, IsRequired = false)]
	public bool isTempHero { get; set; }

	[ProtoMember (21, IsRequired = false)]
	public int constructionTimeSeconds { get; set; }

	[ProtoMember (22, IsRequired = false)]
	public int constructionAccelerationCashCost { get; set; }

	[ProtoIdReferenceValidator (typeof (ProtoLootTable), false, null)]
	[ProtoMember (24, IsRequired = false)]
	public string constructionLoot { get; set; }

	/// <summary>
	/// Returns false when heroTypes is null, but true for an empty list, because the loop never
	/// runs and the flag stays true. Any entry of HeroType.Human makes it false; a list of only Dog
	/// and Cat gives true.
	/// </summary>
	public bool IsPetHouse {
		get {
			bool isPetHouse = true;
			if (heroTypes == null) {
				return false;
			}
			foreach (ProtoHeroHouse.TypeOfHero typeOfHero in heroTypes) {
				if (typeOfHero.heroType == HeroType.Human) {
					isPetHouse = false;
					break;
				}
			}
			return isPetHouse;
		}
	}

	/// <summary>
	/// Returns isTempHero unchanged.
	/// </summary>
	public bool IsTempHouse {
		get {
			return isTempHero;
		}
	}

	/// <summary>
	/// Wraps one HeroType so a list of them can be serialized as repeated messages; heroType is
	/// marked required, so it is written even when it holds the enum's default value.
	/// </summary>
	[ProtoContract]
	public class TypeOfHero {
		[ProtoMember (1, IsRequired = true)]
		public HeroType heroType { get; set; }
	}
}

[ProtoDerivedFromData (206, typeof (ProtoMarketItem))]
[ProtoContract]
public class ProtoMerchant : ProtoMarketItem, IProtoItem, IProtoPrefab, IProtoMultiStageBuilding, IProtoOpenClosed {
	/// <summary>
	/// levels starts as an empty array, so a new merchant never exposes null levels.
	/// </summary>
	public ProtoMerchant () {
		levels = new ProtoMerchantLevel[0];
	}

	[ProtoMember (17, IsRequired = false)]
	[ResourcePathValidator (DataValidatorProblemSeverity.Error)]
	public string prefab { get; set; }

	[ProtoMember (19, IsRequired = false)]
	[IconReferenceValidator]
	public string icon { get; set; }

	[ProtoMember (34, IsRequired = false)]
	public int maxOffers { get; set; }

	[ProtoMember (35, IsRequired = false)]
	public int minOffers { get; set; }

	[ProtoMember (36, IsRequired = false)]
	public int offerWaitSeconds { get; set; }

	[ProtoMember (38, IsRequired = false)]
	public int activeSeconds { get; set; }

	[ProtoMember (39, IsRequired = false)]
	public int waitSeconds { get; set; }

	[ProtoMember (40, IsRequired = false)]
	public int canDismissLevel { get; set; }

	[ProtoMember (46, IsRequired = false)]
	public ProtoMerchantSource[] sources { get; set; }

	[ProtoMember (49, IsRequired = false)]
	public float goldBonusMultiplier { get; set; }

	[ProtoMember (50, IsRequired = false)]
	public float xpBonusMultiplier { get; set; }

	[ProtoMember (51, IsRequired = false)]
	public bool checkCraftingAbility { get; set; }

	[ProtoMember (52, IsRequired = false)]
	public ProtoExpression openExpression { get; set; }

	[ProtoMember (21, IsRequired = false)]
	public int constructionTimeSeconds { get; set; }

	[ProtoMember (22, IsRequired = false)]
	public int constructionAccelerationCashCost { get; set; }

	[ProtoIdReferenceValidator (typeof (ProtoLootTable), false, null)]
	[ProtoMember (31, IsRequired = false)]
	public string constructionLoot { get; set; }

	[ProtoMember (53, IsRequired = false)]
	public ProtoMerchantLevel[] levels { get; set; }
}

[ProtoDerivedFromData (253, typeof (ProtoData))]
[ProtoContract]
[ProtoOrderboardValidator]
public class ProtoOrderboard : ProtoData {
	/// <summary>
	/// All six array members start empty, so code that reads a newly constructed board never sees
	/// null for them.
	/// </summary>
	public ProtoOrderboard () {
		defaultItemSources = new ProtoOrderItemSource[0];
		orderSchemaSources = new ProtoOrderSchemaSource[0];
		possibleRecipients = new ProtoOrderRecipient[0];
		scriptedOrderSequences = new ProtoScriptedOrder[0];
		creationMinutesBucketSettings = new string[0];
		schemaIdBucketMappings = new string[0];
	}

	[ProtoMember (2, IsRequired = false)]
	public ProtoOrderItemSource[] defaultItemSources { get; set; }

	[ProtoMember (3, IsRequired = false)]
	public ProtoOrderSchemaSource[] orderSchemaSources { get; set; }

	[ProtoMember (4, IsRequired = false)]
	public float rewardMultiplier { get; set; }

	[ProtoMember (5, IsRequired = false)]
	public ProtoExpression globalMaxNumTasksExpression { get; set; }

	[ProtoMember (6, IsRequired = false)]
	public ProtoExpression allowWorkshopRepeatsExpression { get; set; }

	[ProtoMember (7, IsRequired = false)]
	public ProtoExpression globalMaxNumRepeatsExpression { get; set; }

	[ProtoMember (8, IsRequired = false)]
	public ProtoExpression reactivationTriggerExpression { get; set; }

	[ProtoMember (9, IsRequired = false)]
	public ProtoExpression isUnlockedExpression { get; set; }

	[ProtoMember (10, IsRequired = false)]
	public int orderLogMaxSeconds { get; set; }

	[ProtoMember (11, IsRequired = false)]
	public string tuningsPrefix { get; set; }

	[ProtoMember (12, IsRequired = false)]
	public string orderSequenceId { get; set; }

	[ProtoMember (13, IsRequired = false)]
	public ProtoScriptedOrder[] scriptedOrderSequences { get; set; }

	[ProtoMember (14, IsRequired = false)]
	public string scriptedRewardSchemaId { get; set; }

	[ProtoMember (15, IsRequired = false)]
	public bool chooseSchemaByIndex { get; set; }

	[ProtoMember (21, IsRequired = false)]
	public ProtoOrderRecipient[] possibleRecipients { get; set; }

	[ProtoMember (22, IsRequired = false)]
	public string backupSchemaId { get; set; }

	[ProtoMember (23, IsRequired = false)]
	public float deliveryWaitSeconds { get; set; }

	[ProtoMember (24, IsRequired = false)]
	public ProtoExpression numOrderSlotsExpression { get; set; }

	[ProtoMember (25, IsRequired = false)]
	public ProtoExpression allowSkippingExpression { get; set; }

	[ProtoMember (26, IsRequired = false)]
	public ProtoExpression skipRefreshSecondsExpression { get; set; }

	[ProtoMember (31, IsRequired = false)]
	public bool sellOrdersWholesale { get; set; }

	[ProtoMember (32, IsRequired = false)]
	public float successBonusXPRatio { get; set; }

	[ProtoMember (33, IsRequired = false)]
	public int cratesPerOrder { get; set; }

	[SkipSpreadsheetColumnMapping]
	[ProtoMember (35, IsRequired = false)]
	public string[] creationMinutesBucketSettings { get; set; }

	[ProtoMember (36, IsRequired = false)]
	[SkipSpreadsheetColumnMapping]
	public string[] schemaIdBucketMappings { get; set; }

	[ProtoMember (37, IsRequired = false)]
	public ProtoExpression shouldUseLastBucketExpression { get; set; }

	[ProtoMember (51, IsRequired = false)]
	public bool isTimed { get; set; }

	[ProtoMember (52, IsRequired = false)]
	public string bulkRewardLootTableId { get; set; }

	[ProtoMember (53, IsRequired = false)]
	public bool shouldResetActiveTimeOnFirstSeen { get; set; }
}

[ProtoContract]
public class ProtoOrderItemSource {
	[ProtoMember (1, IsRequired = false)]
	public string itemId { get; set; }

	[ProtoMember (2, IsRequired = false)]
	public OrderItemSourceType type { get; set; }

	[ProtoMember (4, IsRequired = false)]
	public ProtoExpression chooseWeight { get; set; }

	[ProtoMember (5, IsRequired = false)]
	public ProtoExpression maxGlobalRepeats { get; set; }

	[ProtoMember (6, IsRequired = false)]
	public int hideUntilLevel { get; set; }

	[ProtoMember (7, IsRequired = false)]
	public ProtoExpression minQuantityExpression { get; set; }

	[ProtoMember (8, IsRequired = false)]
	public ProtoExpression maxQuantityExpression { get; set; }

	/// <summary>
	/// runtimeChooseWeight has no ProtoMember attribute, so it is not serialized; any value it
	/// holds is set by code, separate from the serialized chooseWeight expression.
	/// </summary>
	public int runtimeChooseWeight { get; set; }
}

[ProtoContract]
public class ProtoOrderSchemaSource {
	[ProtoMember (1, IsRequired = false)]
	public string schemaId { get; set; }

	[ProtoMember (2, IsRequired = false)]
	public ProtoExpression percentChanceExpression { get; set; }
}

[ProtoContract]
public class ProtoOrderRecipient {
	[ProtoMember (1, IsRequired = false)]
	public string orderRecipientId { get; set; }

	[ProtoMember (2, IsRequired = false)]
	public string icon { get; set; }

	[ProtoMember (3, IsRequired = false)]
	public ProtoExpression unlockExpression { get; set; }

	[ProtoMember (4, IsRequired = false)]
	public int pathIndex { get; set; }
}

[ProtoContract]
public class ProtoScriptedOrder {
	[ProtoMember (1, IsRequired = false)]
	public string sequenceId { get; set; }

	[ProtoMember (2, IsRequired = false)]
	public string tasks { get; set; }

	[ProtoMember (3, IsRequired = false)]
	public string rewards { get; set; }

	[ProtoMember (4, IsRequired = false)]
	public string recipientId { get; set; }
}
