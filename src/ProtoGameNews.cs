/*
 * Serialized news entry of one of four kinds, with an optional icon, message id, external link and
 * an expression holding its show requirements.
 */
using ProtoBuf;

[ProtoContract]
[ProtoDerivedFromData(278, typeof(ProtoData))]
public class ProtoGameNews : ProtoData {
	public enum NEWSTYPE  {
		MOTD,
		HINT,
		UPDATE,
		YELLOWBOX
	}

	[ProtoMember(2, IsRequired = true)]
	public NEWSTYPE type { get; set; }

	[ProtoMember(3, IsRequired = false)]
	[IconReferenceValidator]
	public string icon { get; set; }

	[ProtoMember(4, IsRequired = false)]
	public string motdId { get; set; }

	[ProtoMember(5, IsRequired = false)]
	public string externalURL { get; set; }
	
	[ProtoMember(6, IsRequired = false)]
	public ProtoExpression showRequirements { get; set; }
}
