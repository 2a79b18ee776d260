/// <summary>
/// Delegate carrying a single item id.
/// </summary>
public delegate void ItemIdHandler(string itemId);
