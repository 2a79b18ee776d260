using System;
using System.Collections.Generic;

/// <summary>
/// Stands in for the bridge to the device's Twitter account: access is granted (the account is
/// linked) and a tweet asked for is posted. It keeps what it was given: the app's keys, whether the
/// account is linked, and each tweet posted.
/// </summary>
public static class SVTwitter
{
	/// <summary>
	/// A tweet posted: its text, link and image.
	/// </summary>
	public sealed class Tweet
	{
		public string Text;
		public string Url;
		public string ImageUrl;
	}

	private static string _consumerKey;

	private static string _consumerSecret;

	private static readonly List<Tweet> _tweets = new List<Tweet>();

	/// <summary>
	/// Whether the account is linked (access was granted since the bridge was set up).
	/// </summary>
	public static bool IsLinked { get; private set; }

	/// <summary>
	/// The tweets posted, oldest first.
	/// </summary>
	public static IList<Tweet> Tweets
	{
		get { return _tweets.AsReadOnly(); }
	}

	public static void TwitterInitialise(string consumerKey, string consumerSecret)
	{
		_consumerKey = consumerKey;
		_consumerSecret = consumerSecret;
	}

	public static void TwitterDeinitialise()
	{
		_consumerKey = null;
		_consumerSecret = null;
		IsLinked = false;
		_tweets.Clear();
	}

	/// <summary>
	/// Asks for the account; the callback gets whether access was granted (once the bridge is set up).
	/// </summary>
	public static void TwitterRequestAccountAccess(Action<bool> callback)
	{
		IsLinked = _consumerKey != null && _consumerSecret != null;
		if (callback != null)
		{
			callback(IsLinked);
		}
	}

	/// <summary>
	/// Tweets the text with the link and the image from the linked account; the callback gets whether
	/// it was sent.
	/// </summary>
	public static void TwitterRequestTweet(string text, string url, string imageUrl, Action<bool> callback)
	{
		bool sent = IsLinked && !string.IsNullOrEmpty(text);
		if (sent)
		{
			_tweets.Add(new Tweet { Text = text, Url = url, ImageUrl = imageUrl });
		}
		if (callback != null)
		{
			callback(sent);
		}
	}
}
