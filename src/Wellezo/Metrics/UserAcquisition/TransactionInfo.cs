using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Wellezo.Metrics.UserAcquisition
{
	/// <summary>
	/// Holds information that can be logged for a transaction.
	/// </summary>
	public class TransactionInfo
	{
		/// <summary> Plugin-provided transaction identifier.</summary>
		/// <value>Should be base64 encoded.</value>
		public string TransactionId { get; private set; }
		/// <summary> Plugin-provided transaction receipt data.</summary>
		/// <value>Data generated from the store's purchase API.</value>
		public string ReceiptData { get; private set; }
		/// <summary> Plugin-provided signature or certificate of a transaction.</summary>
		/// <value>Data generated from the store's purchase API.</value>
		public string ReceiptSignature { get; private set; }
		/// <summary> The Store's transaction id</summary>
		/// <value>This value should come from the store's purchase API</value>
		public string ItemSku {get; private set;}
		/// <summary>
		/// Set only by the Android constructor, and null when the base constructor is used.
		/// </summary>
		public string DeveloperPayload { get; private set; }
		public string PurchaseToken { get; private set; }

		/// <summary>
		/// Base transaction object that only includes base properties.
		/// </summary>
		/// <param name="transactionId">Transaction identifier.</param>
		/// <param name="receiptData">Receipt data.</param>
		/// <param name="receiptSignature">Receipt signature.</param>
		public TransactionInfo(string transactionId, string receiptData, string receiptSignature)
		{
			TransactionId = transactionId;
			ReceiptData = receiptData;
			// A null signature is stored as an empty string, so ReceiptSignature is never null.
			// The id and receipt data are kept as given, null included.
			ReceiptSignature = receiptSignature ?? string.Empty;
		}
		
		/// <summary>
		/// Android-specific transaction object.
		/// </summary>
		/// <param name="transactionId">Transaction identifier.</param>
		/// <param name="receiptData">Receipt data.</param>
		/// <param name="receiptSignature">Receipt signature.</param>
		/// <param name="itemSku">Item sku determined from the product.</param>
		/// <param name="developerPayload">Developer payload.</param>
		/// <param name="purchaseToken">Purchase token.</param>
		public TransactionInfo(string transactionId, string receiptData, string receiptSignature, string itemSku, string developerPayload,
			string purchaseToken) : this(transactionId, receiptData, receiptSignature)
		{
			// The chained constructor runs first, so the signature rule applies here too.
			ItemSku = itemSku;
			DeveloperPayload = developerPayload;
			PurchaseToken = purchaseToken;
		}
	}
}
