using Legacy.Wellezo.Dravalin;
using Wellezo.Metrics.UserAcquisition;

/// <summary>
/// The game's calls into user-acquisition tracking: the first-time experience finished, a
/// purchase, a registration on a social network. Each goes to the tracker (Tracker), which
/// reports it to the trackers it was initialized with.
/// </summary>
public static class UATrackerInitializer
{
	public static void OnFTUEComplete()
	{
		Tracker.OnFTUECompleted();
	}

	public static void TrackPurchase(string currencyCode, double revenue, TransactionInfo transactionInfo)
	{
		Tracker.TrackPurchase(currencyCode, revenue, transactionInfo);
	}

	/// <summary>
	/// The network is given by its number (a ZDKSNID value).
	/// </summary>
	public static void TrackRegistration(int snid)
	{
		Tracker.OnRegistration((ZDKSNID)snid);
	}
}
