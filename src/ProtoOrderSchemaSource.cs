/// <summary>
/// Contract pairing a schema id with its percent-chance expression; both are always written when
/// non-null.
/// </summary>
[ProtoBuf.ProtoContract()]
public class ProtoOrderSchemaSource
{
    [ProtoBuf.ProtoMember(1, IsRequired = true)]
    public string schemaId { get; set; }

    [ProtoBuf.ProtoMember(2, IsRequired = true)]
    public ProtoExpression percentChanceExpression { get; set; }
}
