namespace Wellezo.Metrics.UserAcquisition
{
	/// <summary>
	/// Tracker parameter keys.
	/// </summary>
	public class TrackerParameterKeys
	{
		/// <summary>
		/// Current SDK Version.
		/// </summary>
		public const string SDKVersion = "UASDKVersion";
		
		/// <summary>
		/// Registration Method e.g Facebook, Google Plus etc.
		/// </summary>
		public const string RegistrationMethod = "registrar";

		/// <summary>
		/// The new level reached by the player.
		/// </summary>
		public const string NewLevel = "newLevel";
		
		/// <summary>
		/// Tutorial Identifier e.g 1,2,3 or "Town Hall Lv. 1"
		/// </summary>
		public const string TutorialIdentifier = "tutorialIdentifier";

		/// <summary> A Wellezo Partner Network ID for this game.</summary>
		public const string ZID = "ZID";
		/// <summary> Name of the game the event is coming from.</summary>
		public const string GameID = "gameID";
		/// <summary> Tracking event name. This will get logged in the Games Data Warehouse.</summary>
		public const string EventName = "event_name";
		/// <summary> The device's ANDROID_ID.  (Do not generate a replacement ID if it cannot be retrieved.)</summary>
		public const string AndroidID = "android_id";
        /// <summary> A plugin-provided transaction identifier. This may not always be unique.</summary>
        public const string TransactionId = "transaction_id";
        /// <summary> Base64 encoded transaction data provided by the IAP API.</summary>
        public const string ReceiptData = "receipt_data";
        /// <summary> Signature or certificate of the transaction optionally provided by the IAP API.</summary>
        public const string ReceiptSignature = "receipt_signature";
	}
}
