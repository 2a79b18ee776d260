/// <summary>
/// Storage kinds, valued 0 to 3, with All declared after the three specific stores.
/// </summary>
public enum FarmStorageType
{
	Barn,
	Silo,
	BackPorch,
	All
}
