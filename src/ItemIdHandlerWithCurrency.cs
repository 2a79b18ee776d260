/// <summary>
/// Delegate carrying an item id and a finish currency string.
/// </summary>
public delegate void ItemIdHandlerWithCurrency(string itemId, string finishCurrency);
