public enum BuffFeature
{
	/// <summary>
	/// BonusCoins is pinned to 0; GrowTime and BonusOutput follow as 1 and 2.
	/// </summary>
	BonusCoins = 0,     // Not in use yet
	GrowTime,
	BonusOutput         // Not in use yet
}
