public enum ClampType
{
	/// <summary>
	/// None is pinned to 0, the default when no clamp type is set.
	/// </summary>
	None = 0,
	IsoWorld,	// clamp to iso world edges
	Manual		// clamp to user specified min/max values
}
