/// <summary>
/// Contract for an item choice used by orderboards and schemas. itemId and type are always written,
/// and the expression members are sub-messages omitted when null.
/// </summary>
[ProtoBuf.ProtoContract()]
public class ProtoOrderItemSource
{
    [ProtoBuf.ProtoMember(1, IsRequired = true)]
    public string itemId { get; set; }

    [ProtoBuf.ProtoMember(2, IsRequired = true)]
    public OrderItemSourceType type { get; set; }

    [ProtoBuf.ProtoMember(4)]
    public ProtoExpression chooseWeight { get; set; }

    [ProtoBuf.ProtoMember(5)]
    public ProtoExpression maxGlobalRepeats { get; set; }

    [ProtoBuf.ProtoMember(6)]
    public int hideUntilLevel { get; set; }

    [ProtoBuf.ProtoMember(7)]
    public ProtoExpression minQuantityExpression { get; set; }

    [ProtoBuf.ProtoMember(8)]
    public ProtoExpression maxQuantityExpression { get; set; }
}
