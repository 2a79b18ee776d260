/// <summary>
/// Extensions to IProtoMarketItem
/// </summary>
public static class IProtoMarketItemExtensions
{
    /// <summary>
    /// Evaluates visibleExpression in a context built from the item, passing true as the fallback
    /// to EvaluateOrDefault; IsBuyableInMarket does the same with buyableExpression.
    /// </summary>
    public static bool IsVisibleInMarket(this IProtoMarketItem item)
    {
        return item.visibleExpression.EvaluateOrDefault(true, new ProtoExpressionAutoEvalContext(item));
    }

    public static bool IsBuyableInMarket(this IProtoMarketItem item)
    {
        return item.buyableExpression.EvaluateOrDefault(true, new ProtoExpressionAutoEvalContext(item));
    }
    
    /// <summary>
    /// Each check runs only while the item is still buyable: showInMarket, the level unlock,
    /// visibility, then the buyable expression. A level of 0 or less uses SVLevelManager's current
    /// level. E.g. levelUnlock 5 against level 3 gives false.
    /// </summary>
    public static bool IsBuyable(this IProtoMarketItem item, int level= -1)
    {
        bool returnValue = true;

        if (!item.showInMarket)
        {
            returnValue = false;
        }
        int playerLevel = (level <= 0) ? SVLevelManager.Instance.Level : level;
        if (returnValue && item.levelUnlock > playerLevel)
        {
            returnValue = false;
        }

        if (returnValue && !item.IsVisibleInMarket())
        {
            returnValue = false;
        }

        if (returnValue && !item.IsBuyableInMarket())
        {
            returnValue = false;
        }
                
        return returnValue;
    }


    /// <summary>
    /// True when any purchase cost key equals the HardCostCurrency setting; an empty cost list
    /// gives false.
    /// </summary>
    public static bool IsPremium(this IProtoMarketItem item)
    {
        string hardCostCurrency = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
        foreach (var itemPurchaseCost in item.purchaseCosts)
        {
            if(itemPurchaseCost.Key == hardCostCurrency)
            {
                return true;
            }
        }
        return false;
    }
}
