/// <summary>
/// One tab of an event's gem dialog (ProtoEvent.gemTabs).
/// </summary>
[ProtoBuf.ProtoContract]
public class ProtoEventGemTab
{
}
