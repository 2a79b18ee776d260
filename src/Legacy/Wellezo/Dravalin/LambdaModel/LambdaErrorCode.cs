/*
 * Error codes in two numbered ranges: SERVICE_UNKNOWN to NO_PLAYERID run 2000–2002, and the
 * BOOST_CREATE entries start at 2100.
 */
namespace Legacy.Wellezo.Dravalin.LambdaModel
{
	public enum LambdaErrorCode
	{
		SERVICE_UNKNOWN = 2000,
		NO_APPID,
		NO_PLAYERID,
		BOOST_CREATE_NO_BOOST_ID = 2100,
		BOOST_CREATE_NO_META,
		BOOST_CREATE_UKNOWN_GUILD,
		BOOST_CREATE_FAILURE_GUILD,
		BOOST_CREATE_FAILURE_AUCTION,
		BOOST_CREATE_TOO_MANY,
		BOOST_CREATE_SELF_TOO_MANY,
		/// <summary>
		/// UNKNOWN and OFFLINE follow on in sequence, so they take 2107 and 2108.
		/// </summary>
		UNKNOWN,
		OFFLINE
	}
}
