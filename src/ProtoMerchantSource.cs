/*
 * Declares two protobuf contracts: a merchant source with optional tags 1 to 11, and a stack-size
 * calculation table registered as a ProtoData subtype under tag 220. Neither declares
 * initializers, so an omitted tag leaves a fresh instance at 0, false or null. In the merchant
 * source, the points fields, isJackpot and customRequirement are plain fields while the rest are
 * properties.
 */
using ProtoBuf;

	[ProtoContract]
	public class ProtoMerchantSource
	{
		[ProtoMember(1, IsRequired = false)]
		public string merchantId {get; set;}

		[ProtoMember(2, IsRequired = false)]
		public string itemId { get; set; }
		
		[ProtoMember(3, IsRequired = false)]
		public int chance { get; set; }

		[ProtoMember(4, IsRequired = false)]
		public int maxSlots { get; set; }

		[ProtoMember(5, IsRequired = false)]
		public int pikeSpecialChance { get; set; }

		[ProtoMember(6, IsRequired = false)]
		public int points;

		[ProtoMember(7, IsRequired = false)]
		public int minPoints;

		[ProtoMember(8, IsRequired = false)]
		public int pointMultiplier;

		[ProtoMember(9, IsRequired = false)]
		public int maxPoints;

		[ProtoMember(10, IsRequired = false)]
		public bool isJackpot;

		[ProtoMember(11, IsRequired = false)]
		public ProtoExpression customRequirement;
	}

	/// <summary>
	/// Tag 220 registers this type as a ProtoData subtype.
	/// ReadProtoMerchantStackSizeCalculationTable merges a tag-220 sub-message into the object it
	/// is already filling.
	/// </summary>
	[ProtoContract]
	[ProtoDerivedFromData(220, typeof(ProtoData))]
	public class ProtoMerchantStackSizeCalculationTable : ProtoData
	{

		[ProtoMember(2, IsRequired = false)]
		public int difficulty {get; set;}

		[ProtoMember(3, IsRequired = false)]
		public int startMinSize {get; set;}

		[ProtoMember(4, IsRequired = false)]
		public int levelToMaxInc {get; set;}

		[ProtoMember(5, IsRequired = false)]
		public int levelToMinInc {get; set;}

		[ProtoMember(6, IsRequired = false)]
		public float minSizeInc {get; set;}

		[ProtoMember(7, IsRequired = false)]
		public int startMaxSize {get; set;}

		[ProtoMember(8, IsRequired = false)]
		public float maxSizeInc {get; set;}

		[ProtoMember(9, IsRequired = false)]
		public string merchantType { get; set; }

		[ProtoMember(10, IsRequired = false)]
		public int max {get; set;}
	}
