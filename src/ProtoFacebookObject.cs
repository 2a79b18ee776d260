/*
 * Holds three strings, an action, an object type and an image, as one serialized ProtoData record.
 */
using ProtoBuf;

[ProtoContract()]
[ProtoDerivedFromData(223, typeof(ProtoData))]
public class ProtoFacebookObject : ProtoData
{
	
	[ProtoMember(2, IsRequired = false)]
	public string action { get; set; }	
	
	[ProtoMember(3, IsRequired = false)]
	public string objtype { get; set; }	
	
	[ProtoMember(4, IsRequired = false)]
	public string image { get; set; }	
}
