/*
 * Serialized boost template: a modifier type, a string map of template values, and an optional
 * applyOrder that defaults to 0.
 */
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
[ProtoDerivedFromData(274, typeof(ProtoData))]
public class ProtoBoostTemplate : ProtoData
{
	[ProtoMember(2, IsRequired = true)]
	public BoostModifierType type;
	[ProtoMember(3, IsRequired = true)]
	public Dictionary<string, string> template;
	[ProtoMember(4, IsRequired = false)]
	public int applyOrder;
}
