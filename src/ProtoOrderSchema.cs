/*
 * Defines the reward-calculator kinds and the order-schema, task-builder and reward-calculator
 * contracts, with every serialized member optional. The ProtoOrderSchema constructor makes its two
 * arrays non-null, and the ProtoOrderRewardCalculator constructor sets extraMultiplier to 1.0.
 * Because the reader assigns only fields present in the stream, these starting values survive for
 * fields that are missing. Members without ProtoMember, such as allowCraftsFromSameSource,
 * maxTaskOverride, maxCraftingTimeSecondsOverride and extraMultiplier, are never written or read.
 */
using ProtoBuf;
using System;
using UnityEngine;

	/// <summary>
	/// Values are implicit, from CETable as 0 through AllMode as 5. Stored calculators carry these
	/// numbers, so inserting or reordering members changes what existing data means. A calculator
	/// with no field 1 reads as CETable.
	/// </summary>
	public enum RewardCalculatorType
	{
		CETable,
		XPRatio,
		Static,
		DynamicTable,
		LootTableBonus,
		AllMode
	}

	/// <summary>
	/// The schema uses 254 as its ProtoData link number, the same number whose sub-message
	/// ReadProtoOrderSchema reads back into the same schema.
	/// </summary>
	[ProtoContract]
	[ProtoDerivedFromData(254, typeof(ProtoData))]
	[ProtoOrderSchemaValidator]
	public class ProtoOrderSchema : ProtoData
	{
		/// <summary>
		/// Starting with empty arrays lets code that iterates taskBuilders or extraItemSources see
		/// zero items, not null, when the stream omits fields 2 or 3. Assigning null later removes
		/// that guarantee.
		/// </summary>
		public ProtoOrderSchema()
		{
			this.taskBuilders = new ProtoOrderTaskBuilder[0];
			this.extraItemSources = new ProtoOrderItemSource[0];
		}

		[ProtoMember(2, IsRequired = false)]
		public ProtoOrderTaskBuilder[] taskBuilders { get; set; }

		[ProtoMember(3, IsRequired = false)]
		public ProtoOrderItemSource[] extraItemSources {get; set;}

		[ProtoMember(4, IsRequired = false)]
		public bool useItemsAsOverride {get; set;}

		[ProtoMember(5, IsRequired = false)]
		public bool shouldFailOnNullTask {get; set;}

		[ProtoMember(6, IsRequired = false)]
		public bool allowNestedCrafts {get; set;}

		[ProtoMember(7, IsRequired = false)]
		public bool allowLevelLockedItems {get; set;}

		[ProtoMember(8, IsRequired = false)]
		public bool shouldShareFirstQuantityChosen {get; set;}

		[ProtoMember(9, IsRequired = false)]
		public ProtoOrderRewardCalculator rewardCalculator {get; set;}

		[ProtoMember(10, IsRequired = false)]
		public bool rerollSchemasOnFail {get; set;}

		[ProtoMember(11, IsRequired = false)]
		public bool skipRandomizeTasks {get; set;}

		[ProtoMember(12, IsRequired = false)]
		public string completeTimestampId {get; set;}

		[ProtoMember(13, IsRequired = false)]
		public string skipTimestampId {get; set;}

		/// <summary>
		/// Has no ProtoMember, so it is never serialized and is false after any read unless code
		/// sets it.
		/// </summary>
		public bool allowCraftsFromSameSource { get; set; }

		/// <summary>
		/// The numTasksRange value still arrives as a nested message under field 111.
		/// </summary>
		[ProtoMember(111, IsRequired = false)]
		[RangeValidator(RangeValidator.RangeType.intType)]
		[SkipSpreadsheetColumnMapping]
		public Range<int> numTasksRange { get; set; }

		[ProtoMember(112, IsRequired = false)]
		[SkipSpreadsheetColumnMapping]
		public int[] numTasksWeights { get; set; }

		/// <summary>
		/// Not serialized, so it is 0 on every freshly read schema.
		/// </summary>
		public int maxTaskOverride { get; set; }

		[ProtoMember(113, IsRequired = false)]
		public int maxNumMillTasks { get; set; }

		[ProtoMember(114, IsRequired = false)]
		public int maxNumCraftTasks { get; set; }

		[ProtoMember(115, IsRequired = false)]
		public int maxNumPoiTasks { get; set; }

		[ProtoMember(116, IsRequired = false)]
		public int maxNumCropTasks { get; set; }

		[ProtoMember(117, IsRequired = false)]
		public int maxNumTreeTasks { get; set; }

		[ProtoMember(118, IsRequired = false)]
		public int maxNumAnimalTasks { get; set; }

		[ProtoMember(121, IsRequired = false)]
		public int maxCraftTimeSeconds { get; set; }

		[ProtoMember(131, IsRequired = false)]
		public ProtoExpression targetValueExpression { get; set; }

		[ProtoMember(132, IsRequired = false)]
		public float targetRangeModifier { get; set; }

		[ProtoMember(133, IsRequired = false)]
		public int rushedTimeSeconds { get; set; }

	}

	/// <summary>
	/// Contract for one task builder. Each member number is the case ReadProtoOrderTaskBuilder
	/// switches on, and the Range members are nested messages.
	/// </summary>
	[ProtoContract]
	public class ProtoOrderTaskBuilder
	{
		[ProtoMember(1, IsRequired = false)]
		public string optionalId { get; set; }

		[ProtoMember(2, IsRequired = false)]
		public bool shouldCountAgainstTypeLimits { get; set; }

		/// <summary>
		/// Written as one field-11 entry per int, the form the reader collects in its
		/// consecutive-header loop.
		/// </summary>
		[ProtoMember(11, IsRequired = false)]
		[SkipSpreadsheetColumnMapping]
		public int[] quantityWeights { get; set; }
		
		[ProtoMember(12, IsRequired = false)]
		[SkipSpreadsheetColumnMapping]
		public bool chooseMaxWeight { get; set; }

		[ProtoMember(21, IsRequired = false)]
		[RangeValidator(RangeValidator.RangeType.intType)]
		[SkipSpreadsheetColumnMapping]
		public Range<int> millTaskQuantityRange { get; set; }

		[ProtoMember(22, IsRequired = false)]
		[RangeValidator(RangeValidator.RangeType.intType)]
		[SkipSpreadsheetColumnMapping]
		public Range<int> craftTaskQuantityRange { get; set; }

		[ProtoMember(23, IsRequired = false)]
		[RangeValidator(RangeValidator.RangeType.intType)]
		[SkipSpreadsheetColumnMapping]
		public Range<int> poiTaskQuantityRange { get; set; }

		[ProtoMember(31, IsRequired = false)]
		public int maxCraftingTimeSeconds { get; set; }

		/// <summary>
		/// Not serialized, so it stays 0 after a read, independent of maxCraftingTimeSeconds.
		/// </summary>
		public int maxCraftingTimeSecondsOverride { get; set; }

		[ProtoMember(41, IsRequired = false)]
		public int lockedItemWeight { get; set; }

		[ProtoMember(42, IsRequired = false)]
		public int unpurchasedItemWeight { get; set; }

		[ProtoMember(43, IsRequired = false)]
		public int recentItemWeight { get; set; }

		[ProtoMember(44, IsRequired = false)]
		public int recentNumLevelsBehind { get; set; }

		[ProtoMember(45, IsRequired = false)]
		public int lockedNumLevelsAhead { get; set; }

		[ProtoMember(51, IsRequired = false)]
		public ProtoExpression minInventoryCountExpression{ get; set; }

		/// <summary>
		/// Float ranges are read by ReadRange_System_Single_ rather than the Int32 range reader
		/// used for the quantity ranges.
		/// </summary>
		[ProtoMember(52, IsRequired = false)]
		[RangeValidator(RangeValidator.RangeType.floatType)]
		[SkipSpreadsheetColumnMapping]
		public Range<float> lowEatPercentRange { get; set; }

		[ProtoMember(53, IsRequired = false)]
		[RangeValidator(RangeValidator.RangeType.floatType)]
		[SkipSpreadsheetColumnMapping]
		public Range<float> highEatPercentRange { get; set; }

		[ProtoMember(54, IsRequired = false)]
		public int highEatRangeWeight { get; set; }

		[ProtoMember(55, IsRequired = false)]
		public int lowEatRangeWeight { get; set; }

		[ProtoMember(56, IsRequired = false)]
		public float minInventoryWeightModifier { get; set; }

		[ProtoMember(57, IsRequired = false)]
		public float perInventoryAmountWeightModifier{ get; set; }

		[ProtoMember(58, IsRequired = false)]
		public bool isReverseThreshold{ get; set; }

		[ProtoMember(61, IsRequired = false)]
		public ProtoExpression workTimeSecondsExpression { get; set; }

		[ProtoMember(62, IsRequired = false)]
		public ProtoExpression timeModifierExpression { get; set; }

		[ProtoMember(71, IsRequired = false)]
		public float quantityPreCapModifier { get; set; }

		[ProtoMember(72, IsRequired = false)]
		public ProtoExpression capValueExpression{ get; set; }

		[ProtoMember(81, IsRequired = false)]
		public ProtoExpression unmakeableWeightModifier{ get; set; }
		
		[ProtoMember(91, IsRequired = false)]
		public ProtoExpression minEligibleTimeExpression { get; set; }
		
		[ProtoMember(92, IsRequired = false)]
		public ProtoExpression maxEligibleTimeExpression { get; set; }

		[ProtoMember(101, IsRequired = false)]
		public bool EnsureCompletable { get; set; }
	}

	/// <summary>
	/// Contract for a reward calculator; its multiplier and chance members are optional, and a
	/// missing one reads as 0.
	/// </summary>
	[ProtoContract]
	public class ProtoOrderRewardCalculator
	{
		/// <summary>
		/// extraMultiplier has no ProtoMember, so the 1.0 set here is the value every freshly read
		/// calculator holds.
		/// </summary>
		public ProtoOrderRewardCalculator()
		{
			this.extraMultiplier = 1.0f;
		}

		[ProtoMember(1, IsRequired = false)]
		public RewardCalculatorType type { get; set; }

		[ProtoMember(11, IsRequired = false)]
		[SkipSpreadsheetColumnMapping]
		public Range<float> xpRatioRange {get; set;}

		public float extraMultiplier {get; set;}

		[ProtoMember(12, IsRequired = false)]
		public float staticMultiplier {get; set;}

		/// <summary>
		/// Each float is written under its own field-13 header, and each weight under field 14, as
		/// two independent arrays.
		/// </summary>
		[ProtoMember(13, IsRequired = false)]
		[SkipSpreadsheetColumnMapping]
		public float[] dynamicMultipliers {get; set;}


		[ProtoMember(14, IsRequired = false)]
		[SkipSpreadsheetColumnMapping]
		public int[] dynamicMultiplierWeights {get; set;}


		[ProtoMember(21, IsRequired = false)]
		public float specialChance {get; set;}

		[ProtoMember(31, IsRequired = false)]
		public string additionalLootTable {get; set;}

		[ProtoMember(32, IsRequired = false)]
		public float lootTableChance {get; set;}
	}
