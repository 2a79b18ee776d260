/// <summary>
/// Optional protobuf data for a generic Motd screen, all flat fields with no logic. It holds title,
/// subtitle and button localization keys and a button message name. Three content blocks follow,
/// each repeating the same four fields (title key, description key, image and head visual) at
/// members 6 to 9, 10 to 13 and 14 to 17. The last four members name a target map entity with x and
/// y offsets and a zoom offset.
/// </summary>
[ProtoDerivedFromData(260, typeof(ProtoData))]
[ProtoBuf.ProtoContract]
public class ProtoGenericMotdData : ProtoData
{
	[ProtoBuf.ProtoMember(2, IsRequired = false)]
	public string title_locKey;

	[ProtoBuf.ProtoMember(3, IsRequired = false)]
	public string subtitle_locKey;

	[ProtoBuf.ProtoMember(4, IsRequired = false)]
	public string button_locKey;

	[ProtoBuf.ProtoMember(5, IsRequired = false)]
	public string button_messageName;

	[ProtoBuf.ProtoMember(6, IsRequired = false)]
	public string content1_title_locKey;

	[ProtoBuf.ProtoMember(7, IsRequired = false)]
	public string content1_desc_locKey;

	[ProtoBuf.ProtoMember(8, IsRequired = false)]
	public string content1_image;

	[ProtoBuf.ProtoMember(9, IsRequired = false)]
	public string content1_visualHeadUI;

	[ProtoBuf.ProtoMember(10, IsRequired = false)]
	public string content2_title_locKey;

	[ProtoBuf.ProtoMember(11, IsRequired = false)]
	public string content2_desc_locKey;

	[ProtoBuf.ProtoMember(12, IsRequired = false)]
	public string content2_image;

	[ProtoBuf.ProtoMember(13, IsRequired = false)]
	public string content2_visualHeadUI;

	[ProtoBuf.ProtoMember(14, IsRequired = false)]
	public string content3_title_locKey;

	[ProtoBuf.ProtoMember(15, IsRequired = false)]
	public string content3_desc_locKey;

	[ProtoBuf.ProtoMember(16, IsRequired = false)]
	public string content3_image;

	[ProtoBuf.ProtoMember(17, IsRequired = false)]
	public string content3_visualHeadUI;

	[ProtoBuf.ProtoMember(18, IsRequired = false)]
	public string target_map_entity;

	[ProtoBuf.ProtoMember(19, IsRequired = false)]
	public float target_offset_x;

	[ProtoBuf.ProtoMember(20, IsRequired = false)]
	public float target_offset_y;

	[ProtoBuf.ProtoMember(21, IsRequired = false)]
	public float target_offset_zoom;
}
