/*
 * Protobuf market record that extends ProtoData under tag 1001 and implements IProtoMarketItem
 * through members 102 to 131. Every member is optional, so a missing one keeps the type's default
 * of null, 0 or false. IProtoMarketItemExtensions decides visibility and buyability from
 * showInMarket, levelUnlock and the visible and buyable expressions. It decides premium status
 * from purchaseCosts.
 */
using ProtoBuf;

[ProtoDerivedFromData(1001, typeof(ProtoData))]
[ProtoContract]
public class ProtoMarketItem : ProtoData, IProtoMarketItem {

    [ProtoMember(102, IsRequired =false)]
    public string marketIcon { get; set; }
    
    /// <summary>
    /// Costs as id and amount pairs, with the validator tying the ids to ProtoInventoryItem
    /// records. IsPremium scans these keys for the hard currency.
    /// </summary>
    [ProtoIdArrayReferenceValidator(typeof(ProtoInventoryItem), true)]
    [ProtoMember(103, IsRequired = false)]
    public System.Collections.Generic.KeyValuePair<string, int>[] purchaseCosts { get; set; }

    /// <summary>
    /// IsBuyable blocks the item while this is above the player's level, so 0 never blocks.
    /// </summary>
    [ProtoMember(104, IsRequired =false)]
    public int levelUnlock { get; set; }

    /// <summary>
    /// When false, IsBuyable returns false before any other check.
    /// </summary>
    [ProtoMember(105, IsRequired = false)]
    public bool showInMarket { get; set; }

    /// <summary>
    /// Evaluated by IsVisibleInMarket, with true as the fallback.
    /// </summary>
    [ProtoMember(106, IsRequired =false)]
    public ProtoExpression visibleExpression { get; set; }

    /// <summary>
    /// Evaluated by IsBuyableInMarket, with true as the fallback.
    /// </summary>
    [ProtoMember(107, IsRequired =false)]
    public ProtoExpression buyableExpression  { get; set; }

    [ProtoMember(108, IsRequired =false)]
    public int marketPriority { get; set; }
    
    [ProtoMember(109, IsRequired=false)]
    public int maxInstances { get; set; }

    [ProtoMember(110, IsRequired = false)]
    public string groupName { get; set; }

    [ProtoMember(111, IsRequired = false)]
    public int groupLimit { get; set; }
    
    [ProtoMember(112, IsRequired = false)]
    public string buildItem { get; set; }

    [ProtoMember(113, IsRequired = false)]
    public int buildAmount { get; set; }
    
    [ProtoMember(114, IsRequired=false)]
    public int sellPrice { get; set; }

    [ProtoMember(115, IsRequired=false)]
    public bool suppressAvailabilityAlert { get; set; }
    
    [ProtoMember(116, IsRequired=false)]
    public int marketCategory { get; set; }

    [ProtoMember(117, IsRequired = false)]
    public int blobLoadLimit { get; set; }

    [ProtoMember(118, IsRequired = false)]
    public bool isGranted { get; set; }

    /// <summary>
    ///  this settings will allow to load custom prefab
    /// </summary>
    [ProtoMember(119, IsRequired = false)]
    public ProtoExpression customMarketPrefabExpression { get; set; }

    [ResourcePathValidator]
    [ProtoMember(120, IsRequired = false)]
    public string customMarketPrefab { get; set; }

    /// <summary>
    ///  this settings will allow to load custom prefab
    /// </summary>
    [ResourcePathValidator]
    [ProtoMember(121, IsRequired = false)]
    public string overrideMarketPrefab { get; set; }

    [ProtoMember(122, IsRequired = false)]
    public string cardDataProtoId { get; set; }

    [ProtoMember(123, IsRequired = false)]
    public ProtoExpression visibleEndtimeExpression { get; set; }

    [ProtoMember(124, IsRequired = false)]
    public string expiringTimeKey { get; set; }

    [ProtoMember(125, IsRequired = false)]
    public ProtoExpression expiringEndtimeExpression { get; set; }

    [ProtoMember(126, IsRequired = false)]
    public string lockedTextOverride { get; set; }

    [ProtoMember(127, IsRequired = false)]
    public bool peepSpawner { get; set; }

    [ProtoMember(128, IsRequired = false)]
    public string expiredDialogPath { get; set; }

    [ProtoMember(129, IsRequired = false)]
    public string backgroundColorOverride { get; set; }

    [ProtoMember(130, IsRequired = false)]
    public ProtoExpression purchaseCostAmountMultiplierExpression { get; set; }

    [ProtoMember(131, IsRequired = false)]
    public ProtoExpression overrideMarketPrefabExpression { get; set; }

}
