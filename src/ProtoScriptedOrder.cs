/// <summary>
/// Contract for one scripted order: sequenceId, tasks and rewards are always-written strings, and
/// recipientId is optional.
/// </summary>
[ProtoBuf.ProtoContract()]
public class ProtoScriptedOrder
{
    [ProtoBuf.ProtoMember(1, IsRequired = true)]
    public string sequenceId { get; set; }

    [ProtoBuf.ProtoMember(2, IsRequired = true)]
    public string tasks { get; set; }

    [ProtoBuf.ProtoMember(3, IsRequired = true)]
    public string rewards { get; set; }

    [ProtoBuf.ProtoMember(4)]
    public string recipientId { get; set; }
}
