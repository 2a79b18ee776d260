/// <summary>
/// Base league data: a participant count and an icon name, at members 2 and 4.
/// </summary>
[ProtoDerivedFromData(265, typeof(ProtoData))]
[ProtoBuf.ProtoContract]
public class ProtoLeague : ProtoData
{
	[ProtoBuf.ProtoMember(2, IsRequired = false)]
	public int numParticipants;

	[ProtoBuf.ProtoMember(4, IsRequired = false)]
	public string iconName;
}
