/*
 * Holds one social-network contact's profile and game statistics, filled first from a flat string
 * map by ParseData and then from a richer summary dictionary by UpdateFromSummaryData. The static
 * GetCurrentUserBlobSummaryDataToSave builds the same kind of summary for the local player,
 * writing most of the keys the reader looks up. That way one player's saved summary can later be
 * read back into a Friend on another client. Display names are derived through
 * UpdateAnonymousName, which runs whenever Name is set and at the end of both parse methods.
 * Default profile icons come from a static cache that all instances share and that is built on
 * first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Legacy.Wellezo.Dravalin.ZMiniJSON;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class Friend
{
	private const string TOTAL_SPENT_SUMMARY_KEY = "totalSpent";

	public delegate void FriendUpdateHandler(Friend friend);
	/// <summary>
	/// Static, so one subscription hears updates for every Friend; it fires only through
	/// RaiseFriendUpdate, never from the parse methods themselves.
	/// </summary>
	public static event FriendUpdateHandler FriendUpdate;

	public string PlayerID;
	public int Level;

	public int NumLikes;
#region Hyrbid Save System 
    protected string _snUid;
#endregion Hyrbid Save System

	public bool Invitesv2ExperimentIsOn;

	string _avatar;
	string _name;
	string _farmName;
	string _assignedName;

	/// <summary>
	/// Indexes 0..2 back WCFirst..WCThird; UpdateFromSummaryData replaces the whole array rather
	/// than copying into it.
	/// </summary>
	private int[] _wcTopCounts = new int[3];
	private int[] _wcTierCounts = new int[3];

	private bool _isFarmNameFiltered;

	private bool _showSpecialPurchaseIcon;

	public string Name
	{
		get { return _name; }
		set
		{
			_name = value;
			UpdateAnonymousName();
		}
	}

	public string FarmName
	{
		get
		{
			// Until a farm name has been set and is non-empty, a default name is shown instead. It
			// is picked once and cached in _assignedName, so repeated reads give the same name.
			if (!_isFarmNameFiltered || string.IsNullOrEmpty(_farmName))
			{
				if (_assignedName == null)
				{
					// Counts the consecutive Default_Farm_Name_N keys: with keys 1..3 present the
					// loop ends at i = 4, and the integer Range(1, 4) picks 1, 2 or 3.
					var i = 1;
					// look for default names
					while (ZLoc.Exists("App", "Default_Farm_Name_" + i))
					{
						i++;
					}

					var rnd = UnityEngine.Random.Range(1, i);
					_assignedName = ZLoc.T("App", "Default_Farm_Name_" + rnd);
				}
				return _assignedName;
			}
			return _farmName;
		}
		set
		{
			// Comparing against the getter rather than the field means assigning the currently
			// shown default name is ignored.
			if (FarmName != value)
			{
				_farmName = value;
				_isFarmNameFiltered = false;
				_isFarmNameFiltered = true;
			}
		}
	}

	public int WCFirst { get { return _wcTopCounts[0]; } }
	public int WCSecond { get { return _wcTopCounts[1]; } }
	public int WCThird { get { return _wcTopCounts[2]; } }
	public int WCTier1 { get { return _wcTierCounts[0]; } }
	public int WCTier2 { get { return _wcTierCounts[1]; } }
	public int WCTier3 { get { return _wcTierCounts[2]; } }

	public string DecoratedUserId
	{
		// Rebuilds the "snid:uid" form that ParseData splits apart, e.g. SnId "1" and UserId "abc"
		// give "1:abc".
		get { return SnId + ":" + UserId; }
	}
	
	public string AnonymousName { get; private set; }
	
	public string ContextSensitiveName
	{
		// Non-friends see only the shortened name, e.g. "John S" instead of "John Michael Smith".
		get { return isFriend ? Name : AnonymousName; }
	}

	public bool ShowSpecialPurchaseIcon
	{
		get
		{
			bool showIconForUser = false;

			ProtoSetting PurchasedItemSetting = PelneVexDatabase.GetSetting("IAPPurchasedItemsToTrack");
			if (PurchasedItemSetting != null && !PurchasedItemSetting.expressionValue.IsNullOrEmpty())
			{
				showIconForUser = PurchasedItemSetting.expressionValue.EvaluateOrDefault(false);
			}
			// The icon needs both the friend's own purchaseIcon flag from summary data and the
			// database setting's expression to evaluate true; with no setting it is always hidden.
			return _showSpecialPurchaseIcon && showIconForUser;
			
		}
	}

	public bool HasName { get; set; } //this denotes whether this friend has a real name.
	
	private List<int> _playedApps;
	
	public bool HasSummaryData;
	public string Picture;
	public string GuildId;
	public string GuildBanner;
	public string SnId;
	public string UserId;
	public string LanguageLocale;
	public string InviteCode;
	public long LastSeenTimestamp;
	public float TotalSpent;
	public int WCAverage;
	public int WCMax;
	public int WCCurrent;
	public string WCLeagueId;
	public string WCMaxLeagueId;
	public int WCWeeksDiamond;
	public int AchievementsEarned;
	public int DQStreak;
	public double CraftsPerDay;
	public double CoinsPerDay;
	public double XPPerDay;
	public int HelpsSent;
	public int GuestsSent;
	public string[] TopFriends;
	public bool IsMarie;
	public string SNZID;
	public bool isAppUser;
	public bool isFriend;
	public float installLiklihood;
	public float churnLiklihood;
	public long lastPlayTimeStamp;

	public string ZID { get { return SNZID; } }
	
	public bool IsFarm2User { get { return this.PlaysApp(WellezoApps.AppCode.FarmVille_2); } }
	
	/// <summary>
	/// With a null map only the empty played-apps list is set up, so Name and AnonymousName stay
	/// null until a parse runs.
	/// </summary>
	public Friend( Dictionary<string, string> a_data = null )
	{
		_playedApps = new List<int>(0);
		ParseData(a_data);
	}
	
	public static void RaiseFriendUpdate(Friend friend)
	{
		if (FriendUpdate != null) FriendUpdate(friend);
	}
	
	public void ParseData( Dictionary<string, string> a_data )
	{
		if ( a_data == null ) 
			return;
		
		//v4
		if ( a_data.ContainsKey("zid")) {
			SNZID = a_data["zid"];
		}
		
		if ( a_data.ContainsKey("name") )
		{
			// HasName is set before Name because the Name setter may reset it to false when the
			// value is null.
			HasName = !string.IsNullOrEmpty(a_data["name"]);
			Name = a_data["name"];
		}
		
		if ( a_data.ContainsKey("playerId" ))
		{
			PlayerID = a_data["playerId"];
			// Having a playerId is what marks the contact as a user of this app.
			isAppUser = true;
		}
		
		//v4
		if ( a_data.ContainsKey("pic" ) )
		{
			Picture = a_data["pic"];
		}
		else if (a_data.ContainsKey("params") && 
		         !string.IsNullOrEmpty(a_data["params"]))
		{
			var jsonObj = Json.Deserialize(a_data["params"]) as Dictionary<string, object>;
			if (jsonObj.ContainsKey("picSquare"))
			{
				Picture = ((string)jsonObj["picSquare"]).Replace("\\/", "/");
			}
			else if (jsonObj.ContainsKey("pic"))
			{
				Picture = ((string)jsonObj["pic"]).Replace("\\/", "/");
			}
		}
		
		if (a_data.ContainsKey("inviteCode")) {
			InviteCode = a_data["inviteCode"];
		}
		
		//old id
		if ( a_data.ContainsKey("snid" ) ) 
		{
			SnId = a_data["snid"];
		}

		//new id
		if (a_data.ContainsKey("snUid"))
		{
			var uids = a_data["snUid"].Split(new[] {':'});
			// "1:abc" gives SnId "1" and UserId "abc"; "abc" gives UserId "abc" with SnId
			// untouched; "a:b:c" falls to default, so UserId becomes "a" and SnId is left as it
			// was.
			switch (uids.Length)
			{
				case 2:
					UserId = uids[1];
					// object in the 0 place is the SnId
					SnId = uids[0];
					break;
				case 1:
				default:
					// invalid or less
					UserId = uids[0];
					break;
			}
		}
		
		if (a_data.ContainsKey("snZid"))
		{
			SNZID = a_data["snZid"];
		}
		
		// Runs even when no name key was present, so AnonymousName is always derived once parsing
		// finishes.
		UpdateAnonymousName();
	}
	
	public void UpdateFromSummaryData(Dictionary<string, object> summaryData)
	{
		try
		{
			// Each field falls back to its current value when the key is missing, so a partial
			// summary only overwrites what it carries.
			Level = (int)summaryData.GetOrDefault("Level", Level);
			GuildId = (string)summaryData.GetOrDefault("Guild", GuildId);
			GuildBanner = (string)summaryData.GetOrDefault("GuildPic", GuildBanner);
			Picture = (string)summaryData.GetOrDefault("Picture", Picture);
			SNZID = (string)summaryData.GetOrDefault("SNZID", SNZID);
			LanguageLocale = (string)summaryData.GetOrDefault("LanguageLocale", LanguageLocale);
			NumLikes = (int)summaryData.GetOrDefault("NumLikes", NumLikes);
			FarmName = (string)summaryData.GetOrDefault("FarmName", FarmName);
			// LastSeenTimestamp must be read before the WCScore check below, which measures
			// inactivity from it.
			LastSeenTimestamp = (long)summaryData.GetOrDefault("Seen", LastSeenTimestamp);
			_showSpecialPurchaseIcon = ((bool) summaryData.GetOrDefault("purchaseIcon", false));
			GuestsSent = (int)summaryData.GetOrDefault("GuestsSent", GuestsSent);
			AchievementsEarned = (int)summaryData.GetOrDefault("Ach", AchievementsEarned);
			DQStreak = (int)summaryData.GetOrDefault("BestDQ", DQStreak);
			HelpsSent = (int)summaryData.GetOrDefault("HeliHelps", HelpsSent);
			CraftsPerDay = (double)summaryData.GetOrDefault("CraftsDay", CraftsPerDay);
			CoinsPerDay = (double)summaryData.GetOrDefault("CoinsDay", CoinsPerDay);
			XPPerDay = (double)summaryData.GetOrDefault("XPDay", XPPerDay);
			Invitesv2ExperimentIsOn = (bool)summaryData.GetOrDefault("InvExp", Invitesv2ExperimentIsOn);
			TotalSpent = (float)summaryData.GetOrDefault(TOTAL_SPENT_SUMMARY_KEY, TotalSpent);
	
			// Falls back to the current Name, so a summary without "Name" keeps the existing name
			// and recomputes HasName from it.
			var name = (string)summaryData.GetOrDefault("Name", Name);
			this.HasName = !string.IsNullOrEmpty(name);
			this.Name = name;
			_avatar = (string)summaryData.GetOrDefault("CurAvt", _avatar);
			
			// A score is taken only from players seen within the last 604800 seconds. A player
			// seen 8 days ago (691200 seconds) keeps the previous WCCurrent.
			if ((SVTime.CurrentUnix() - LastSeenTimestamp) < WC_INACTIVITY_MARK)
			{
				WCCurrent = (int)(summaryData.GetOrDefault("WCScore", WCCurrent));
			}
			
			WCAverage = (int)summaryData.GetOrDefault("WCAverage", WCAverage);
			WCMax = (int)summaryData.GetOrDefault("WCMax", WCMax);
			// Empty or missing lists leave the previous counts in place.
			var counts = summaryData.GetList<int>("WCPlace");
			if (counts != null && 
			    counts.Count > 0)
			{
				_wcTopCounts = counts.ToArray();
			}
	
			var tierCounts = summaryData.GetList<int>("WCTiers");
			if (tierCounts != null &&
			    tierCounts.Count > 0)
			{
				_wcTierCounts = tierCounts.ToArray();
			}

			WCLeagueId = (string)summaryData.GetOrDefault("WCLeague", WCLeagueId);
			WCMaxLeagueId = (string)summaryData.GetOrDefault("WCMaxLeagueId", WCMaxLeagueId);
			WCWeeksDiamond = (int)summaryData.GetOrDefault("WCWeeksDiamond", WCWeeksDiamond);
			
			var tfs = summaryData.GetList<string>("TopFriends");
			if (tfs != null &&
				tfs.Count > 0)
			{
				TopFriends = tfs.ToArray();
			}
			UpdateAnonymousName();
			// Reached only if every read above succeeded; on an exception, fields assigned before
			// the failure keep their new values, HasSummaryData is not set, and the error is
			// logged with the PlayerID.
			HasSummaryData = true;
		}
		catch (Exception e)
		{
			SVDebugLog.SplunkLog("Exception in Friend.UpdateFromSummaryData for friend " + PlayerID, string.Empty, e.ToString());
		}
	}
	
	/// <summary>
	/// Each optional source is checked for null before it is read. When a source is absent its key
	/// is simply left out, and UpdateFromSummaryData then keeps the friend's earlier value for it.
	/// </summary>
	public static Dictionary<string, object> GetCurrentUserBlobSummaryDataToSave(string playerName, string farmName, string pictureUrl, int likeCount, bool showSpecialPurchaseIcon)
	{
		var summaryData = new Dictionary<string, object>();
		if (SVLevelManager.Instance != null)
		{
			summaryData["Level"] = SVLevelManager.Instance.Level.ToStringInvariant();
		}

		if (AllianceManager.CurrentAlliance != null)
		{
			summaryData["Guild"] = AllianceManager.CurrentAlliance.Id;
			summaryData["GuildPic"] = AllianceManager.CurrentAlliance.BannerIcon;
			summaryData["GuestsSent"] = AllianceManager.KnightsDonated;
		}

		if (playerName != null)
		{
			summaryData["Name"] = playerName;
		}
		
		if (pictureUrl != null)
		{
			summaryData["Picture"] = pictureUrl;
		}

		var snZid = WellezoPushNotification.GetPushNotifID();
		// A push id equal to "0" is treated as having none, so SNZID is omitted.
		if (snZid != PUSH_NOTIF_DEFAULT )
		{
			summaryData["SNZID"] = snZid;
		}

		if (ZLocManager.Instance != null)
		{
			summaryData["LanguageLocale"] = ZLocManager.Instance.Locale;
		}

		summaryData["NumLikes"] = likeCount;
		summaryData["FarmName"] = farmName;
		summaryData["Seen"] = SVTime.CurrentUnix();
		summaryData["Ach"] = SVAchievementManager.GetTotalEarned();

		WeeklyChallengeEventV2Manager.EventContext evCtx = WeeklyChallengeEventV2Manager.GetCurrentContext();

		if (evCtx != null)
		{
			// All weekly-challenge keys are written only while an event context exists.
			summaryData["WCScore"] = evCtx.getCurrentEventPoints();

			WeeklyChallengeEventV2ScoreHistory scoreHistory = evCtx.GetWeeklyHistory();

			if (scoreHistory != null)
			{
				summaryData["WCAverage"] = scoreHistory.AverageScore;
				summaryData["WCMax"] = scoreHistory.MaxScore;
				summaryData["WCPlace"] = scoreHistory.GetRanksAsSaveList();
				summaryData["WCTiers"] = scoreHistory.GetTiersAsSaveList();
			}

			ProtoLeague currentLeague = LeaderboardManager.GetCurrentLeague();

			if(currentLeague != null)
			{
				summaryData["WCLeague"] = currentLeague.id;
			}

			ProtoLeague maxLeague = LeaderboardManager.GetMaxLeague();

			if(maxLeague != null)
			{
				summaryData["WCMaxLeagueId"] = maxLeague.id;
			}
			
			summaryData["WCWeeksDiamond"] = LeaderboardManager.GetWeeksDiamond();
		}

		if (GraphManager.Instance != null)
		{
			var tfs = GraphManager.Instance.Recommended.GetMyTopFriends();
			if (tfs != null &&
				tfs.Count > 0)
			{
				summaryData["TopFriends"] = tfs;
			}
		}

		summaryData["Seen"] = SVTime.CurrentUnix();

		// Written only when true; the reader treats a missing purchaseIcon as false, so false and
		// absent behave the same.
		if (showSpecialPurchaseIcon)
		{
			summaryData["purchaseIcon"] = showSpecialPurchaseIcon;
		}

		if(SocialHelpManager.Instance != null)
		{
			summaryData["HeliHelps"] = SocialHelpManager.Instance.GetTotalTimesHelped();
		}

		if(EngagementTracker.Instance != null)
		{
			summaryData["CoinsDay"] = EngagementTracker.Instance.CoinGainedRollingAverage.PreviousAverage;
			summaryData["XPDay"] = EngagementTracker.Instance.XpGainedRollingAverage.PreviousAverage;
			summaryData["CraftsDay"] = EngagementTracker.Instance.CraftActionsRollingAverage.PreviousAverage;
		}

		var dqData = PelneVexDatabase.GetDataByTypeAndId<ProtoDynamicQuestSeries>("DQST_Daily_Series");

		if(dqData != null)
		{
			summaryData["BestDQ"] = InventoryHelper.GetFlag(dqData.longestWinStreakFlagName);
		}

		// Likewise only written when on; a missing InvExp makes the reader keep its earlier value.
		if ( Invitesv2Manager.Instance.Invitesv2ExperimentIsOn )
		{
			summaryData["InvExp"] = true;
		}
		
		if(PlayerPurchaseTracker.Instance != null)
		{
			summaryData[TOTAL_SPENT_SUMMARY_KEY] = PlayerPurchaseTracker.Instance.getTotalSpent();
		}

		if (!AvatarManager.Instance.CurrentAvatar.IsNullOrEmpty())
		{
			summaryData["CurAvt"] = AvatarManager.Instance.CurrentAvatar;
		}

		return summaryData;
	}
	
	void UpdateAnonymousName()
	{
		// Reads FarmName, which may pick and cache a default farm name as a side effect.
		AnonymousName = GetAnonymousName(Name, FarmName);
		// A null name is replaced by the anonymous form, which for null input is the localized
		// unknown-player text, so Name never stays null after this runs.
		if (_name == null)
		{
			HasName = false;
			_name = AnonymousName;
		}
	}
	
	public bool IsUsingCustomAvatar()
	{
		// A custom avatar is any non-empty id other than DEFAULT_AVATAR; it is not checked against
		// AvatarManager here, unlike in GetMappedDefaultPictureIcon.
		return (!string.IsNullOrEmpty(_avatar) &&  _avatar != DEFAULT_AVATAR);
	}

	static List<string> _cachedDefaultIcons;

	public string GetMappedDefaultPictureIcon()
	{
		if (!string.IsNullOrEmpty(_avatar) &&  _avatar != DEFAULT_AVATAR &&
			AvatarManager.Instance.IsAvatarIdValid(_avatar))
		{
			var caObject = AvatarManager.Instance.GetAvatarById(_avatar);
			if (caObject != null)
			{
				return (caObject.Icon);
			}
		}
		// Without a valid custom avatar, the icon is chosen from the PlayerID.
		return Friend.GetMappedDefaultPictureIcon(PlayerID);
	}

	public static string GetMappedDefaultPictureIcon(string id)
	{
		if (string.IsNullOrEmpty(id))
		{
			return null;
		}
		
		// The cache is static and filled once; if PopulateDefaultIconCache leaves it null, the
		// next call tries again.
		if (_cachedDefaultIcons == null)
		{
			PopulateDefaultIconCache();
		}
		
		try
		{
			// The numeric id picks an icon by modulo, e.g. id "1234567" with 10 icons gives index
			// 7. A non-numeric id, a negative remainder, an empty or missing cache all throw, and
			// the catch turns that into null.
			int index = (int)(long.Parse(id) % _cachedDefaultIcons.Count);
			return (_cachedDefaultIcons[index]);
		}
		catch (Exception)
		{
			return (null);
		}
	}

	private static void PopulateDefaultIconCache()
	{
		// default icons can be controled via DB properties.
		var largeIcons =(string) PelneVexDatabase.GetSetting("DefaultProfilePicturesList");
		// A comma-separated list in DefaultProfilePicturesList replaces the atlas-based list
		// entirely.
		if (!string.IsNullOrEmpty(largeIcons))
		{
			_cachedDefaultIcons = new List<string>(largeIcons.Split(','));
		} 
		else
		{
			var atlas = SVIconManager.Instance.GetAtlasForSpriteName("Emerald");
			if (atlas == null)
			{
				// Leaves the cache null so a later call can retry once the atlas is available.
				return;
			}
			
			_cachedDefaultIcons = new List<string>(atlas.GetListOfSprites().ToArray());
			var exclude_from_default_avatar = (string)PelneVexDatabase.GetSetting("DefaultProfilePicturesExcludeList");
			var non_item_icons = (string)PelneVexDatabase.GetSetting("DefaultProfilePicturesNonItemList");
			if (!string.IsNullOrEmpty(exclude_from_default_avatar))
			{
				var non_default_icons = exclude_from_default_avatar.Split(',');
				foreach (var non_default_icon in non_default_icons)
				{
					// List.Remove drops only the first matching entry, so a sprite name listed
					// twice in the atlas keeps one copy.
					_cachedDefaultIcons.Remove(non_default_icon);
				}
			}
		
			if (!string.IsNullOrEmpty(non_item_icons))
			{
				var special_icons = non_item_icons.Split(',');
				foreach (var non_default_icon in special_icons)
				{
					_cachedDefaultIcons.Add(non_default_icon);
				}
			}
			
		}
	}

	const string DEFAULT_AVATAR = "Avatar_default";
	const string PUSH_NOTIF_DEFAULT = "0";
	static readonly char[] nameSplitters = new[] { ' ', '\t', '\r', '\n' };
	
	// 1 week
	const long WC_INACTIVITY_MARK = 604800;

	// converts string to first name + last name initial
	public static string GetAnonymousName(string fullName, string farmName)
	{
		var localName = ZLoc.T("Dialogs", "UnknownPlayer");
		var worldName = ZLoc.T("Dialogs", "FromALandFarAway");
		
		// before the summary data has arrived.
		if (fullName == null)
		{
			// Null comes before any name data; the localized unknown-player text is returned.
			return localName;
		}
		// has no summary data
		else if ((fullName == localName) || (fullName == worldName))
		{
			// A name equal to one of the two placeholder texts is swapped for the farm name when
			// one exists.
			return (string.IsNullOrEmpty(farmName) ? fullName : farmName);
		}
		
		// RemoveEmptyEntries collapses runs of whitespace, so "  John   Smith " splits into
		// ["John", "Smith"] and whitespace-only input gives an empty array.
		var nameParts = fullName.Split(nameSplitters, StringSplitOptions.RemoveEmptyEntries);
		if (nameParts.Length == 0)
		{
			return fullName;
		}
		else if (nameParts.Length == 1)
		{
			return nameParts[0];
		}
		
		// first and last part, loosing inner spaces
		return string.Format("{0} {1}", nameParts[0], nameParts[nameParts.Length - 1][0]);
	}
	
	public void AddPlayedApp(int appid)
	{
		// Skips duplicates, so the list holds each app id at most once.
		if (_playedApps.IndexOf(appid) == -1)
		{
			_playedApps.Add(appid);
		}
	}
	
	public List<int>GetPlayedApps()
	{
		return(_playedApps);
	}
	
	public bool PlaysApp(int appId)
	{
		return (_playedApps.IndexOf(appId) != -1);
	}

	public bool PlaysApp(WellezoApps.AppCode appCode)
	{
		return (this.PlaysApp((int)appCode));
	}
	
	public int AppsPlayed()
	{
		return(_playedApps.Count);
	}

	/// <summary>
	/// Checks candidates in the caller's array order and returns the first one played, so that
	/// order sets the priority; -1 means none.
	/// </summary>
	public int PlaysWhichApp(int[] apps)
	{
		foreach (var app in apps)
		{
			if (_playedApps.IndexOf(app) != -1)
			{
				return app;
			}
		}
		return -1;
	}

	public WellezoApps.AppCode PlaysWhichApp(WellezoApps.AppCode[] apps)
	{
		var appIntArray = Array.ConvertAll(apps, value => (int)value);
		// When nothing matches, -1 is cast straight to the enum, so callers must check for that
		// value rather than a named code.
		return (WellezoApps.AppCode)this.PlaysWhichApp(appIntArray);
	}
	
	/// <summary>
	/// Searches the farm apps first, then the ville apps, then the tier-2 apps, returning the first
	/// match; the result is -1 if the friend plays none of them.
	/// </summary>
	public int GetPlaysAppToShow()
	{
		var appCode = (int)PlaysWhichApp(WellezoApps.farmApps);
		
		if (appCode == -1)
		{
			appCode = (int)PlaysWhichApp(WellezoApps.villeApps);
		}
		else
		{
			return appCode;
		}
		
		if (appCode == -1)
		{
			appCode = (int)PlaysWhichApp(WellezoApps.tier2Apps);
			return appCode;
		}
		else
		{
			return appCode;
		}
	}
}
