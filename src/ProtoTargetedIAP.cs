/*
 * Groups purchase packages for targeting: ProtoTargetedIAP holds ProtoTargetedIAPInfo package
 * names with a targeting type, a requirements expression, a purchase category and a tier.
 */
using ProtoBuf;



[ProtoContract()]
public class ProtoTargetedIAPInfo
{
    [ProtoMember(1, IsRequired = false)]
    public string IAPPackageName;

    public ProtoTargetedIAPInfo()
    {
    }
}

[ProtoContract]
[ProtoDerivedFromData(224, typeof(ProtoData))]
public class ProtoTargetedIAP : ProtoData
{
    /// <summary>
    /// Empty by default so a record with no packages reads as an empty array.
    /// </summary>
    public ProtoTargetedIAP()
    {
        this.IAPPackages = new ProtoTargetedIAPInfo[0];
    }

    [ProtoMember(2, IsRequired = false)]
    public ProtoTargetedIAPInfo[] IAPPackages;

    [ProtoMember(3, IsRequired = false)]
    public TargetedIAPType IAPType;

    [ProtoMember(4, IsRequired = false)]
    public ProtoExpression requirements;

    [ProtoMember(5, IsRequired = false)]
    public PlayerPurchaseCategory category;

    [ProtoMember(6, IsRequired = false)]
    public PlayerPurchaseTier tier;
}
