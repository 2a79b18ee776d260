/// <summary>
/// Declares the orderboard contract as a ProtoItem. Fields 2 to 12 are IsRequired, covering the
/// item and schema sources, reward multiplier, five expression settings, log window, tunings prefix
/// and sequence id. Fields from 13 on are optional and left out at default values.
/// ReadProtoOrderboard switches on these same numbers, with 253 used for merged nested data.
/// </summary>
[ProtoBuf.ProtoContract()]
public class ProtoOrderboard : ProtoItem
{
    /// <summary>
    /// Both source arrays are written as one sub-message per element, which the reader gathers back
    /// in order.
    /// </summary>
    [ProtoBuf.ProtoMember(2, IsRequired = true)]
    public ProtoOrderItemSource[] defaultItemSources { get; set; }

    [ProtoBuf.ProtoMember(3, IsRequired = true)]
    public ProtoOrderSchemaSource[] orderSchemaSources { get; set; }

    [ProtoBuf.ProtoMember(4, IsRequired = true)]
    public float rewardMultiplier { get; set; }

    /// <summary>
    /// Required expressions are still omitted when null, and the reader then leaves the property
    /// null.
    /// </summary>
    [ProtoBuf.ProtoMember(5, IsRequired = true)]
    public ProtoExpression globalMaxNumTasksExpression { get; set; }

    [ProtoBuf.ProtoMember(6, IsRequired = true)]
    public ProtoExpression allowWorkshopRepeatsExpression { get; set; }

    [ProtoBuf.ProtoMember(7, IsRequired = true)]
    public ProtoExpression globalMaxNumRepeatsExpression { get; set; }

    [ProtoBuf.ProtoMember(8, IsRequired = true)]
    public ProtoExpression reactivationTriggerExpression { get; set; }

    [ProtoBuf.ProtoMember(9, IsRequired = true)]
    public ProtoExpression isUnlockedExpression { get; set; }

    [ProtoBuf.ProtoMember(10, IsRequired = true)]
    public int orderLogMaxSeconds { get; set; }

    [ProtoBuf.ProtoMember(11, IsRequired = true)]
    public string tuningsPrefix { get; set; }

    [ProtoBuf.ProtoMember(12, IsRequired = true)]
    public string orderSequenceId { get; set; }

    /// <summary>
    /// Scripted orders are optional; a null array writes nothing and reads back as null.
    /// </summary>
    [ProtoBuf.ProtoMember(13)]
    public ProtoScriptedOrder[] scriptedOrderSequences { get; set; }

    [ProtoBuf.ProtoMember(14)]
    public string scriptedRewardSchemaId { get; set; }

    [ProtoBuf.ProtoMember(15)]
    public bool chooseSchemaByIndex { get; set; }

    [ProtoBuf.ProtoMember(21)]
    public ProtoOrderRecipient[] possibleRecipients { get; set; }

    [ProtoBuf.ProtoMember(22)]
    public string backupSchemaId { get; set; }

    [ProtoBuf.ProtoMember(23)]
    public float deliveryWaitSeconds { get; set; }

    [ProtoBuf.ProtoMember(24)]
    public ProtoExpression numOrderSlotsExpression { get; set; }

    [ProtoBuf.ProtoMember(25)]
    public ProtoExpression allowSkippingExpression { get; set; }

    [ProtoBuf.ProtoMember(26)]
    public ProtoExpression skipRefreshSecondsExpression { get; set; }

    [ProtoBuf.ProtoMember(31)]
    public bool sellOrdersWholesale { get; set; }

    [ProtoBuf.ProtoMember(32)]
    public float successBonusXPRatio { get; set; }

    [ProtoBuf.ProtoMember(33)]
    public int cratesPerOrder { get; set; }

    /// <summary>
    /// String arrays are written one value per header, with no sub-message, matching the reader's
    /// plain ReadString loop.
    /// </summary>
    [ProtoBuf.ProtoMember(35)]
    public string[] creationMinutesBucketSettings { get; set; }

    [ProtoBuf.ProtoMember(36)]
    public string[] schemaIdBucketMappings { get; set; }

    [ProtoBuf.ProtoMember(37)]
    public ProtoExpression shouldUseLastBucketExpression { get; set; }

    [ProtoBuf.ProtoMember(51)]
    public bool isTimed { get; set; }

    [ProtoBuf.ProtoMember(52)]
    public string bulkRewardLootTableId { get; set; }

    [ProtoBuf.ProtoMember(53)]
    public bool shouldResetActiveTimeOnFirstSeen { get; set; }
}
