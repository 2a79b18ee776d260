namespace Wellezo.Dravalin.Services.Track
{
	/// <summary>
	/// Represents the types of goods that track will track.
	/// </summary>
	public enum GoodsSubtype
	{
		/// <summary>
		/// Perpetual goods.
		/// </summary>
		Perpetual,
		/// <summary>
		/// Null goods (check docs on track to see what this means).
		/// </summary>
		Null,
	}
}
