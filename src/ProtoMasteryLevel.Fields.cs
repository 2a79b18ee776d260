/*
 * A field-backed mastery level with four tagged members, matching ReadProtoMasteryLevel's tags 1
 * to 4.
 */
using ProtoBuf;

[ProtoContract]
public class ProtoMasteryLevel
{
	[ProtoMember(1)]
	public int masteryLevel;

	[ProtoMember(2)]
	public int masteryPointsRequirement;

	[ProtoMember(3)]
	public int desiredMins;

	[ProtoMember(4)]
	public string lootTableId;
}
