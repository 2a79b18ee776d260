/*
 * Holds a boost group's limit as a protobuf data record derived from ProtoData.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract]
[ProtoDerivedFromData(0xF3, typeof(ProtoData))]
public class ProtoBoostGroup : ProtoData
{
	[ProtoMember(2, IsRequired=false)]
	public int limit;
}
