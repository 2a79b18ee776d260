/*
 * Declares the order-schema contract as a ProtoItem. Its task builders, reward calculator,
 * timestamp ids, task-count range and weights, and the mill, craft and poi caps are marked
 * IsRequired, so protobuf-net writes them even at 0 or false.
 */
using System;

[ProtoBuf.ProtoContract()]
public class ProtoOrderSchema : ProtoItem
{
    /// <summary>
    /// A required array is still omitted when null, and an empty array writes no elements, so on
    /// read either case leaves the schema with the array its constructor gave it.
    /// </summary>
    [ProtoBuf.ProtoMember(2, IsRequired = true)]
    public ProtoOrderTaskBuilder[] taskBuilders { get; set; }

    [ProtoBuf.ProtoMember(3)]
    public ProtoOrderItemSource[] extraItemSources { get; set; }

    [ProtoBuf.ProtoMember(4)]
    public bool useItemsAsOverride { get; set; }

    [ProtoBuf.ProtoMember(5)]
    public bool shouldFailOnNullTask { get; set; }

    [ProtoBuf.ProtoMember(6)]
    public bool allowNestedCrafts { get; set; }

    [ProtoBuf.ProtoMember(7)]
    public bool allowLevelLockedItems { get; set; }

    [ProtoBuf.ProtoMember(8)]
    public bool shouldShareFirstQuantityChosen { get; set; }

    /// <summary>
    /// rewardCalculator is a nested message under field 9 and is written only when non-null.
    /// </summary>
    [ProtoBuf.ProtoMember(9, IsRequired = true)]
    public ProtoOrderRewardCalculator rewardCalculator { get; set; }

    [ProtoBuf.ProtoMember(10)]
    public bool rerollSchemasOnFail { get; set; }

    [ProtoBuf.ProtoMember(11)]
    public bool skipRandomizeTasks { get; set; }

    [ProtoBuf.ProtoMember(12, IsRequired = true)]
    public string completeTimestampId { get; set; }

    [ProtoBuf.ProtoMember(13, IsRequired = true)]
    public string skipTimestampId { get; set; }

    /// <summary>
    /// The range travels as a sub-message under field 111, and the weights travel one int per
    /// field-112 header.
    /// </summary>
    [ProtoBuf.ProtoMember(111, IsRequired = true)]
    public Range<int> numTasksRange { get; set; }

    [ProtoBuf.ProtoMember(112, IsRequired = true)]
    public int[] numTasksWeights { get; set; }

    [ProtoBuf.ProtoMember(113, IsRequired = true)]
    public int maxNumMillTasks { get; set; }

    [ProtoBuf.ProtoMember(114, IsRequired = true)]
    public int maxNumCraftTasks { get; set; }

    [ProtoBuf.ProtoMember(115, IsRequired = true)]
    public int maxNumPoiTasks { get; set; }

    /// <summary>
    /// Crop, tree and animal caps are optional and written only when non-zero, unlike the three
    /// required caps above.
    /// </summary>
    [ProtoBuf.ProtoMember(116)]
    public int maxNumCropTasks { get; set; }

    [ProtoBuf.ProtoMember(117)]
    public int maxNumTreeTasks { get; set; }

    [ProtoBuf.ProtoMember(118)]
    public int maxNumAnimalTasks { get; set; }

    [ProtoBuf.ProtoMember(121)]
    public int maxCraftTimeSeconds { get; set; }

    [ProtoBuf.ProtoMember(131)]
    public ProtoExpression targetValueExpression { get; set; }

    [ProtoBuf.ProtoMember(132)]
    public float targetRangeModifier { get; set; }

    [ProtoBuf.ProtoMember(133)]
    public int rushedTimeSeconds { get; set; }
}
