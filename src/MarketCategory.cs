/// <summary>
/// Market categories valued 0 to 8; BUILDINGS and DECORATION are aliases for WorkStation and
/// Decoration.
/// </summary>
public enum MarketCategory
{
	None = 0,
	Crop = 1,
	Animal = 2,
	WorkStation = 3,
	Decoration = 4,
	PrizedAnimal = 5,
	FarmHand = 6,
	PremiumFarmHand = 7,
	SpecialItem = 8,
	BUILDINGS = WorkStation,
	DECORATION = Decoration,
}
