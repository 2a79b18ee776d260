/// <summary>
/// Contract for a recipient's id, icon, optional unlock expression and pathIndex; pathIndex is
/// written only when non-zero.
/// </summary>
[ProtoBuf.ProtoContract()]
public class ProtoOrderRecipient
{
    [ProtoBuf.ProtoMember(1, IsRequired = true)]
    public string orderRecipientId { get; set; }

    [ProtoBuf.ProtoMember(2, IsRequired = true)]
    public string icon { get; set; }

    [ProtoBuf.ProtoMember(3)]
    public ProtoExpression unlockExpression { get; set; }

    [ProtoBuf.ProtoMember(4)]
    public int pathIndex { get; set; }
}
