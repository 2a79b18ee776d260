using ProtoBuf;

/// <summary>
/// One world entity an art schedule places: the entity's proto id, a parameter handed to its
/// callbacks, and where it goes (an anchor prefab and, optionally, a child of it by name).
/// </summary>
[ProtoContract]
public class ProtoArtScheduleProtoData
{
	[ProtoMember(1, IsRequired = false)]
	[ProtoIdReferenceValidator(typeof(ProtoData), false)]
	public string protoId { get; set; }

	[ProtoMember(2, IsRequired = false)]
	public string param1 { get; set; }

	[ProtoMember(3, IsRequired = false)]
	[ResourcePathValidator]
	public string anchorPrefab { get; set; }

	[ProtoMember(4, IsRequired = false)]
	public string childName { get; set; }
}
