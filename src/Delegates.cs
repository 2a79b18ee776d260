/// <summary>
/// Callback signatures for orderboard events, each taking the board's id as its first argument.
/// </summary>
public delegate void OrderboardBuythroughEvent(string orderboardId, int amount, string currency, string boughtString);
public delegate void OrderboardOrderEvent(string orderboardId, Order order, int index);
public delegate void OrderboardEvent(string orderboardId);
