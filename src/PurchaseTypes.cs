/// <summary>
/// Enums classifying players by payment behavior and tier, purchases by currency kind, and targeted
/// purchase types.
/// </summary>
public enum PlayerPurchaseCategory
{
    ACTIVE_PAYER,
    MONTHLY_ACTIVE_PAYER,
    LAPSED_MONTHLY_ACTIVE_PAYER,
    NON_ACTIVE_PAYER,
    /// <summary>
    /// ANY comes after the concrete categories, as PAYER_TIER_ANY does among tiers.
    /// </summary>
    ANY,
};

public enum PlayerPurchaseTier
{
    PAYER_TIER_ONE,
    PAYER_TIER_TWO,
    PAYER_TIER_THREE,
    PAYER_TIER_ANY,
};

public enum PurchaseCategory
{
    SoftCurrency,
    HardCurrency,
    SpecialCurrency,
    Package,
};

public enum TargetedIAPType
{
    InAppPurchaseCoins,
    InAppPurchaseCrowns,
    InAppPurchasePearls,
    OutOfCurrencyCrowns,
    OutOfCurrencyCoins,
    OutOfCurrencyPearls,
    OldInAppPurchaseCoins,
    OldInAppPurchaseCrowns,
    OldInAppPurchasePearls,
};
