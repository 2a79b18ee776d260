namespace Wellezo.Payments.IAP 
{
	/// <summary>
	/// Marked as deprecated-- due to lack of use.
	/// Enumerator to help catalog decide retry behavior.
	/// </summary>
	[System.Obsolete("The CatalogRetryHelper enum is deprecated.  While currently still functional, the capability to change the behavior to something other than retries with delay will be removed in the future.")]
	public enum CatalogRetryHelper
	{ 
		/// <summary>
		/// RetryThreeTimesWithNoDelay is zero, so an unset field means three immediate retries
		/// rather than the delayed behaviour.
		/// </summary>
		RetryThreeTimesWithNoDelay, 
		IndefiniteRetriesWithDelay
	}
}
