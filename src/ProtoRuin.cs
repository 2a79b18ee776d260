using ProtoBuf;
using System;
using System.Linq;


	/// <summary>
	/// Ruin item that disappears from the shop and becomes a visual landmark. Type split to add extensibility (Pets De-fanged).
	/// </summary>
	[ProtoContract]
	[ProtoDerivedFromData(209, typeof(ProtoMarketItem))]
	[ProtoRuinValidator()]
	public class ProtoRuin : ProtoMarketItem, IProtoItem, IProtoPrefab, IProtoVisual, IProtoMultiStageBuilding
	{
		/// <summary>
		/// Starts empty so a ruin with no field 52 still has a non-null array.
		/// </summary>
		public ProtoRuin()
		{
			masteryLevels = new ProtoMasteryLevel[0];
		}

		/// <summary>
		/// Ruin Loot table 
		/// </summary>
		[ProtoMember (2, IsRequired = false)]
		public string lootTableId{ get; set; }

		/// <summary>
		/// Prefab when Ruin is open
		/// </summary>
		[ProtoMember (3, IsRequired = false)]
		[ResourcePathValidator(DataValidatorProblemSeverity.Error)]
		public string prefab { get; set; }

		/// <summary>
		/// UI Icon for the Lock
		/// </summary>
		[ProtoMember (4, IsRequired = false)]
		[IconReferenceValidator]
		public string icon { get; set; }


		/// <summary>
		/// entry costs
		/// </summary>
		[ProtoMember (5, IsRequired = false)]
		public string entryCostItem1{ get; set; }
		
		[ProtoMember(6, IsRequired = false)]
		public int entryCostAmount1{ get; set; }

		[ProtoMember (7, IsRequired = false)]
		public string entryCostItem2{ get; set; }
		
		[ProtoMember(8, IsRequired = false)]
		public int entryCostAmount2{ get; set; }

		[ProtoMember (9, IsRequired = false)]
		public string entryCostItem3{ get; set; }
		
		[ProtoMember(10, IsRequired = false)]
		public int entryCostAmount3{ get; set; }

		/// <summary>
		/// Time it takes to complete this ruin challenge and the fast finish cost if skipped after entering
		/// </summary>
		[ProtoMember (11, IsRequired = false)]
		public int timeRequiredForCompletionSeconds{ get; set; }

		/// <summary>
		/// fastFinishCost goes with timeRequiredForCompletionSeconds, per the summary above.
		/// </summary>
		[ProtoMember (12, IsRequired = false)]
		public int fastFinishCost{ get; set; }

		/// <summary>
		/// Extra: Ruin has a maximum number of hero/dinos that can be sent
		/// </summary>
		[ProtoMember (13, IsRequired = false)]
		public int numHeroSlots;

		/// <summary>
		/// Extra: path to the anchor that describes where to pan to when canceling hero dialog and about windows
		/// </summary>
		[ProtoMember(14, IsRequired = false)]
		public string panTarget { get; set; }

		/// <summary>
		/// Required field: serializing a record without it fails in protobuf-net.
		/// </summary>
		[ProtoMember(51, IsRequired = true)]
		public RuinType ruinType { get; set; }

		/// <summary>
		/// Field 51 sits between 14 and 30 in source order only; the numbers, not the order, decide
		/// the encoding.
		/// </summary>
		[ProtoMember (30, IsRequired = false)]
		public int constructionTimeSeconds{ get; set; }

		[ProtoMember (31, IsRequired = false)]
		public int constructionAccelerationCashCost{ get; set; }

		[ProtoMember(34, IsRequired = false)]
		[ProtoIdReferenceValidator(typeof(ProtoLootTable), false, null)]
		public string constructionLoot{ get; set; }

		/// <summary>
		/// Masteries gives the ability to unlockout entire sections of content
		/// based upon time and collections spent in a ruin.
		/// </summary>
		[ProtoMember (52, IsRequired = false)]
		public ProtoMasteryLevel[] masteryLevels;

		/// <summary>
		/// Gets or sets the Visual used when IsBuilt and not in expanded DDW. This is additive!
		/// </summary>
		/// <value>Path to the prefab.</value>
		[ProtoMember(54, IsRequired = false)]
		public string visual {get; set;}
		/// <summary>
		/// Gets or sets the Visual used in a UI Camera
		/// </summary>
		[ProtoMember(55, IsRequired = false)]
		public string visualUI {get; set;}
		
		/// <summary>
		/// Gets or sets the Alternate Visual used when IsBuilt and not in expanded DDW.
		/// This is additive but only if visualExpression evaluates to true!
		/// </summary>
		[ProtoMember(56, IsRequired = false)]
		public string altVisual{get; set;}
		/// <summary>
		/// Gets or sets the Alternate Visual used in a UI Camera. Should be the same as Visual, but if not, the alternate will be used.
		/// </summary>
		[ProtoMember(57, IsRequired = false)]
		public string altVisualUI{get; set;}
		/// <summary>
		/// This Expression is run against this object. If it returns false AltVisual is used.
		/// The inputTypes are: _default, dc_farmScene, dc_animal, dc_prizedAnimal, dc_isBuilt.
		/// If you add to this check the FetchEnvironmentValue function.
		/// </summary>
		[ProtoMember(58, IsRequired = false)]
		public ProtoExpression altVisualExpression{get;set;}

		/// <summary>
		/// Only PrizedAnimal maps to "prized_animals"; every other RuinType gives "farm_scene".
		/// </summary>
		public string TrackType
		{
			get
			{
				return ruinType == RuinType.PrizedAnimal ? "prized_animals" : "farm_scene";
			}
		}

		/// <summary>
		/// levelUnlock belongs to the base type; any negative value, not just -1, marks the ruin as
		/// coming soon.
		/// </summary>
		public bool IsComingSoon()
		{
			return (this.levelUnlock < 0);
		}
	}
