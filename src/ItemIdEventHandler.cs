/// <summary>
/// Delegate carrying an item id and an event id.
/// </summary>
public delegate void ItemIdEventHandler(string id, string eventId);
