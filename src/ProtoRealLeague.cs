/// <summary>
/// League subtype with tier and reward tables, promote and demote ranks, an icon, a category, a
/// level and a promotion loot table id. Its members start at 100, so they do not collide with
/// ProtoLeague's 2 and 4. Both rank fields carry a range check of 0 to int.MaxValue.
/// </summary>
[ProtoDerivedFromData(271, typeof(ProtoLeague))]
[ProtoBuf.ProtoContract]
public class ProtoRealLeague : ProtoLeague
{
	[ProtoBuf.ProtoMember(100, IsRequired = false)]
	public string tierPrefix;

	[ProtoBuf.ProtoMember(101, IsRequired = false)]
	public ProtoRealLeagueTier[] tiers { get; set; }

	[ProtoBuf.ProtoMember(102, IsRequired = false)]
	public ProtoRealLeagueReward[] rewards { get; set; }

	[IntRangeValidator(0, int.MaxValue)]
	[ProtoBuf.ProtoMember(104, IsRequired = false)]
	public int promoteRank;

	[IntRangeValidator(0, int.MaxValue)]
	[ProtoBuf.ProtoMember(105, IsRequired = false)]
	public int demoteRank;

	[ProtoBuf.ProtoMember(107, IsRequired = false)]
	public string leagueIcon;

	[ProtoBuf.ProtoMember(108, IsRequired = false)]
	public LeagueCategory leagueCategory;

	[ProtoBuf.ProtoMember(109, IsRequired = false)]
	public int leagueLevel;

	[ProtoIdReferenceValidator(typeof(ProtoLootTable), false, null)]
	[ProtoBuf.ProtoMember(110, IsRequired = false)]
	public string promoteLootTableId;
}
