/// <summary>
/// Delegate that takes an int currency value and returns an int result.
/// </summary>
public delegate int EventsCurrencyCallback(int currencyValue);
