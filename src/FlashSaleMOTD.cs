/// <summary>
/// The flash sale card's own requirement check.
/// </summary>
public static class FlashSaleMOTD
{
	/// <summary>
	/// Null when the card may show: it names at least one in-app purchase, and each is in the game
	/// data and shown to the user. Otherwise the reason it may not.
	/// </summary>
	public static string CheckRequirements(ProtoMotd card)
	{
		if (card == null)
		{
			return "no card";
		}
		string[] ids = card.getCardDataProtoIds();
		if (ids.Length == 0)
		{
			return "no in-app purchase named";
		}
		foreach (string id in ids)
		{
			ProtoInAppPurchase iap = PelneVexDatabase.GetDataByTypeAndId<ProtoInAppPurchase>(id);
			if (iap == null)
			{
				return "unknown in-app purchase " + id;
			}
			if (!iap.showToUser)
			{
				return "in-app purchase " + id + " is hidden";
			}
		}
		return null;
	}
}
