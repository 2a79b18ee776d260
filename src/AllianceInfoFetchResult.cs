using Legacy.Wellezo.Dravalin;

/// <summary>
/// The answer to a request for one alliance: the service result and, when it succeeded, the
/// alliance.
/// </summary>
public class AllianceInfoFetchResult
{
	public readonly GuildsV2.CallbackArgs Result;

	public readonly AllianceInfo AllianceInfo;

	public AllianceInfoFetchResult(GuildsV2.CallbackArgs result, AllianceInfo allianceInfo)
	{
		Result = result;
		AllianceInfo = allianceInfo;
	}
}
