using System.Collections;
using System.Collections.ObjectModel;
using Wellezo.Core.Util;
using System;

namespace Wellezo.Payments.IAP
{
	/// <summary>
	/// A simple IAP interface that should make sense across any platform.
	/// </summary>
	[Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
	public interface IInAppPurchase
	{
		/// <summary>
		/// Invoked when the SDK is ready for purchase after Initialize() is called.
		/// </summary>
		[Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
		event EventHandler<OnReadyEventArgs> OnReady;

		/// <summary>
		/// <para>Invoked when a purchase did not fully succeed, due to certain conditions, which includes:-</para>
		/// <para>(1) product_already_owned - IOS only, product cannot be purchased because user already owns it.</para>
		/// <para>Use RestorePurchases() to restore the purchase, and bring back the product to user.</para>
		/// <para>(2) purchase_stuck_deferred - IOS only, product was purchased, BUT the purchase was
		/// still in deferred state.</para>
		/// <para>(3) purchase_stuck_purchasing - IOS only, product was purchased, BUT the purchase was
		/// still in purchasing state.</para>
		/// <para>In the last two warnings, the game should ignore the current ongoing purchase and
		/// continues with non-IAP processes to allow user to play, test, etc. If there's a pending
		/// IAP deferred state, the server's NudgePayment (triggered through InAppPurchase.cs'
		/// OnAppResume()) will try to resolve it through telling Apple's Store Kit.</para>
		/// <para>(4) invalid_receipt - IOS only, product was purchased, BUT the Apple's receipt validation returned status 21009. This means the Store Kit failed to fetch the app receipt from the Release Version of AppStoreServer.</para>
		/// </summary>
		[Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
		event EventHandler<TransactionEventArgs> OnPurchaseWarning;

		/// <summary>
		/// Invoked when a purchase was successful.
		/// </summary>
		[Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
		event EventHandler<TransactionEventArgs> OnPurchaseCompleted;

		/// <summary>
		/// Invoked when a purchase has failed.
		/// </summary>
		[Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
		event EventHandler<TransactionEventArgs> OnPurchaseFailed;

		/// <summary>
		/// Invoked when a purchase was cancelled.
		/// </summary>
		[Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
		event EventHandler<TransactionEventArgs> OnPurchaseCancelled;

		/// <summary>
		/// Invoked when a purchase was restored.
		/// </summary>
		[Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
		event EventHandler<PurchaseRestoredEventArgs> OnPurchaseRestored;

		/// <summary>
		/// Invoked when a purchase is pending (waiting for parent approval).
		/// </summary>
		[Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
		event EventHandler<TransactionEventArgs> OnPurchasePendingApproval;

		/// <summary>
		/// Invoked on good/bad GetProducts transaction.
		/// </summary>
		[Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
		event EventHandler<GetProductsEventArgs> OnGetProducts;

		/// <summary>
		/// Invoked on good/bad GetTransactionHistory transaction.
		/// </summary>
		[Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
		event EventHandler<GetTransactionHistoryEventArgs> OnGetTransactionHistory;

		/// <summary>
		/// Gets a ReadOnlyCollection of Product Ids that are invalid (error MissingProduct) to prevent
		/// unnecessary processing similar to a modal sheet of 'This release is missing xxx'.
		/// </summary>
		[Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
		ReadOnlyCollection<string> InvalidProductIds { get; }

		/// <summary>
		/// Gets a ReadOnlyCollection of PurchasableItems.
		/// </summary>
		[Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
		ReadOnlyCollection<PurchasableItem> PurchasableItems { get; }

		/// <summary>
		/// Gets a ReadOnlyDictionary of PurchasableItems, where the key is the purchasable_item_id and the values are PurchasableItems.
		/// </summary>
		[Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
		Wellezo.Core.Util.ReadOnlyDictionary<string, PurchasableItem> PurchasableItemsById { get; }

		/// <summary>
		/// Gets a ReadOnlyDictionary of PurchasableItems, where the key is the product_id and the values are PurchasableItems. This is
		/// only relevant in IOS, where the server will return the recently updated purchasable_item_id and corresponding product_id.
		/// The product_id in IOS may change from one version to the next, so rather than change app builds, we use the product_id
		/// returned by OGS. NOTE that for a short period of time, we may return the old and new product ids while we distribute
		/// the new ids to all installations of the application.
		/// </summary>
		[Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
		Wellezo.Core.Util.ReadOnlyDictionary<string, PurchasableItem> PurchasableItemsByProductId { get; }

		/// <summary>
		/// Gets a flag indicating if this instance is initialized.
		/// </summary>
		[Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
		bool IsInitialized { get; }

		/// <summary>
		/// One time call to initialize in app purchases.
		/// In OGS 2.0, Initialize obtains a catalog token, then uses that to fetch the purchasable
		/// items from the game catalog. Platform stores are not yet initialized, however purchasable
		/// items are available.
		/// </summary>
		/// <returns>The initialize.</returns>
		[Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
		IEnumerator Initialize();

		/// <summary>
		/// Destroys the IInAppPurchase. After a destroy, the IInAppPurchase is in a non initialized state.
		/// </summary>
		[Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
		void Destroy();

		/// <summary>
		/// Invokes this.NudgePayments() which performs the necessary catching up with the game server.
		/// For IOS, this will check for dangling purchases that are possibly incomplete and attempt to
		/// ping Apple to resolve the status.
		/// </summary>
		/// <returns>The resume.</returns>
		[Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
		IEnumerator OnResume();

		/// <summary>
		/// Invokes PluginStore.Shutdown()
		/// </summary>
		/// <returns>The pause.</returns>
		[Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
		IEnumerator OnPause();

		/// <summary>
		/// Gets the products registered on this instance.
		/// In OGS 2.1, the implementation becomes the same as GetTransactionHistory, which should
		/// never be called outside of initialization (or when necessary).
		/// </summary>
		/// <returns>The products.</returns>
		[Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
		IEnumerator GetProducts();

		/// <summary>
		/// Purchase the specified purchasableItem.
		/// </summary>
		/// <param name="purchasableItem">Purchasable item.</param>
		[Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
		IEnumerator Purchase(PurchasableItem purchasableItem);

		/// <summary>
		/// Purchase the specified purchasableItem using the specified parameters.
		/// </summary>
		[Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
		IEnumerator Purchase(PurchaseRequest purchaseRequest);

		/// <summary>
		/// Gets the transaction history.
		/// </summary>
		/// <returns>The transaction history.</returns>
		/// <param name="transactionHistoryRequest">Transaction history request.</param>
		[Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
		IEnumerator GetTransactionHistory(TransactionHistoryRequest transactionHistoryRequest);

		/// <summary>
		/// Request for an restore of prior transactions, as might have occurred before upgrades or when user logs
		/// in with previous device history.
		/// </summary>
		[Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
		void RestorePurchases();

		/// <summary>
		/// Finishes the transaction.
		/// </summary>
		/// <returns>The transaction.</returns>
		/// <param name="transaction">Transaction.</param>
		[Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
		void FinishTransaction(Transaction transaction);
	}
}
