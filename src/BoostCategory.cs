/// <summary>
/// Boost categories, valued 0 to 2, so Weather is the default.
/// </summary>
public enum BoostCategory
{
	Weather,
	Other,
	Transient
}
