namespace Wellezo.Metrics.Analytics
{
	/// <summary>
	/// Describes the possible game economy types.
	/// 
	/// This is of limited value when working with the ZDC, but the value is reported
	/// to panther over the standard endpoints.
	/// </summary>
	public enum GameEconomy
	{
		/// <summary>
		/// Game only supports free content through gold gems, etc.  This game doesn't support paid content through gold rare, etc.
		/// </summary>
		Free,
		
		/// <summary>
		/// Game only supports paid content through gold rare, etc.  This game doesn't support free content through gold gems, etc.
		/// </summary>
		Paid,
		
		/// <summary>
		/// Game supports free content through gold gems, etc.  Game supports paid content through gold rare, etc. also.
		/// </summary>
		MixedSpend
	}
}
