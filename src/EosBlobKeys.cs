/// <summary>
/// A one-member key enumeration; yellowbox is its sole value.
/// </summary>
public enum EosBlobKeys { yellowbox }
