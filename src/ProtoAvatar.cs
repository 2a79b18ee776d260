/*
 * Serialized avatar entry holding a currency and amount, a validated icon reference and an unlock
 * expression, registered as derived data type 279.
 */
using ProtoBuf;

[ProtoContract]
[ProtoDerivedFromData(279, typeof(ProtoData))]
public class ProtoAvatar : ProtoData {

	[ProtoMember(2, IsRequired = false)]
	public string currency { get; set; }

	[ProtoMember(3, IsRequired = false)]
	public int amount {get; set;}

	[ProtoMember(4, IsRequired = false)]
	[IconReferenceValidator]
	public string icon { get; set; }

	[ProtoMember(5, IsRequired = false)]
	public ProtoExpression unlockExpression;
}
