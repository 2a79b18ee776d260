/// <summary>
/// One phase of an event (ProtoEvent.phases).
/// </summary>
[ProtoBuf.ProtoContract]
public class ProtoPhase
{
}
