/// <summary>
/// The market categories the purchase pages market besides the product types: special items and
/// extras (prized animals).
/// </summary>
public enum IAPMarketingType
{
	EXTRAS = MarketCategory.PrizedAnimal,
	SPECIAL = MarketCategory.SpecialItem
}
