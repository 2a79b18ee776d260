/*
 * Protobuf-serialized record, extending ProtoData, holding a list of integer coordinate keys and a
 * list of terrain types.
 */
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
public class ProtoMapObstruction : ProtoData
{
    /// <summary>
    /// Field numbers 2 and 3 identify these members in stored data; renumbering them breaks reading
    /// existing data.
    /// </summary>
    [ProtoMember(2, IsRequired = true)]
    public List<int> coordinateKeys { get; set; }

    [ProtoMember(3, IsRequired = true)]
    public List<SVObstructionManager.TerrainType> terrainData { get; set; }
}
