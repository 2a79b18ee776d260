using System.Collections.Generic;
using ProtoBuf;

//it is important that the IDs in the contract doesnt update too much. 
//if you add new members always make them optional and add them at the end.

//before changing anything read this article
//https://developers.google.com/protocol-buffers/docs/proto
//https://developers.google.com/protocol-buffers/docs/proto3

[ProtoContract]
public class ProtoInventoryBundle : ProtoData
{
    // key = invenroty item ID, value = amount of that item in this bundle
    [ProtoMember(2, IsRequired = false)]
    public Dictionary<string, int> items { get; set; }
}
