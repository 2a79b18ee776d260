/// <summary>
/// Declares the merchant data contract. Each property's ProtoMember number is the field number
/// ReadProtoMerchant switches on. ProtoInclude marks ProtoMarketPrefab as a subtype whose fields
/// protobuf-net nests under field 206. Members with IsRequired = true are written even when they
/// hold their type's default value, such as 0 or false.
/// </summary>
[ProtoBuf.ProtoContract(), ProtoBuf.ProtoInclude(206, typeof(ProtoMarketPrefab))]
public class ProtoMerchant : ProtoItem
{
    /// <summary>
    /// Required strings are still left out when null, because there is no value to write.
    /// </summary>
    [ProtoBuf.ProtoMember(17, IsRequired = true)]
    public string prefab { get; set; }

    [ProtoBuf.ProtoMember(19, IsRequired = true)]
    public string icon { get; set; }

    [ProtoBuf.ProtoMember(21, IsRequired = true)]
    public int constructionTimeSeconds { get; set; }

    [ProtoBuf.ProtoMember(22, IsRequired = true)]
    public int constructionAccelerationCashCost { get; set; }

    [ProtoBuf.ProtoMember(31, IsRequired = true)]
    public string constructionLoot { get; set; }

    /// <summary>
    /// maxOffers and minOffers are optional, so a value of 0 is not written and comes back as 0 on
    /// read.
    /// </summary>
    [ProtoBuf.ProtoMember(34)]
    public int maxOffers { get; set; }

    [ProtoBuf.ProtoMember(35)]
    public int minOffers { get; set; }

    [ProtoBuf.ProtoMember(36, IsRequired = true)]
    public int offerWaitSeconds { get; set; }

    [ProtoBuf.ProtoMember(38, IsRequired = true)]
    public int activeSeconds { get; set; }

    [ProtoBuf.ProtoMember(39, IsRequired = true)]
    public int waitSeconds { get; set; }

    [ProtoBuf.ProtoMember(40, IsRequired = true)]
    public int canDismissLevel { get; set; }

    /// <summary>
    /// sources is written as one field-46 entry per element; a null or empty array writes nothing
    /// despite IsRequired.
    /// </summary>
    [ProtoBuf.ProtoMember(46, IsRequired = true)]
    public ProtoMerchantSource[] sources { get; set; }

    [ProtoBuf.ProtoMember(49, IsRequired = true)]
    public float goldBonusMultiplier { get; set; }

    [ProtoBuf.ProtoMember(50, IsRequired = true)]
    public float xpBonusMultiplier { get; set; }

    [ProtoBuf.ProtoMember(51, IsRequired = true)]
    public bool checkCraftingAbility { get; set; }

    [ProtoBuf.ProtoMember(52)]
    public ProtoExpression openExpression { get; set; }

    [ProtoBuf.ProtoMember(53)]
    public ProtoMerchantLevel[] levels { get; set; }

    [ProtoBuf.ProtoMember(102)]
    public string marketIcon { get; set; }

    /// <summary>
    /// Each pair is serialized as its own sub-message under field 103, matching the per-entry read
    /// in ReadProtoMerchant.
    /// </summary>
    [ProtoBuf.ProtoMember(103)]
    public System.Collections.Generic.KeyValuePair<string, int>[] purchaseCosts { get; set; }

    [ProtoBuf.ProtoMember(104)]
    public int levelUnlock { get; set; }

    [ProtoBuf.ProtoMember(105)]
    public bool showInMarket { get; set; }

    /// <summary>
    /// Expression members are nested messages, omitted entirely when null.
    /// </summary>
    [ProtoBuf.ProtoMember(106)]
    public ProtoExpression visibleExpression { get; set; }

    [ProtoBuf.ProtoMember(107)]
    public ProtoExpression buyableExpression { get; set; }

    [ProtoBuf.ProtoMember(108)]
    public int marketPriority { get; set; }

    [ProtoBuf.ProtoMember(109)]
    public int maxInstances { get; set; }

    [ProtoBuf.ProtoMember(110)]
    public string groupName { get; set; }

    [ProtoBuf.ProtoMember(111)]
    public int groupLimit { get; set; }

    [ProtoBuf.ProtoMember(112)]
    public string buildItem { get; set; }

    [ProtoBuf.ProtoMember(113)]
    public int buildAmount { get; set; }

    [ProtoBuf.ProtoMember(114)]
    public int sellPrice { get; set; }

    [ProtoBuf.ProtoMember(115)]
    public bool suppressAvailabilityAlert { get; set; }

    [ProtoBuf.ProtoMember(116)]
    public int marketCategory { get; set; }

    [ProtoBuf.ProtoMember(117)]
    public int blobLoadLimit { get; set; }

    [ProtoBuf.ProtoMember(118)]
    public bool isGranted { get; set; }

    [ProtoBuf.ProtoMember(119)]
    public ProtoExpression customMarketPrefabExpression { get; set; }

    [ProtoBuf.ProtoMember(120)]
    public string customMarketPrefab { get; set; }

    [ProtoBuf.ProtoMember(121)]
    public string overrideMarketPrefab { get; set; }

    [ProtoBuf.ProtoMember(122)]
    public string cardDataProtoId { get; set; }

    [ProtoBuf.ProtoMember(123)]
    public ProtoExpression visibleEndtimeExpression { get; set; }

    [ProtoBuf.ProtoMember(124)]
    public string expiringTimeKey { get; set; }

    [ProtoBuf.ProtoMember(125)]
    public ProtoExpression expiringEndtimeExpression { get; set; }

    [ProtoBuf.ProtoMember(126)]
    public string lockedTextOverride { get; set; }

    [ProtoBuf.ProtoMember(127)]
    public bool peepSpawner { get; set; }

    [ProtoBuf.ProtoMember(128)]
    public string expiredDialogPath { get; set; }

    [ProtoBuf.ProtoMember(129)]
    public string backgroundColorOverride { get; set; }

    [ProtoBuf.ProtoMember(130)]
    public ProtoExpression purchaseCostAmountMultiplierExpression { get; set; }

    [ProtoBuf.ProtoMember(131)]
    public ProtoExpression overrideMarketPrefabExpression { get; set; }
}
