/// <summary>
/// Defines an achievement record for protobuf-net, holding Game Center and Google Play ids, an
/// icon, reward item and loot table ids, an unlock level, grouping and ordering, and expressions
/// for progress and activity. Fields and properties serialize alike and use every tag from 2 to 15.
/// </summary>
[ProtoBuf.ProtoContract]
public class ProtoAchievement : ProtoData
{
    [ProtoBuf.ProtoMember(3, IsRequired = false)]
    public bool disableOnVisit;
    [ProtoBuf.ProtoMember(4, IsRequired = false)]
    public string gameCenterId;
    [ProtoBuf.ProtoMember(5, IsRequired = false)]
    public string googlePlayId;
    [ProtoBuf.ProtoMember(7, IsRequired = false)]
    public string googlePlayIdProduction;
    [ProtoBuf.ProtoMember(8, IsRequired = false)]
    [IconReferenceValidator]
    public string icon;
    [ProtoBuf.ProtoMember(9, IsRequired = false)]
    [ProtoIdReferenceValidator(typeof(ProtoInventoryItem))]
    public string rewardItem;
    [ProtoBuf.ProtoMember(10, IsRequired = false)]
    public int steps;
    [ProtoBuf.ProtoMember(11, IsRequired = false)]
    public int levelUnlock;
    [ProtoBuf.ProtoMember(12, IsRequired = false)]
    public string group;
    [ProtoBuf.ProtoMember(13, IsRequired = false)]
    public int sequence;
    [ProtoBuf.ProtoMember(15, IsRequired = false)]
    public ProtoExpression active;

    public ProtoAchievement()
    {
    }

    [ProtoBuf.ProtoMember(2, IsRequired = false)]
    public ProtoExpression progress { get; set; }
    /// <summary>
    /// The loot and altLoot ids both carry a reference validator given the IProtoLootTable type.
    /// </summary>
    [ProtoBuf.ProtoMember(6, IsRequired = false)]
    [ProtoIdReferenceValidator(typeof(IProtoLootTable))]
    public string loot { get; set; }
    [ProtoBuf.ProtoMember(14, IsRequired = false)]
    [ProtoIdReferenceValidator(typeof(IProtoLootTable))]
    public string altLoot { get; set; }
}
