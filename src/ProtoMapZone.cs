/*
 * Describes one map zone for protobuf-net: a scene file and root node, active and everything
 * flags, a tile rectangle given by an origin and a size, and a map of named byte blobs. Scalar and
 * string members that hold their defaults are not written.
 */
using System.Collections.Generic;


[ProtoBuf.ProtoContract, ProtoSkipOverrideCodeGen]
public class ProtoMapZone : ProtoData
{
    public ProtoMapZone()
    {
    }

    [ProtoBuf.ProtoMember(2, IsRequired = false)]
    public string sceneFileName { get; set; }
    [ProtoBuf.ProtoMember(3, IsRequired = false)]
    public string sceneRootNode { get; set; }
    [ProtoBuf.ProtoMember(4, IsRequired = false)]
    public bool isActive { get; set; }
    [ProtoBuf.ProtoMember(5, IsRequired = false)]
    public int xTileOrigin { get; set; }
    [ProtoBuf.ProtoMember(6, IsRequired = false)]
    public int yTileOrigin { get; set; }
    /// <summary>
    /// The tile counts are separate members from the origin, so moving a zone changes only
    /// xTileOrigin and yTileOrigin.
    /// </summary>
    [ProtoBuf.ProtoMember(7, IsRequired = false)]
    public int tilesX { get; set; }
    [ProtoBuf.ProtoMember(8, IsRequired = false)]
    public int tilesY { get; set; }
    [ProtoBuf.ProtoMember(9, IsRequired = false)]
    public Dictionary<string, byte[]> content { get; set; }
    [ProtoBuf.ProtoMember(10, IsRequired = false)]
    public bool isEverything { get; set; }
}
