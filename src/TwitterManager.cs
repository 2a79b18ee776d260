/*
 * Runs the Twitter feature. It picks the active package from data, shows the birdhouse and a
 * send-tweet alert, sends tweets through SVTwitter while rotating through the package's messages,
 * and tracks stats. Tweet counters and timestamps are saved in the user blob. Start sets up
 * SVTwitter, except in visit mode, and checks every five seconds whether a package exists. The
 * birdhouse and the alert each wait 172800 seconds after the last successful tweet. Error dialogs
 * raised while the app is paused wait until it resumes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public sealed class TwitterManager : MonoBehaviour, IUserBlobCallbacks2, IUserBlobCallbacksBase, IUserBlobCallbacksSimple
{
	/// <summary>
	/// This is set in the constructor for exactly this type and cleared in OnDestroy.
	/// </summary>
	public static TwitterManager Instance;

	public GameObject BirdhouseObject;

	private bool _twitterActive;
	private int _tweetSeed;
	private int _tweetCount;
	private long _alertTimestamp;
	private long _birdhouseTimestamp;
	private bool _allEntitiesLoaded;
	private bool _isPaused;
	private string _pendingTweetFailedSource;

	private const string DefaultConsumerKey = "YOUR_TWITTER_CONSUMER_KEY";
	private const string DefaultConsumerSecret = "YOUR_TWITTER_CONSUMER_SECRET";

	private const string kSendTweetAlertId = "sendTweet";
	private const int kAlertWaitTime = 172800; // 2 days

	private const string KindleConsumerKey = "YOUR_KINDLE_TWITTER_CONSUMER_KEY";
	private const string KindleConsumerSecret = "YOUR_KINDLE_TWITTER_CONSUMER_SECRET";

	public TwitterManager()
	{
		if(GetType() == typeof(TwitterManager))
		{
			Instance = this;
		}
	}
	
	public void Awake()
	{
		long now = SVTime.CurrentUnix();
		// The low 15 bits of the clock give a seed from 0 to 32767. A restored blob replaces it.
		_tweetSeed = (int)(now & 0x7FFF);
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
		SVEntityChunkManager.LoadAddedEntitiesComplete += OnEntitiesLoaded;
	}
	
	private void Start()
	{
		if (SVGameManager.VisitMode)
		{
			return;
		}
		string consumerKey = DefaultConsumerKey;
		string consumerSecret = DefaultConsumerSecret;
		// Amazon devices use the second credential pair.
		if (SVPlugin.GetManufacturer() == Legacy.Wellezo.Dravalin.WellezoConstants.Amazon)
		{
			consumerKey = KindleConsumerKey;
			consumerSecret = KindleConsumerSecret;
		}
		SVTwitter.TwitterInitialise(consumerKey, consumerSecret);
		CheckTwitterActive();
		StartCoroutine(PeriodicallyCheckTwitterActive(5f));
	}
	
	private void OnDestroy()
	{
		SVEntityChunkManager.LoadAddedEntitiesComplete -= OnEntitiesLoaded;
		SVTwitter.TwitterDeinitialise();
		Instance = null;
	}

	private void OnEntitiesLoaded()
	{
		// The handler removes itself, so it runs once. If no package is active then, both
		// timestamps go to 0, which makes the birdhouse and the alert due at once.
		SVEntityChunkManager.LoadAddedEntitiesComplete -= OnEntitiesLoaded;
		_allEntitiesLoaded = true;
		if (!IsTwitterActive())
		{
			_alertTimestamp = 0L;
			_birdhouseTimestamp = 0L;
			SVGameManager.RequestSaveUserBlob();
		}
	}
	
	private void OnApplicationPause(bool pause)
	{
		_isPaused = pause;
		// Only the latest source is kept while paused, and it is shown once on resume.
		if (!_isPaused && _pendingTweetFailedSource != null)
		{
			OnTwitterError(_pendingTweetFailedSource);
			_pendingTweetFailedSource = null;
		}
	}
	
	private IEnumerator PeriodicallyCheckTwitterActive(float delayInSeconds)
	{
		while (true)
		{
			yield return new WaitForSeconds(delayInSeconds);
			CheckTwitterActive();
		}
	}
	
	/// <summary>
	/// Twitter is active while a package is; the birdhouse shows while it is active and unlocked.
	/// </summary>
	private void CheckTwitterActive()
	{
		_twitterActive = GetActivePackage() != null;
		if (BirdhouseObject != null)
		{
			// The birdhouse shows only while a package exists and level 9 is reached.
			BirdhouseObject.SetActive(_twitterActive && IsTwitterUnlocked());
		}
	}
	
	public bool IsTwitterActive()
	{
		return _twitterActive;
	}
	
	public bool IsTwitterUnlocked()
	{
		return SVLevelManager.Instance.Level >= 9;
	}
	
	public bool IsTwitterTime()
	{
		// After a successful tweet at time T, the birdhouse is due from T+172800. Before any tweet
		// the timestamp is 0, so it is due at once.
		return IsTwitterActive() && IsTwitterUnlocked() && _allEntitiesLoaded && SVTime.CurrentUnix() - _birdhouseTimestamp >= 172800L;
	}
	
	public void ResetTwitterTime()
	{
		_birdhouseTimestamp = SVTime.CurrentUnix();
		SVGameManager.RequestSaveUserBlob();
	}
	
	public void SetTwitterAlert()
	{
		bool showAlert = false;
		if (IsTwitterActive() && IsTwitterUnlocked())
		{
			showAlert = (_allEntitiesLoaded && SVTime.CurrentUnix() - _alertTimestamp >= 172800L);
		}
		// The alert is added or removed only when the wanted state differs from the current one,
		// so repeated calls never add it twice.
		if (showAlert != SVAlertManager.AlertExistsForId("sendTweet"))
		{
			if (showAlert)
			{
				SVAlertManager.AddAlert("sendTweet", string.Empty);
			}
			else
			{
				SVAlertManager.RemoveAlertById("sendTweet");
			}
		}
	}
	
	public void TrackCount(string action, string what, string source)
	{
		ProtoTwitterPackage package = GetActivePackage();
		if (package != null)
		{
			StatManager.Instance.TrackCount("game_actions", "twitter", package.id, action, what, source, 1);
		}
	}
	
	public void FollowUs(string source)
	{
		TrackCount("click", "follow_us_on_twitter", source);
		SVPlugin.OpenWebView(SVZRuntime.GetOrDefault("FollowUsTwitterUrl", "https://social.example/twitter"), false);
	}

	public void FollowUsOnInstagram(string source)
	{
		TrackCount("click", "follow_us_on_instagram", source);
		SVPlugin.OpenWebView(SVZRuntime.GetOrDefault("FollowUsInstagramUrl", "http://social.example/instagram"), false);
	}
	
	private ProtoTwitterPackage GetPackage(int variant)
	{
		Dictionary<string, ProtoTwitterPackage> dict = PelneVexDatabase.GetDataByType<ProtoTwitterPackage>(true);
		// This returns the first match in dictionary order. When several packages share a variant,
		// which one is returned depends on that order.
		foreach(ProtoTwitterPackage package in dict.Values)
		{
			if (package.experimentVariant == variant)
			{
				return package;
			}
		}
		return null;
	}
	
	/// <summary>
	/// The package of no experiment (variant 0), null when the data holds none.
	/// </summary>
	public ProtoTwitterPackage GetActivePackage()
	{
		return GetPackage(0);
	}
	
	public string GetIntroFlag()
	{
		ProtoTwitterPackage package = GetActivePackage();
		if (package != null)
		{
			// The flag name comes from the package id, so a new package starts with an unseen
			// intro flag.
			return package.id + "_intro_viewed";
		}
		return null;
	}
	
	/// <summary>
	/// With no package the callback gets false. Otherwise the method asks for account access and
	/// sends a tweet. A successful send sets both timestamps, saves and updates the alert. A
	/// refused grant or a failed send logs an auth failure and shows the error dialog. The callback
	/// receives the send result.
	/// </summary>
	public void OnTweetClicked(string source, Action<bool> callback)
	{
		ProtoTwitterPackage package = GetActivePackage();
		if (package == null)
		{
			if (callback != null)
			{
				callback(false);
			}
		}
		else
		{
			TrackCount("click", "tweet_button", source);
			SVTwitter.TwitterRequestAccountAccess(delegate(bool granted)
			{
				if (granted)
				{
					Action<bool> sendCallback = delegate(bool sent)
					{
						if (sent)
						{
							this.TrackCount("auth", "success", source);
							this.TrackCount("view_dialog", "tweet_sheet", source);
							this._alertTimestamp = SVTime.CurrentUnix();
							this._birdhouseTimestamp = SVTime.CurrentUnix();
							SVGameManager.RequestSaveUserBlob();
							this.SetTwitterAlert();
						}
						else
						{
							this.TrackCount("auth", "fail", source);
							this.OnTwitterError(source);
						}
						if (callback != null)
						{
							callback(sent);
						}
					};
					this.SendTweet(sendCallback);
				}
				else
				{
					this.TrackCount("auth", "fail", source);
					this.OnTwitterError(source);
					if (callback != null)
					{
						callback(false);
					}
				}
			});
		}
	}
	
	public void SendCustomTweet(string message, Action<bool> callback, byte[] imageBytes = null)
	{
		if (callback != null)
		{
			callback(false);
		}
	}
	
	public bool HasCachedAccessToken()
	{
		return false;
	}
	
	/// <summary>
	/// A refused grant also opens the error dialog. The callback gets the grant result either way.
	/// </summary>
	public void ConnectToTwitter(Action<bool> callback, string source)
	{
		SVTwitter.TwitterRequestAccountAccess(delegate(bool granted)
		{
			if (granted)
			{
				this.TrackCount("auth", "success", source);
			}
			else
			{
				this.TrackCount("auth", "fail", source);
				this.OnTwitterError(source);
			}
			if (callback != null)
			{
				callback(granted);
			}
		});
	}
	
	public void DeleteCachedAccessToken()
	{
	}
	
	public string GetCachedAccountName()
	{
		return null;
	}
	
	/// <summary>
	/// The outputs are written only when the method returns true. The message comes from the
	/// Dialogs table, and a blank url becomes null. The rotation advances even when the chosen
	/// tweet is null or has no localized text.
	/// </summary>
	private bool GetTweetData(ref string message, ref string imageUrl, ref string url)
	{
		ProtoTwitterPackage package = GetActivePackage();
		if (package != null && package.tweets.Length > 0)
		{
			int tweetIndex = this.GetNextTweetIndex(package);
			ProtoTwitterTweet protoTwitterTweet = package.tweets[tweetIndex];
			if (protoTwitterTweet != null)
			{
				string localizedMessage = ZLoc.T("Dialogs", protoTwitterTweet.message, null);
				if (localizedMessage != null)
				{
					string tweetUrl = protoTwitterTweet.url.Trim();
					if (string.IsNullOrEmpty(tweetUrl))
					{
						tweetUrl = null;
					}
					imageUrl = GetImageURL(protoTwitterTweet.icon);
					message = localizedMessage;
					url = tweetUrl;
					return true;
				}
			}
		}
		return false;
	}
	
	private void SendTweet(Action<bool> callback)
	{
		string input = null;
		string image = null;
		string url = null;
		if (GetTweetData(ref input, ref image, ref url))
		{
			SVTwitter.TwitterRequestTweet(input, url, image, callback);
		}
		else if (callback != null)
		{
			callback(false);
		}
	}
	
	/// <summary>
	/// With fewer than 3 tweets, the count simply cycles, giving 0, 1, 0, 1 for two tweets.
	/// Otherwise FullCycle, built from the seed, the length and the count, supplies the index.
	/// After length picks the seed moves by one modulo length and the count resets. Each call
	/// requests a save.
	/// </summary>
	public int GetNextTweetIndex(ProtoTwitterPackage package)
	{
		int length = package.tweets.Length;
		int result;
		if (length < 3)
		{
			if (_tweetCount >= length)
			{
				_tweetCount = 0;
			}
			result = _tweetCount++;
		}
		else
		{
			FullCycle fullCycle = new FullCycle(_tweetSeed, length, _tweetCount, true);
			result = fullCycle.NextInt(1);
			if (++_tweetCount >= length)
			{
				_tweetSeed = (_tweetSeed + 1) % length;
				_tweetCount = 0;
			}
		}
		SVGameManager.RequestSaveUserBlob();
		return result;
	}
	
	private void OnTwitterError(string source)
	{
		// A dialog opened while paused would be missed, so it is stored for OnApplicationPause.
		if (_isPaused)
		{
			_pendingTweetFailedSource = source;
		}
		else
		{
			SVGenericMultifunctionDialog dialog = SVGenericMultifunctionDialog.OpenLocalized("TWITTER_TweetFail_Title", "TWITTER_TweetFail_Body", new string[]
			{
				"OK"
			});
			dialog.DismissOnFocusOutside = true;
			dialog.ShowCloseButton = true;
			TrackCount("view_dialog", "tweet_fail", source);
		}
	}
	
	private string GetImageURL(string icon)
	{
        string url = SVZRuntime.GetOrDefault("TwitterImageUrl", "http://cdn.example/twitter/");
        // Appends the local time to ten-thousandths of a second, so each call yields a different
        // URL.
        url = System.IO.Path.Combine(url, icon) + "?v=" + DateTime.Now.ToString("yyyyMMddHHmmssffff");
		return url;
	}
	
	public BlobSaveDictionary GetBlobDataToSave()
	{
		return new BlobSaveDictionary
		{
			{
				"count",
				_tweetCount
			},
			{
				"seed",
				_tweetSeed
			},
			{
				"ats",
				_alertTimestamp
			},
			{
				"bts",
				_birdhouseTimestamp
			}
		};
	}
	
	public void RestoreFromBlobData(System.Collections.Generic.Dictionary<string, object> dict)
	{
		// A missing key keeps the current value. A restored seed replaces the one made in Awake.
		_tweetCount = dict.GetOrDefault("count", _tweetCount);
		_tweetSeed = dict.GetOrDefault("seed", _tweetSeed);
		_alertTimestamp = dict.GetOrDefault("ats", _alertTimestamp);
		_birdhouseTimestamp = dict.GetOrDefault("bts", _birdhouseTimestamp);
	}
}
