// Stands in for Branch of the Branch Metrics SDK for Unity. The Branch service and the device's share sheet are out of reach here: a session never opens and no link is shared; each answers with an error.
using System;
using System.Collections.Generic;

/// <summary>
/// The Branch deep-link service: user identity, sessions and shared links.
/// </summary>
public static class Branch
{
	private static string identity;
	private static bool debug;

	/// <summary>
	/// Names the user whose links and sessions follow.
	/// </summary>
	public static void setIdentity(string userId)
	{
		identity = userId;
	}

	/// <summary>
	/// Turns on Branch's test mode.
	/// </summary>
	public static void setDebug()
	{
		debug = true;
	}

	/// <summary>
	/// Opens a session; the callback gets the link that opened the app, or an error. No service
	/// answers here, so it always gets an error.
	/// </summary>
	public static void initSession(Action<BranchUniversalObject, BranchLinkProperties, string> callback)
	{
		if (callback != null)
		{
			callback(null, null, "Branch service unavailable");
		}
	}

	/// <summary>
	/// Makes a link to the content and shows the share sheet; the callback gets the chosen
	/// channel, or an error. There is no share sheet here, so it always gets an error.
	/// </summary>
	public static void shareLink(BranchUniversalObject universalObject, BranchLinkProperties linkProperties, string message, Action<Dictionary<string, object>, string> callback)
	{
		if (callback != null)
		{
			callback(null, "Sharing unavailable");
		}
	}
}
