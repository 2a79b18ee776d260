using System;

/// <summary>
/// The bridge to the device's Twitter account. This device has no Twitter account to grant
/// access to: access is refused and no tweet is sent.
/// </summary>
public static class SVTwitter
{
	private static string _consumerKey;

	private static string _consumerSecret;

	public static void TwitterInitialise(string consumerKey, string consumerSecret)
	{
		_consumerKey = consumerKey;
		_consumerSecret = consumerSecret;
	}

	public static void TwitterDeinitialise()
	{
		_consumerKey = null;
		_consumerSecret = null;
	}

	/// <summary>
	/// Asks for the account; the callback gets whether access was granted.
	/// </summary>
	public static void TwitterRequestAccountAccess(Action<bool> callback)
	{
		if (callback != null)
		{
			callback(false);
		}
	}

	/// <summary>
	/// Tweets the text with the link and the image; the callback gets whether it was sent.
	/// </summary>
	public static void TwitterRequestTweet(string text, string url, string imageUrl, Action<bool> callback)
	{
		if (callback != null)
		{
			callback(false);
		}
	}
}
