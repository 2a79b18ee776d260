/// <summary>
/// Delegate carrying an item id and the id of the item that was used.
/// </summary>
public delegate void ItemIdWithItemUsedHandler(string itemId, string usedId);
