/// <summary>
/// Contract for one merchant level, read by ReadProtoMerchantLevel. Fields 1 to 5 are IsRequired,
/// so protobuf-net writes them even at default values, while powerPinItem (6) is written only when
/// set.
/// </summary>
[ProtoBuf.ProtoContract()]
public class ProtoMerchantLevel
{
    [ProtoBuf.ProtoMember(1, IsRequired = true)]
    public string merchantId { get; set; }

    [ProtoBuf.ProtoMember(2, IsRequired = true)]
    public int merchantLevel { get; set; }

    [ProtoBuf.ProtoMember(3, IsRequired = true)]
    public int totalOrdersCompleted { get; set; }

    [ProtoBuf.ProtoMember(4, IsRequired = true)]
    public string rewardItem { get; set; }

    [ProtoBuf.ProtoMember(5, IsRequired = true)]
    public int rewardAmount { get; set; }

    [ProtoBuf.ProtoMember(6)]
    public string powerPinItem { get; set; }
}
