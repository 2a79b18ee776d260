namespace Wellezo.Dravalin.Services.Track
{
	/// <summary>
	/// The payment provider a payment call names (TrackEnums gives each its report key).
	/// </summary>
	public enum Provider
	{
		Android,
		Att,
		FbCredits,
		GameCard,
		GlobalCollect,
		Itunes,
		Offerpal,
		Paymentech,
		PaypalEco,
		Sprint,
		Tmobile
	}
}
