/// <summary>
/// Currency kinds for a store page, valued 0 to 3.
/// </summary>
public enum IAPPageCurrencyType
{
	SoftCurrency = 0,
	HardCurrency,
	SpecialCurrency,
	Consumables
}
