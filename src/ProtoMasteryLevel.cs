/*
 * A property-backed mastery level whose four optional tags hold the level number, points
 * requirement, desiredMins and a loot table id.
 */
using ProtoBuf;

	[ProtoContract]
	public class ProtoMasteryLevel
	{
		[ProtoMember(1, IsRequired = false)]
		public int masteryLevel { get; set; }

		[ProtoMember(2, IsRequired = false)]
		public int masteryPointsRequirement { get; set; }

		[ProtoMember(3, IsRequired = false)]
		public int desiredMins { get; set; }

		[ProtoMember(4, IsRequired = false)]
		public string lootTableId { get; set; }
	}
