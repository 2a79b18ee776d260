namespace Wellezo.Payments.IAP 
{
	/// <summary>
	/// Describes the all supported store for android platform.
	/// </summary>
	public enum AndroidStore
	{ 
		/// <summary>
		/// GooglePlay is zero, so an unset value selects Google Play.
		/// </summary>
		GooglePlay,
		Amazon
	}
}
