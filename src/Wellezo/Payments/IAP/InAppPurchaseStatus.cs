using System;

namespace Wellezo.Payments.IAP
{
    /// <summary>
    /// @deprecated as it duplicates the functionality of TransactionError. 
    /// </summary>
    [Obsolete("InAppPurchaseStatus is deprecated, as it duplicates the functionality of TransactionError.")]
    public enum InAppPurchaseStatus
	{
		/// <summary>
		/// Zero is the default for an unset value, so an uninitialised status reads as Unknown
		/// rather than Success.
		/// </summary>
		Unknown = 0,
		Success = 1,
		Failed = 2,
		/// <summary>
		/// The negative codes are spaced by thousands per stage, so the thousands digit tells which
		/// stage failed.
		/// </summary>
		InitializationError = -1000,
		ProductsNotFound = -2000,
		/// <summary>
		/// This sits inside the -2000 products band, next to the -2100 to -2140 catalog fetch
		/// errors.
		/// </summary>
		PurchasableItemNotFound = -2100,
		GetStoreProductFailure = -3000,
		ReceiptValidationError = -4000,
		PurchaseError = -5000
	}
}
