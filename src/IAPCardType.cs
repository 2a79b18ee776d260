/// <summary>
/// Store card kinds; Undefined is last at 6, while the default value 0 is Coins.
/// </summary>
public enum IAPCardType
{
	Coins = 0,
	Keys,
	SpecialCurrency,
	StarterPack,
	Consumables,
	ThemePack,
	Undefined,
}
