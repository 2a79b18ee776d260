/// <summary>
/// Carries a single serialized payload as raw bytes under tag 2.
/// </summary>
[ProtoBuf.ProtoContract]
public class ProtoLanguage : ProtoData
{
    public ProtoLanguage()
    {
    }

    [ProtoBuf.ProtoMember(2, IsRequired = false)]
    public byte[] data { get; set; }
}
