/// <summary>
/// Protobuf data for one habitat level: an xp amount, a reward text key and icon, and an optional
/// bonus loot table id.
/// </summary>
[ProtoBuf.ProtoContract]
public class ProtoCritterHabitatLevel
{
	[ProtoBuf.ProtoMember(1, IsRequired = false)]
	public int xp;

	[ProtoBuf.ProtoMember(2, IsRequired = false)]
	public string rewardLocKey;

	[ProtoBuf.ProtoMember(3, IsRequired = false)]
	public string rewardIcon;

	[ProtoIdReferenceValidator(typeof(ProtoLootTable), true, null)]
	[ProtoBuf.ProtoMember(4, IsRequired = false)]
	public string bonusLootTable;
}
