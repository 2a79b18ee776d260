using ProtoBuf;

/// <summary>
/// SC-2978: Obstacle System
/// Prototype class for a data driven object.
/// Item that prevents aspects of gameplay until cleared, generally through some means of utilizing stamina.
/// </summary>
	/// <summary>
	/// Subtype 208 of ProtoMarketItem; the tag must stay unique among that base's derived types.
	/// </summary>
	[ProtoContract]
	[ProtoDerivedFromData(208, typeof(ProtoMarketItem))]
	public class ProtoObstacles : ProtoMarketItem, IProtoPrefab, IProtoMarketItem
	{
		/// <summary>
		/// SC-2978 : number of seconds till remove completion
		/// </summary>
		[ProtoMember(5, IsRequired = false)]
		public float removeDurationSeconds {get; set;}

		/// <summary>
		/// Extra: Loot table for auto collect when this obstacle is removed
		/// </summary>
		[ProtoMember(6, IsRequired = false)]
		public string finalLootTableId {get; set;}

		/// <summary>
		/// Prefab for pre cleared obstacle
		/// </summary>
		[ProtoMember(7, IsRequired = false)]
		[ResourcePathValidator(DataValidatorProblemSeverity.Error)]
		public string prefab {get; set;}

		/// <summary>
		/// Extra: Flag to determine if you can buyout this obstacle using keys
		/// </summary>
		[ProtoMember(8, IsRequired = false)]
		public bool allowKeyBuyout {get; set;}

		/// <summary>
		/// How many parts must be paid is set by useAllClearingParts: all of them when true, just
		/// one when false.
		/// </summary>
		[ProtoMember(9, IsRequired = false)]
		public ProtoObstacleClearingPart[] clearingParts{ get; set;}

		/// <summary>
		/// Extra: Number of times the user can clear away this obstacle before it can no longer be reused
		/// </summary>
		[ProtoMember(10, IsRequired = false)]
		public int maxUse {get; set;}
		
		/// <summary>
		/// Extra: When you remove this obstacle, items in this list will be taken from the inventory
		/// </summary>
		[ProtoMember(11, IsRequired = false)]
		public string destroyingItems{ get; set;}
		
		/// <summary>
		/// Level requirement of this obstacle
		/// </summary>
		[ProtoMember(12, IsRequired = false)]
		public int unlockLevel {get; set;}

		/// <summary>
		/// Extra: Expression to determine whether or not this obstacle should render in non edit mode
		/// </summary>
		[ProtoMember(13, IsRequired = false)]
		public ProtoExpression gameboardVisibleExpression {get; set;}

		/// <summary>
		/// Generate this obstacle on expansion.
		/// </summary>
		[ProtoMember(14, IsRequired = false)]
		public bool generateOnExpansion {get; set;}

		/// <summary>
		/// fastFinishCost has no summary; it is stored as an int, while coolDownTime is a long.
		/// </summary>
		[ProtoMember(15, IsRequired = false)]
		public int fastFinishCost {get; set;}

		/// <summary>
		/// Time between uses
		/// </summary>
		[ProtoMember(16, IsRequired = false)]
		public long coolDownTime {get; set;}

		/// <summary>
		/// Extra: Make this obstacle use the clearing part after being removed instead of being cleared for good when all usage is spent
		/// </summary>
		[ProtoMember(17, IsRequired = false)]
		public bool useClearingPart {get; set;}
		
		/// <summary>
		/// Extra: Make this obstacle automatically collect its loot when removed
		/// </summary>
		[ProtoMember(18, IsRequired = false)]
		public bool autoCollect {get; set;}

		/// <summary>
		/// Amount of time between the obstacle respawning
		/// </summary>
		[ProtoMember(19, IsRequired = false)]
		public int secondsBetweenRespawns {get; set;}

		/// <summary>
		/// The number of these dcgen obstacles that can respawn at any one time
		/// </summary>
		[ProtoMember(20, IsRequired = false)]
		public ProtoExpression numToRespawnExpression {get; set;}

		/// <summary>
		/// Null when field 21 is absent, like every other expression member here.
		/// </summary>
		[ProtoMember(21, IsRequired = false)]
		public ProtoExpression gameboardLockedExpression {get; set;}

		/// <summary>
		/// Dialog to be shown when you collect this obstacle
		/// </summary>
		[ProtoMember(22, IsRequired = false)]
		public string collectDialogPath {get; set;}

		/// <summary>
		/// If true, ignores the check for whether we are in the expanded deltadna world
		/// </summary>
		[ProtoMember(23, IsRequired = false)]
		public bool ignoreExpandedCheck {get; set;}

        /// <summary>
        /// If true, forces the name to be shown when selected even if it's a not an edit mode obstacle.
        /// </summary>
        [ProtoMember(24, IsRequired = false)]
        public bool forceShowNameOnSelect {get; set;}
		
		/// <summary>
		/// If true, all clearingPart.requiredAmount are required instead of just one
		/// </summary>
		[ProtoMember(25, IsRequired = false)]
		public bool useAllClearingParts { get; set; }

		/// <summary>
		/// show number of uses left in reusable obstacle art
		/// </summary>
		[ProtoMember(26, IsRequired = false)]
		public bool showNumUsesLeft { get; set; }
	}
