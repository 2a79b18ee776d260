namespace Wellezo.Payments.IAP
{
	/// <summary>
	/// Describes the all possible error state for fetching catalog.
	/// </summary>
	public enum FetchProductsError
	{ 
		/// <summary>
		/// Codes are negative and spaced apart, so they are never confused with counts or success.
		/// </summary>
		NotInitialized = -1000, 
		FetchingProductsAlreadyInProgress = -2000, 
		FetchCatalogFailed = -2100, 
		FetchStoreProductsFailed = -2200,
	}
}
