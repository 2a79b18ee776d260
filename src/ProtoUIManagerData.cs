/*
 * Lists UI prefab names by kind and maps component type names to prefab names, all as optional
 * protobuf members on a class marked with ProtoUIValidator.
 */
using System.Collections.Generic;

[ProtoUIValidator, ProtoBuf.ProtoContract, ProtoSkipOverrideCodeGen]
public class ProtoUIManagerData : ProtoData
{
    public ProtoUIManagerData()
    {
    }

    [ProtoBuf.ProtoMember(2, IsRequired = false)]
    public string[] atlasPrefabs { get; set; }
    [ProtoBuf.ProtoMember(3, IsRequired = false)]
    public string[] dialogPrefabs { get; set; }
    [ProtoBuf.ProtoMember(4, IsRequired = false)]
    public string[] alphaSplittedAtlases { get; set; }
    /// <summary>
    /// Lookups go from a component type name as a string to a prefab name.
    /// </summary>
    [ProtoBuf.ProtoMember(5, IsRequired = false)]
    public Dictionary<string, string> prefabNameFromComponentType { get; set; }
}
