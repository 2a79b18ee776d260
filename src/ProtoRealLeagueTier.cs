/// <summary>
/// One league tier: a prefix, an id and a requirements expression that carries an expression
/// validator.
/// </summary>
[ProtoBuf.ProtoContract]
public class ProtoRealLeagueTier
{
	[ProtoBuf.ProtoMember(2, IsRequired = false)]
	public string tierPrefix;

	[ProtoBuf.ProtoMember(3, IsRequired = false)]
	public string tierId;

	[ProtoExpressionValidator]
	[ProtoBuf.ProtoMember(4, IsRequired = false)]
	public ProtoExpression requirements;
}
