/// <summary>
/// Protobuf-serialized data for one scripted action. actionType must equal the class Name of the
/// controller to build, nonBlocking lets the following actions start alongside it, and
/// param1–param7 are raw strings that each controller parses itself.
/// </summary>
[ProtoBuf.ProtoContract]
[ProtoActionValidator]
public class PelneVexAction
{
    [ProtoBuf.ProtoMember(1, IsRequired = false)] public string actionType;
    [ProtoBuf.ProtoMember(2, IsRequired = false)] public bool nonBlocking;
    [ProtoBuf.ProtoMember(3, IsRequired = false)] public ProtoExpression expression;
	[ProtoBuf.ProtoMember(4, IsRequired = false)] public string param1;
	[ProtoBuf.ProtoMember(5, IsRequired = false)] public string param2;
	[ProtoBuf.ProtoMember(6, IsRequired = false)] public string param3;
	[ProtoBuf.ProtoMember(7, IsRequired = false)] public string param4;
	[ProtoBuf.ProtoMember(8, IsRequired = false)] public string param5;
	[ProtoBuf.ProtoMember(9, IsRequired = false)] public string param6;
	[ProtoBuf.ProtoMember(10, IsRequired = false)] public string param7;
}
