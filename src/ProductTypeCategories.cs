/// <summary>
/// The market categories (ProtoMarketItem.marketCategory) that the level-up list shows, by the
/// kind of product: crops, animals, workstations with their recipes, and decorations.
/// </summary>
public enum ProductTypeCategories
{
	FARMING = 1,
	ANIMALS = 2,
	RECIPES = 3,
	DECORATIONS = 4
}
