/// <summary>
/// Optional protobuf data for a community link entry: a title localization key, an image name and a
/// URL.
/// </summary>
[ProtoBuf.ProtoContract]
[ProtoDerivedFromData(261, typeof(ProtoData))]
public class ProtoCommunityLink : ProtoData
{
	[ProtoBuf.ProtoMember(2, IsRequired = false)]
	public string title_locKey;

	[ProtoBuf.ProtoMember(3, IsRequired = false)]
	public string image_name;

	[ProtoBuf.ProtoMember(4, IsRequired = false)]
	public string link_URL;
}
