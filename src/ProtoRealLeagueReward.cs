/// <summary>
/// One league reward row: an id, a rank range-checked to be at least 1, and a loot table id.
/// </summary>
[ProtoBuf.ProtoContract]
public class ProtoRealLeagueReward
{
	[ProtoBuf.ProtoMember(2, IsRequired = false)]
	public string id;

	[IntRangeValidator(1, int.MaxValue)]
	[ProtoBuf.ProtoMember(3, IsRequired = false)]
	public int rank;

	[ProtoIdReferenceValidator(typeof(ProtoLootTable), false, null)]
	[ProtoBuf.ProtoMember(5, IsRequired = false)]
	public string lootTableId;
}
