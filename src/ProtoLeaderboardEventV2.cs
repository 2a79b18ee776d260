using ProtoBuf;

/// <summary>
/// A leaderboard event: the event's stages (each with its leaderboard), the item its points are
/// counted in, and the stage the server runs now. Subtype 240 of ProtoEventV2.
/// </summary>
[ProtoDerivedFromData(240, typeof(ProtoEventV2))]
[ProtoContract]
public class ProtoLeaderboardEventV2 : ProtoEventV2, IProtoLeaderboardStageGroup
{
	[ProtoMember(1000, IsRequired = false)]
	public ProtoLeaderboardStage[] leaderboardStages { get; set; }

	[ProtoMember(1002, IsRequired = false)]
	[ProtoIdReferenceValidator(typeof(ProtoInventoryItem), true)]
	public string eventPointsItemId;

	[ProtoMember(1003, IsRequired = false)]
	public string currentStageZRuntime;
}
