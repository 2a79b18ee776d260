/// <summary>
/// An enumeration of the key names status_code, data and blob.
/// </summary>
public enum EosKeys { status_code, data, blob }
