/// <summary>
/// Holds one static delegate field per trading event: buy, delete, collect, create failure, synced
/// and started. Listeners attach to a field, and the matching Send method invokes it. Each Send
/// method checks for null first, so firing an event that has no subscribers does nothing instead of
/// throwing. A multicast delegate calls every attached handler with the same offer.
/// </summary>
public static class TradingNotifications
{
	public delegate void OnTradingOfferBuy(TradingOffer offer);

	public delegate void OnTradingOfferDelete(TradingOffer offer);

	public delegate void OnTradingOfferCollect(TradingOffer offer);

	public delegate void OnTradingOfferCreateFailure(TradingOffer offer);

	public delegate void SyncedOffersNotification();

	public delegate void ServiceStartedNotification();

	public static OnTradingOfferBuy BuyNotification;

	public static OnTradingOfferDelete DeleteNotification;

	public static OnTradingOfferCollect CollectNotification;

	public static OnTradingOfferCreateFailure CreateFailureNotification;

	public static SyncedOffersNotification SyncedNotification;

	public static SyncedOffersNotification StartedNotification;

	public static void SendBuyNotification(TradingOffer offer)
	{
		if (BuyNotification != null)
		{
			BuyNotification(offer);
		}
	}

	public static void SendDeleteNotification(TradingOffer offer)
	{
		if (DeleteNotification != null)
		{
			DeleteNotification(offer);
		}
	}

	public static void SendCollectNotification(TradingOffer offer)
	{
		if (CollectNotification != null)
		{
			CollectNotification(offer);
		}
	}

	public static void SendCreateFailureNotification(TradingOffer offer)
	{
		if (CreateFailureNotification != null)
		{
			CreateFailureNotification(offer);
		}
	}

	public static void SendSyncedNotification()
	{
		if (SyncedNotification != null)
		{
			SyncedNotification();
		}
	}

	public static void SendStartedNotification()
	{
		if (StartedNotification != null)
		{
			StartedNotification();
		}
	}

	/// <summary>
	/// Detaches the handlers for buy, delete, collect, create failure and synced.
	/// StartedNotification is not reset here, so its subscribers stay attached after Clear.
	/// </summary>
	public static void Clear()
	{
		BuyNotification = null;
		DeleteNotification = null;
		CollectNotification = null;
		CreateFailureNotification = null;
		SyncedNotification = null;
	}
}
