/*
 * Protobuf root holding ProtoData records under string keys as field 1.
 */
using ProtoBuf;

[ProtoContract(Name = "ProtoDatabase")]
public class ProtoDatabase
{
    [ProtoMember(1, IsRequired = false)]
    public System.Collections.Generic.Dictionary<string,ProtoData> datas;
}
