/*
 * Declares the task-builder contract. Fields 2 to 45 are IsRequired, so protobuf-net writes the
 * flags, quantity weights, quantity ranges, crafting-time limit and item-weight settings even at 0
 * or false. optionalId and every member from field 51 on are optional and dropped at their
 * defaults. ReadProtoOrderTaskBuilder switches on these same numbers.
 */
using System;

[ProtoBuf.ProtoContract()]
public class ProtoOrderTaskBuilder
{
    [ProtoBuf.ProtoMember(1)]
    public string optionalId { get; set; }

    [ProtoBuf.ProtoMember(2, IsRequired = true)]
    public bool shouldCountAgainstTypeLimits { get; set; }

    /// <summary>
    /// Written as one field-11 header per value, which the reader gathers in order; an empty or
    /// null array writes nothing.
    /// </summary>
    [ProtoBuf.ProtoMember(11, IsRequired = true)]
    public int[] quantityWeights { get; set; }

    [ProtoBuf.ProtoMember(12, IsRequired = true)]
    public bool chooseMaxWeight { get; set; }

    /// <summary>
    /// Each Range&lt;int&gt; is a nested message, written only when non-null even though it is
    /// marked required.
    /// </summary>
    [ProtoBuf.ProtoMember(21, IsRequired = true)]
    public Range<int> millTaskQuantityRange { get; set; }

    [ProtoBuf.ProtoMember(22, IsRequired = true)]
    public Range<int> craftTaskQuantityRange { get; set; }

    [ProtoBuf.ProtoMember(23, IsRequired = true)]
    public Range<int> poiTaskQuantityRange { get; set; }

    [ProtoBuf.ProtoMember(31, IsRequired = true)]
    public int maxCraftingTimeSeconds { get; set; }

    /// <summary>
    /// These item weights and level offsets are written even at 0, so a reader can tell them apart
    /// only by value, not by absence.
    /// </summary>
    [ProtoBuf.ProtoMember(41, IsRequired = true)]
    public int lockedItemWeight { get; set; }

    [ProtoBuf.ProtoMember(42, IsRequired = true)]
    public int unpurchasedItemWeight { get; set; }

    [ProtoBuf.ProtoMember(43, IsRequired = true)]
    public int recentItemWeight { get; set; }

    [ProtoBuf.ProtoMember(44, IsRequired = true)]
    public int recentNumLevelsBehind { get; set; }

    [ProtoBuf.ProtoMember(45, IsRequired = true)]
    public int lockedNumLevelsAhead { get; set; }

    /// <summary>
    /// Optional expressions and eat ranges are nested messages, omitted when null.
    /// </summary>
    [ProtoBuf.ProtoMember(51)]
    public ProtoExpression minInventoryCountExpression { get; set; }

    [ProtoBuf.ProtoMember(52)]
    public Range<float> lowEatPercentRange { get; set; }

    [ProtoBuf.ProtoMember(53)]
    public Range<float> highEatPercentRange { get; set; }

    [ProtoBuf.ProtoMember(54)]
    public int highEatRangeWeight { get; set; }

    [ProtoBuf.ProtoMember(55)]
    public int lowEatRangeWeight { get; set; }

    [ProtoBuf.ProtoMember(56)]
    public float minInventoryWeightModifier { get; set; }

    [ProtoBuf.ProtoMember(57)]
    public float perInventoryAmountWeightModifier { get; set; }

    [ProtoBuf.ProtoMember(58)]
    public bool isReverseThreshold { get; set; }

    [ProtoBuf.ProtoMember(61)]
    public ProtoExpression workTimeSecondsExpression { get; set; }

    [ProtoBuf.ProtoMember(62)]
    public ProtoExpression timeModifierExpression { get; set; }

    /// <summary>
    /// quantityPreCapModifier is a float, written only when non-zero.
    /// </summary>
    [ProtoBuf.ProtoMember(71)]
    public float quantityPreCapModifier { get; set; }

    [ProtoBuf.ProtoMember(72)]
    public ProtoExpression capValueExpression { get; set; }

    [ProtoBuf.ProtoMember(81)]
    public ProtoExpression unmakeableWeightModifier { get; set; }

    [ProtoBuf.ProtoMember(91)]
    public ProtoExpression minEligibleTimeExpression { get; set; }

    [ProtoBuf.ProtoMember(92)]
    public ProtoExpression maxEligibleTimeExpression { get; set; }

    [ProtoBuf.ProtoMember(101)]
    public bool EnsureCompletable { get; set; }
}
