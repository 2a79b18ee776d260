/*
 * Holds one stored user key record and converts it to and from a string-keyed map. ToJson writes
 * every field under its own name, with snid as an int. FromJson reads the same keys back. Any key
 * that is absent falls back to null, zero or Anonymous.
 */
using System.Collections.Generic;

namespace Legacy.Wellezo.Dravalin
{
public struct UserKeyData
{
	public string label;
	public string userkey;
	public string userId;
	public long zid;
	public string token;
	public string playerId;
	public string expires;
	public ZDKSNID snid;

	public object ToJson() {
		return new Dictionary<string, object> {
			{ "label", label },
			{ "userkey", userkey },
			{ "userId", userId },
			{ "zid", zid },
			{ "token", token },
			{ "playerId", playerId },
			{ "expires", expires },
			{ "snid", (int)snid },
		};
	}

	public static UserKeyData FromJson(object hsh)
	{
		UserKeyData userkeyData;
		userkeyData.label = null;
		userkeyData.userkey = null;
		userkeyData.userId = null;
		userkeyData.zid = 0;
		userkeyData.token = null;
		userkeyData.playerId = null;
		userkeyData.expires = null;
		userkeyData.snid = ZDKSNID.Anonymous;

		// A null argument casts to null and is replaced by an empty map, so every field gets its
		// default. A non-null object of another type throws InvalidCastException.
		var dict = (Dictionary<string, object>)hsh;
		if (dict == null)
		{
			dict = new Dictionary<string, object>();
		}

		userkeyData.label = WellezoUtil.GetOrDefault(dict, "label", (string)null);
		userkeyData.userkey = WellezoUtil.GetOrDefault(dict, "userkey", (string)null);
		userkeyData.userId = WellezoUtil.GetOrDefault(dict, "userId", (string)null);
		userkeyData.zid = WellezoUtil.GetOrDefault(dict, "zid", (long)0);
		userkeyData.token = WellezoUtil.GetOrDefault(dict, "token", (string)null);
		userkeyData.playerId = WellezoUtil.GetOrDefault(dict, "playerId", (string)null);
		userkeyData.expires = WellezoUtil.GetOrDefault(dict, "expires", (string)null);
		userkeyData.snid = (ZDKSNID)WellezoUtil.GetOrDefault(dict, "snid", (int)ZDKSNID.Anonymous);

		return userkeyData;
	}
};
}
