using ProtoBuf;

/// <summary>
/// An art schedule: the world entities it places while its requirements hold. Subtype 130 of
/// ProtoData.
/// </summary>
[ProtoContract]
public class ProtoArtSchedule : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
	public ProtoExpression requirements { get; set; }

	[ProtoMember(3, IsRequired = false)]
	public ProtoArtScheduleProtoData[] protoDataArt { get; set; }
}
