/*
 * Holds a sea sector's hero name as a protobuf data record derived from ProtoData.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract]
[ProtoDerivedFromData(0xF4, typeof(ProtoData))]
public class ProtoSeaSector : ProtoData
{
	[ProtoMember(2, IsRequired=false)]
	public string hero { get; set; }
}
