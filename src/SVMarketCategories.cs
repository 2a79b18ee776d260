/// <summary>
/// Market categories beyond the shop's tabs (MarketCategory).
/// </summary>
public static class SVMarketCategories
{
	/// <summary>
	/// Numbered after MarketCategory's, in the same marketCategory field of the game data.
	/// </summary>
	public enum Category
	{
		/// <summary>
		/// Items the back porch can store.
		/// </summary>
		Backporch = 9,
	}
}
