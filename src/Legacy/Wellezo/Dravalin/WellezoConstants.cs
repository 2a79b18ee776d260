using System;

namespace Legacy.Wellezo.Dravalin
{
	/// <summary>
	/// The app's identity and the addresses of its services. Every service address lies under the
	/// game server's address, which the GAME_SERVER_URL environment setting names (this machine,
	/// http://localhost:8080, when unset). DRAVALIN.SetUp may replace AppId, DapiUrl, DeviceName,
	/// UserkeyLabel and ClientId from its config.
	/// </summary>
	public static class WellezoConstants
	{
		public const string Amazon = "Amazon";

		public static string AppId = "1";
		public static DRAVALINClientID ClientId = DRAVALINClientID.AndroidPhone;
		public static string gameTitle = "Farm";
		public static string GameSkuVersion = "1.0.0";
		public static string BundleId = "com.example.farm";
		public static string DeviceName = Environment.MachineName;
		public static string UserkeyLabel = "userkey";
		public static string deviceAdvertisingID = string.Empty;
		public static string FacebookAppId = string.Empty;
		/// <summary>
		/// The game's id at the ad service (Unity Ads), which the ads package starts with.
		/// </summary>
		public static int AdsGameId = 1;
		public static string MecoClientReceiptKey = string.Empty;
		public static string PushNotifSenderId = string.Empty;
		public static string PushNotifSenderIdKindle = string.Empty;
		public static string PNClientPlatform = "android";

		/// <summary>
		/// App versions (as numbers) that the forced-update prompt, the Oops messages and the
		/// localization service are keyed by.
		/// </summary>
		public static int AppVersionRequiredByForcedUpdate = 1;
		public static string AppVersionRequiredByOops = "1.0.0";
		public static string AppVersionForLocalizationService = "1.0.0";

		public static string ServerUrl = (Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://localhost:8080").TrimEnd('/');
		public static string DapiUrl = ServerUrl + "/dapi";
		public static string AuctionUrl = ServerUrl + "/auction";
		public static string LambdaUrl = ServerUrl + "/lambda";
		public static string GuildsUrlV2 = ServerUrl + "/guilds";
		public static string FinderUrl = ServerUrl + "/finder";
		public static string LocalizationUrl = ServerUrl + "/localization";
		public static string PbrHostURI = ServerUrl + "/pbr/";

		public static bool IsKindle
		{
			get { return ClientId == DRAVALINClientID.Kindle; }
		}

		/// <summary>
		/// The locale the game shows, e.g. "en_US".
		/// </summary>
		public static string LocaleCode
		{
			get { return ZLocalization.ZLoc.instance != null ? ZLocalization.ZLoc.instance.LocaleCode : "en_US"; }
		}
	}
}
