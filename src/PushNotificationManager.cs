/*
 * Asks the player, through a soft prompt, to turn on push notifications, and registers the device
 * for them. It also sends push notifications to friends when game events happen, such as
 * purchases, land expansions, coop-only trades, help requests, level-ups, leaderboard passes,
 * invites and coming back after a week. Awake and Start subscribe handlers to game, experiment and
 * level events, and OnDestroy removes every one of them. Prompt and registration state is saved
 * through the user blob (GetBlobDataToSave) and read back in RestoreFromBlobData. Sending goes
 * through PushNotification: if the recipient's locale matches the device's locale, the message is
 * localized here; otherwise the brace tokens are handed to the server to localize.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Legacy.Wellezo;
using Legacy.Wellezo.Dravalin;

public sealed class PushNotificationManager : MonoBehaviour, IUserBlobCallbacks2
{
	/// <summary>
	/// These ids are passed as eventType to PushNotification or to the all-friends helper, and
	/// getPushNotificationToSend copies that value into the push's templateID.
	/// </summary>
	public const int FRIEND_LEVELUP_NOTIF_TEMPLATE_ID = 1403900835;
	public const int GIFTING_SEND_NOTIF_TEMPLATE_ID = 1403900832;
	public const int TRADING_BEACHCLUB_ONLY_TEMPLATE_ID = 1403900833;
	public const int TRADING_NOTIF_TEMPLATE_ID = 1403900599;
	public const int BEACHCLUB_SENT_EXPLORER_NOTIF_TEMPLATE_ID = 1403900831;
	public const int BEACHCLUB_SENT_GIFT_NOTIF_TEMPLATE_ID = 1403900828;
	public const int FRIEND_JOIN_NOTIF_TEMPLATE_ID = 1403900834;
	public const int BEACHCLUB_JOIN_NOTIF_TEMPLATE_ID = 1403900827;
	public const int LIKE_PLAYER_NOTIF_TEMPLATE_ID = 1403900830;
	public const int FRIEND_RETURNED_NOTIF_TEMPLATE_ID = 1403900829;
	public const int FRIEND_HELP_REQUESTED_TEMPLATE_ID = 1403901507;
	public const int FRIEND_HELP_FULFILLED_TEMPLATE_ID = 1403901508;

	/// <summary>
	/// HandleMarketBuyComplete and HandleLandExpansion pass these ids in the same slot as the
	/// template ids.
	/// </summary>
	public const int FRIEND_BUY_ITEM_EVENT_ID = 503248;
	public const int FRIEND_UNLOCK_EXPANSION_ID = 505053;

	public const int WINDOWS_EVENT_ID = 504718;

	public const int WELCOME_GIFT_SEND_NOTIF_EVENT_ID = 502674;

	public const int LEADERBOARD_PASSED_TEMPLATE_ID = 1403906374;
	public const int INVITES_INVITEE_INSTALLED_TEMPLATE_ID = 1403907440;
	public const int INVITES_INVITEE_STORY_MOMENT_TEMPLATE_ID = 1403907441;
	public const int LAPSED_3X_SUNSHINE_TEMPLATE_ID = 1403909813;
	public const int SOCIAL_BOOST_ACTIVATED_TEMPLATE_ID = 1403911283;
	public const int SOCIAL_BOOST_ALL_ACTIVATED_TEMPLATE_ID = 1403911284;

	
	/// <summary>
	/// Each value is a distinct power of two, so reasons can be OR'd into _softPromptLocationFlag.
	/// For example, after the FTUE and POI prompts the flag holds 1 | 16 = 17.
	/// </summary>
	public enum PushNotifSoftPromptReason
	{
		FTUE = 1,
		TradeSell = 2,
		StartCraft = 4,
		Orderboard = 8,
		POI = 16,
		BeachClub = 32,
		OneEyedJack = 64,
		Reprompt = 128,
		Levelup = 256,
	}

	/// <summary>
	/// The constructor sets this only for an object of exactly this type, and OnDestroy clears it.
	/// </summary>
	public static PushNotificationManager Instance = null;
	
	/// <summary>
	/// Set once remote registration returns data. While true, ShowPushNotifSoftPrompt returns at
	/// once.
	/// </summary>
	public static bool IsPNInitialized = false;

	/// <summary>
	/// True while the prompt dialog is open, which blocks a second prompt. It is cleared by accept,
	/// decline, the dialog's close delegate and the registration callbacks.
	/// </summary>
	public bool SoftPromptIsOpen { get; private set; }
	/// <summary>
	/// Set the first time ProcessPushNotificationRegistration runs and saved to the blob. When a
	/// restored blob has it set, registration is repeated and no soft prompt is shown again.
	/// </summary>
	bool _registerPNAttempted;
	public bool registerPNAttempted { get { return _registerPNAttempted; } }

	/// <summary>
	/// Arguments are the destination id, event name, track data and the unix time at which the send
	/// request succeeded.
	/// </summary>
	public static event System.Action<string, string, string, long> OnPushNotificationSent;

	public static event System.Action OnInitializedPushNotifications;

	/// <summary>
	/// The null check lets this run safely when nothing has subscribed.
	/// </summary>
	public static void RaisePushNotificationSent(string destinationId, string eventName, string trackData, long unixTime)
	{
		if (OnPushNotificationSent != null)
		{
			OnPushNotificationSent(destinationId, eventName, trackData, unixTime);
		}
	}

	public static void RaiseInitializedPushNotifications()
	{
		if (OnInitializedPushNotifications != null)
		{
			OnInitializedPushNotifications();
		}
	}

	/// <summary>
	/// Unix seconds from SVTime.CurrentUnix. ShowPushNotifSoftPrompt compares this against
	/// SOFT_PROMPT_COOLDOWN.
	/// </summary>
	long _lastSoftPromptTime;
	long _lastSoftPromptToasterTime;
	/// <summary>
	/// Each decline adds one here. A non-zero count is what allows the Reprompt reason to show.
	/// </summary>
	long _softPromptDeclineCount;
	string _pushNotifRegistrationZid;
	public string pushNotifRegistrationZid
	{
		get
		{
			// The id is fetched again whenever the cached value is empty or only one character
			// long. Awake sets it to empty, so the first read fetches it.
			if (string.IsNullOrEmpty(_pushNotifRegistrationZid) || _pushNotifRegistrationZid.Length <= 1)
			{
				_pushNotifRegistrationZid = WellezoPushNotification.GetPushNotifID();
			}

			return _pushNotifRegistrationZid;
		}
	}

	/// <summary>
	/// ReturnedNotifCheck compares this against the time since the last resume.
	/// </summary>
	private const int FRIEND_RETURNED_NOTIF_WAIT_PERIOD = 604800; // One week
	
	/// <summary>
	/// Created in Awake. It sends to all friends or all coop members and reports which
	/// notifications are pending.
	/// </summary>
	AllFriendsPushNotificationHelper _allFriendsPushNotificationHelper = null;

	/// <summary>
	/// Initialization needs both flags. OnEntitiesLoaded calls OnReadyToInitialize only if
	/// experiments have already loaded, and OnExperimentsLoaded calls it once blob data is loaded.
	/// </summary>
	bool _experimentsLoaded = false;
	bool _blobDataLoaded = false;
	
	/// <summary>
	/// Bitmask of PushNotifSoftPromptReason values that have already been shown. Each reason except
	/// Reprompt is prompted at most once.
	/// </summary>
	int _softPromptLocationFlag = 0;
	
	/// <summary>
	/// A subclass instance does not take over Instance, because of the exact-type check.
	/// </summary>
	public PushNotificationManager()
	{
		if (this.GetType() == typeof(PushNotificationManager))
		{
			Instance = this;
		}
	}
	
	/// <summary>
	/// Registers for user-blob save and restore and creates the helper. It also subscribes the
	/// event handlers, and OnDestroy removes each of them.
	/// </summary>
	public void Awake()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
		_pushNotifRegistrationZid = string.Empty;
		_allFriendsPushNotificationHelper = new AllFriendsPushNotificationHelper();
		
		SVEntityChunkManager.LoadAddedEntitiesComplete += OnEntitiesLoaded;
		
		SVGameNotifications.MarketBuyComplete += HandleMarketBuyComplete;
		SVGameNotifications.LandExpansion += HandleLandExpansion;
		
		SVGameNotifications.TradingSellItem += HandleTradingSellItem;
		
      	TimedOrderboard.BulkOrderComplete +=  WholesaleOrderboard_BulkOrderComplete;
        AbstractOrderboard.OrderFilled += Orderboard_OrderFilled;

		AllianceManager.AllianceJoin += AllianceManager_AllianceJoin;
		SVGameNotifications.AdventureEvent += SVGameNotifications_AdventureEvent;
		CraftingManager.CraftingJobAdded +=  CraftingManager_JobAdded;

		SocialHelpManager.HelpRequested += SocialHelpManager_HelpRequested;
		SocialHelpManager.HelpFulfilled += SocialHelpManager_HelpFulfilled;
	}

	/// <summary>
	/// Sends only when the friend is found by PID and the local farm name is set. The name goes
	/// into the "playerName" replacement, and the push is addressed to the friend's SNZID in the
	/// friend's locale.
	/// </summary>
	public void LeaderboardManager_LeaderboardPassed(string destinationId)
	{
		var friend = SocialManager.Instance.GetFriendByPID(destinationId, false);
		if (friend != null && SocialManager.Instance.FarmName != null)
		{
			var replacements = new Dictionary<string, object>();
			replacements.Add("playerName", SocialManager.Instance.FarmName);
			
			PushNotification(friend.SNZID, LEADERBOARD_PASSED_TEMPLATE_ID, friend.LanguageLocale, "App", "WRRT_Passed", replacements);
		}
	}

	/// <summary>
	/// If the friend is not cached, this loads their game data and calls itself once with retried
	/// set, so there is at most one fetch. The first call then sends nothing because friend is
	/// still null.
	/// </summary>
	public void Invites_InviteeInstalled(string destinationId, bool retried = false)
	{
		if (destinationId.IsNullOrEmpty()) return;

		var friend = SocialManager.Instance.GetFriendByPID(destinationId, false);
		if (friend == null && !retried)
		{
			SocialManager.Instance.GetGameDataForFriends(new List<string> { destinationId }, () =>
			{
				Invites_InviteeInstalled(destinationId, retried: true);
			});
		}

		if (friend != null)
		{
			var replacements = new Dictionary<string, object>();
			
			PushNotification(friend.SNZID, INVITES_INVITEE_INSTALLED_TEMPLATE_ID, friend.LanguageLocale, "App", "Invites_Invitee_Installed", replacements);
		}
	}
	
	/// <summary>
	/// Uses the same single-retry pattern as Invites_InviteeInstalled, with locKey as the message
	/// key. The "item" value is a token that PushNotification expands if it starts with a brace.
	/// </summary>
	public void Invites_InviteeStoryMoment(string destinationId, string locKey, bool retried = false)
	{
		if (destinationId.IsNullOrEmpty() || locKey.IsNullOrEmpty()) return;

		var friend = SocialManager.Instance.GetFriendByPID(destinationId, false);
		if (friend == null && !retried)
		{
			SocialManager.Instance.GetGameDataForFriends(new List<string> { destinationId }, () =>
			{
				Invites_InviteeStoryMoment(destinationId, locKey, retried: true);
			});
		}

		if (friend != null)
		{
			var replacements = new Dictionary<string, object>();
			replacements.Add("item", Invitesv2Manager.Instance.GetInviteThanksLootItemNameToken);

			PushNotification(friend.SNZID, INVITES_INVITEE_STORY_MOMENT_TEMPLATE_ID, friend.LanguageLocale, "App", locKey, replacements);
		}
	}
	
	/// <summary>
	/// Notifies the given friend, naming the sender only by the anonymous player name.
	/// </summary>
	void SocialHelpManager_HelpFulfilled(Friend friend, TradingOffer offer, Order order)
	{
		var anonymousName = Instance.GetAnonymousNameForPN();
		var replacements = new Dictionary<string, object>();
		replacements.Add("friendName", anonymousName);
		
		PushNotification(friend.SNZID, FRIEND_HELP_FULFILLED_TEMPLATE_ID, friend.LanguageLocale, "App", "helicopter_help_fulfilled", replacements);
	}

	/// <summary>
	/// Broadcasts to all friends through the helper. The same key serves as both event name and
	/// localization key.
	/// </summary>
	void SocialHelpManager_HelpRequested(SocialHelpRequestType type, TradingOffer offer, Order order)
	{
		var anonymousName = Instance.GetAnonymousNameForPN();
		var replacements = new Dictionary<string, object>();
		replacements.Add("friendName", anonymousName);

		var notificationKey = "helicopter_help_requested";
		// send notif to friends
		_allFriendsPushNotificationHelper.SendPushNotifToAllFriends(FRIEND_HELP_REQUESTED_TEMPLATE_ID, notificationKey, notificationKey, replacements);
	}

	void CraftingManager_JobAdded(CraftingJob job)
	{
		// Prompts only from level 4 onward, and only for jobs at least as long as the tier floor
		// that LocalNotificationManager returns for 6. The workshop's item name fills the
		// "workshop" replacement.
		if (SVLevelManager.Instance.Level >= 4 && job.DurationInSeconds >= LocalNotificationManager.Instance.GetTierFloor(6))
		{
			var workshop = WorkshopCollect.GetInstanceById(job.WorkshopName);
			var workshopName = workshop.ProtoData.GetItemName();
			Instance.ShowPushNotifSoftPrompt(PushNotifSoftPromptReason.StartCraft , "workshop", workshopName);
		}
	}

	void SVGameNotifications_AdventureEvent(string id, string eventId, List<string> heroes, Dictionary<string, int> rewards, string soundID)
	{
		// Only the "started" event of a known ruin prompts, and only outside the FTUE. The ruin's
		// name fills "poiName".
		if (eventId == "started")
		{
			var ruin = PelneVexDatabase.GetDataByTypeAndId<ProtoRuin>(id);
			if (ruin != null && !FTUEManager.IsFTUEActive()) ShowPushNotifSoftPrompt(PushNotifSoftPromptReason.POI, "poiName", ruin.GetItemName());
		}
	}

	/// <summary>
	/// Joining or creating a coop prompts with the BeachClub reason.
	/// </summary>
	void AllianceManager_AllianceJoin (string allianceId, bool isOwner){
		ShowPushNotifSoftPrompt(PushNotifSoftPromptReason.BeachClub);
	}

    void Orderboard_OrderFilled(string orderboardId, Order order, int index)
	{
		// Suppressed during the FTUE so it does not interrupt the tutorial flow.
		if (!FTUEManager.IsFTUEActive())
			ShowPushNotifSoftPrompt(PushNotifSoftPromptReason.Orderboard);
	}

    void WholesaleOrderboard_BulkOrderComplete(string orderboardId)
	{
		ShowPushNotifSoftPrompt(PushNotifSoftPromptReason.OneEyedJack);
	}

	/// <summary>
	/// Only alliance-only sales notify. The experiment decides the key: variant 2 gives
	/// "sell_coop_only_item_notif" with an itemName replacement, and any other variant gives
	/// "sell_coop_only_item_generic_notif" with no replacements.
	/// </summary>
	void HandleTradingSellItem(string itemId, int amount, bool allianceOnly)
	{
		if (allianceOnly)
		{
			string eventName = "sell_coop_only_item";
			bool showGenericLocalization = (EosManager.Instance.GetExperimentVariantAsInt("tt_coop_trading_pn") != 2);
			string notifKey = eventName + (showGenericLocalization ? "_generic_notif" : "_notif");
			
			// Nothing is sent when the chosen key has no localization in the App package.
			if (!Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.Exists("App", notifKey))
			{
				return;
			}

			var replacements = new Dictionary<string, object>();
			if (!showGenericLocalization)
			{
				// An unknown item id leaves the replacements empty, and the message is still sent.
				var protoInventoryItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemId);
				if (protoInventoryItem != null)
				{
					replacements.Add("itemName", protoInventoryItem.GetItemNameToken(amount));
				}
			}

			_allFriendsPushNotificationHelper.SendPushNotifToAllCoop(TRADING_BEACHCLUB_ONLY_TEMPLATE_ID, eventName, notifKey, null, replacements);
		}

		return;
	}

	void HandleLandExpansion(string id, string eventId)
	{
		// Only completed expansions notify. An id of "3,4" gives the key
		// "3_4_Expansion_Unlock_Notif", and the notification is sent only if that key exists.
		if (eventId != "completed") return;
		var notifKey = id.Replace(',', '_') + "_Expansion_Unlock_Notif";
		if (Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.Exists("App", notifKey)) _allFriendsPushNotificationHelper.SendPushNotifToAllFriends(FRIEND_UNLOCK_EXPANSION_ID, "expansion_unlock", notifKey);
	}

	void HandleMarketBuyComplete(string itemId, IProtoMarketItem buyableItem, string category, bool isGranted, bool wasStored)
	{
		// An item with no "<itemId>_Buy_Notif" localization never notifies.
		var notifKey = itemId+"_Buy_Notif";
		var locExists = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.Exists("App", notifKey);

		if (!locExists) return;
		
		var hero = buyableItem as ProtoHero;
		// A collectible hero is announced even when it was granted. Any other item is announced
		// only when it was actually bought, not granted.
		if (hero != null && hero.heroType == HeroType.Collectible)
		{
			_allFriendsPushNotificationHelper.SendPushNotifToAllFriends(FRIEND_BUY_ITEM_EVENT_ID, "friend_bought_duck_hero", notifKey);
		}
		else if (!isGranted)
		{
			_allFriendsPushNotificationHelper.SendPushNotifToAllFriends(FRIEND_BUY_ITEM_EVENT_ID, "friend_bought_item", notifKey);
		}
	}

	void OnEntitiesLoaded()
	{
		// Unsubscribes itself so the blob-loaded step runs only once.
		SVEntityChunkManager.LoadAddedEntitiesComplete -= OnEntitiesLoaded;
		_blobDataLoaded = true;
		if (_experimentsLoaded)
		{
			OnReadyToInitialize();
		}
	}

	void OnExperimentsLoaded()
	{
		// Both experiment managers' events lead here. The flag copies EosManager's
		// ExperimentsLoaded state at that moment.
		_experimentsLoaded = EosManager.Instance.ExperimentsLoaded;
		
		if (_blobDataLoaded)
		{
			OnReadyToInitialize();
		}
	}

	void OnReadyToInitialize()
	{
		// Re-prompts players who declined before, then runs the returned-friend check and saves
		// the blob, because that check updates _unpauseTimeStamp.
		ShowPushNotifSoftPrompt(PushNotifSoftPromptReason.Reprompt);
		ReturnedNotifCheck(true);
	}
	
	public BlobSaveDictionary GetBlobDataToSave()
	{
		// These keys must match the ones read in RestoreFromBlobData.
		return new BlobSaveDictionary
		{
			{"pn_register_attempted", _registerPNAttempted},
			{"lastSoftPromptTime", _lastSoftPromptTime},
			{"lastSoftPromptToasterTime", _lastSoftPromptToasterTime},
			{"softPromptDeclineCount", _softPromptDeclineCount},
			{"unpauseTime", _unpauseTimeStamp},
			{"softPromptLocationFlag", _softPromptLocationFlag},
		};
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		// Each field keeps its current value when its key is missing from the blob.
		_registerPNAttempted = membersAndValues.GetOrDefault("pn_register_attempted", _registerPNAttempted);
		_lastSoftPromptTime = membersAndValues.GetOrDefault("lastSoftPromptTime", _lastSoftPromptTime);
		_lastSoftPromptToasterTime = membersAndValues.GetOrDefault("lastSoftPromptToasterTime", _lastSoftPromptToasterTime);
		_softPromptDeclineCount = membersAndValues.GetOrDefault("softPromptDeclineCount", _softPromptDeclineCount);
		_unpauseTimeStamp = membersAndValues.GetOrDefault("unpauseTime", _unpauseTimeStamp);
		_softPromptLocationFlag = membersAndValues.GetOrDefault("softPromptLocationFlag", _softPromptLocationFlag);
		if (_registerPNAttempted)
		{
			RegisterForPushNotifications();
		}
	}

	private void Start()
	{
		// Both experiment managers can report initialization, so both are hooked. Level-ups feed
		// OnLevelUp.
		ExperimentManager.Instance.ExperimentsInitialized += OnExperimentsLoaded;
		EosManager.Instance.ExperimentsInitialized += OnExperimentsLoaded;
		SVLevelManager.LevelUp += OnLevelUp;
	}

	const string kLogGroup = "Notifications";

	#region SOFT PROMPT
	
	/// <summary>
	/// Asks the player (the soft prompt, before the device's own question) to take push
	/// notifications, for a reason: each reason asks once; the re-prompt asks again only a player
	/// who declined before; never twice within the cooldown, nor once registration was attempted.
	/// Without the prompt's prefab the game registers at once.
	/// </summary>
	public void ShowPushNotifSoftPrompt(PushNotifSoftPromptReason reason, params string[] replacements)
	{
		if (_registerPNAttempted || IsPNInitialized || SoftPromptIsOpen)
		{
			return;
		}
		// Reprompt shows only after at least one decline. Any other reason is skipped once its bit
		// is set; for example, a flag of 20 (StartCraft | POI) with reason POI gives 20 & 16 = 16,
		// so it returns.
		if (reason == PushNotifSoftPromptReason.Reprompt ? _softPromptDeclineCount == 0 : (_softPromptLocationFlag & (int)reason) != 0)
		{
			return;
		}
		long now = SVTime.CurrentUnix();
		// The cooldown is 1800 seconds. A last prompt at 1000 with now at 2500 gives 1500, which
		// is below 1800, so no prompt is shown.
		if (now - _lastSoftPromptTime < SOFT_PROMPT_COOLDOWN)
		{
			return;
		}
		// With no UI manager, or if the dialog cannot be opened, registration starts directly
		// without asking.
		PushNotifSoftPrompt prompt = SVUIManager.Instance != null ? SVUIManager.Instance.OpenCustomDialog<PushNotifSoftPrompt>() : null;
		if (prompt == null)
		{
			RegisterForPushNotifications();
			return;
		}
		SoftPromptIsOpen = true;
		// However it closes (its buttons, or another dialog closing all), the prompt is no longer open.
		prompt.CloseDelegate = () => SoftPromptIsOpen = false;
		// Time and reason are recorded only once the dialog has actually opened. They are saved at
		// once so a restart still honors them.
		_lastSoftPromptTime = now;
		_softPromptLocationFlag |= (int)reason;
		// The phylum is the lowercased reason name, for example "startcraft", and the text key is
		// "PushNotifSoftPrompt_StartCraft". The incentive amount comes from an inventory flag.
		prompt.Setup(OnSoftPromptAccepted, OnSoftPromptDeclined, reason.ToString().ToLowerInvariant(), "PushNotifSoftPrompt_" + reason, replacements, InventoryHelper.GetFlag(PN_INCENTIVE_ON_INSTALL_AMOUNT_FLAG));
		SVGameManager.RequestSaveUserBlob();
	}

	void OnSoftPromptAccepted(string phylum, int incentiveAmount)
	{
		SoftPromptIsOpen = false;
		// Accepting tracks a stat and starts registration, which will set _registerPNAttempted.
		StatManager.Instance.TrackCount("push_notif", "soft_prompt", "accept", phylum, 1);
		RegisterForPushNotifications();
	}

	void OnSoftPromptDeclined(string phylum, int incentiveAmount)
	{
		SoftPromptIsOpen = false;
		// The increment enables later Reprompt prompts, and it is saved right away.
		_softPromptDeclineCount++;
		StatManager.Instance.TrackCount("push_notif", "soft_prompt", "decline", phylum, 1);
		SVGameManager.RequestSaveUserBlob();
	}
	
	void OnDestroy()
	{
		SVGameNotifications.MarketBuyComplete -= HandleMarketBuyComplete;
		SVGameNotifications.LandExpansion -= HandleLandExpansion;
		// These two manager instances are null-checked before unsubscribing. The other events are
		// static and are removed directly.
		if (ExperimentManager.Instance != null)
		{
			ExperimentManager.Instance.ExperimentsInitialized -= OnExperimentsLoaded;
		}
		if (EosManager.Instance != null)
		{
			EosManager.Instance.ExperimentsInitialized -= OnExperimentsLoaded;
		}
		
		SVEntityChunkManager.LoadAddedEntitiesComplete -= OnEntitiesLoaded;
		SVLevelManager.LevelUp -= OnLevelUp;
		SVGameNotifications.TradingSellItem -= HandleTradingSellItem;
      	TimedOrderboard.BulkOrderComplete -=  WholesaleOrderboard_BulkOrderComplete;
        AbstractOrderboard.OrderFilled -= Orderboard_OrderFilled;
		CraftingManager.CraftingJobAdded -= CraftingManager_JobAdded;
		SocialHelpManager.HelpRequested -= SocialHelpManager_HelpRequested;
		SocialHelpManager.HelpFulfilled -= SocialHelpManager_HelpFulfilled;
		AllianceManager.AllianceJoin -= AllianceManager_AllianceJoin;
		SVGameNotifications.AdventureEvent -= SVGameNotifications_AdventureEvent;
		// Removes the post-auth hook added by RegisterForPushNotifications and clears the
		// singleton.
		WellezoAuth.mPostAuth -= PostAuthRegister;
		Instance = null;
	}
	
	/// <summary>
	/// Unix time of the last resume, persisted in the blob. A value of 0 means none has been
	/// recorded, so no returned notification can be sent.
	/// </summary>
	long _unpauseTimeStamp;
	void OnApplicationPause (bool pause)
	{
		// Pause events are ignored until both blob data and experiments have loaded.
		if (!_blobDataLoaded || !_experimentsLoaded)
		{
			return;
		}
		
		GameSounds.HandleGamePause(pause);
		
        if (!pause)
        {
            // A resume runs the returned check without forcing a save.
            ReturnedNotifCheck();
        }
	}

	void ReturnedNotifCheck(bool saveBlob = false)
	{
		if (_blobDataLoaded)
		{
			var currentUnixTime = SVTime.CurrentUnix();
			// Sends "friend_returned" only when none is already pending, a previous resume time
			// exists and at least a week has passed. For example, 1,700,000 − 1,000,000 = 700,000,
			// which is at least 604,800, so it sends.
			if (!_allFriendsPushNotificationHelper.IsPushNotifPending(FRIEND_RETURNED_NOTIF_TEMPLATE_ID, _allFriendsPushNotificationHelper.PendingFriendsPushNotifs) &&
			    _unpauseTimeStamp != 0L && (currentUnixTime - _unpauseTimeStamp) >= FRIEND_RETURNED_NOTIF_WAIT_PERIOD && SocialManager.Instance != null)
			{
				_allFriendsPushNotificationHelper.SendPushNotifToAllFriends(FRIEND_RETURNED_NOTIF_TEMPLATE_ID, "friend_returned", "friend_returned_notif");
			}
			
			// The stamp is updated whether or not a notification went out.
			_unpauseTimeStamp = currentUnixTime;
			
			if (saveBlob)
			{
				SVGameManager.RequestSaveUserBlob();
			}
		}
	}
	
	#endregion
	
	#region PUSH NOTIFICATION REGISTRATION
	public void RegisterForPushNotifications()
	{
		// Local notification registration happens right away. Remote registration waits for
		// authentication.
		WellezoPushNotification.RegisterForLocalNotifications();
		// Removing before adding keeps exactly one subscription, however many times this is
		// called.
		WellezoAuth.mPostAuth -= PostAuthRegister;
		WellezoAuth.mPostAuth += PostAuthRegister;
	}

	void PostAuthRegister()
	{
		// Remote registration is deferred until the network is online.
		NetStatus.RunWhenOnline(() =>
		{
			SoftPromptIsOpen = false;
			ProcessPushNotificationRegistration();
		});
	}
	
	void ProcessPushNotificationRegistration()
	{
		// The id is fetched again here so the property's cached value matches the current
		// registration.
		_pushNotifRegistrationZid = WellezoPushNotification.GetPushNotifID();

		if (!_registerPNAttempted)
		{
			_registerPNAttempted = true;
			SVGameManager.RequestSaveUserBlob();
		}

		bool isKindle = WellezoConstants.IsKindle;
		// Kindle devices use their own sender id.
		string senderId = isKindle ? WellezoConstants.PushNotifSenderIdKindle : WellezoConstants.PushNotifSenderId;
		WellezoPushNotification.RegisterForRemoteNotifications(senderId, AfterRegisteringForPushNotifications, isKindle);
	}

	void AfterRegisteringForPushNotifications(Dictionary<string, object> data, string errorMessage)
	{
		SoftPromptIsOpen = false;
		// Null data means the registration failed and IsPNInitialized stays false. The event is
		// raised before the flag is set, so handlers still see it false.
		if (data != null)
		{
			RaiseInitializedPushNotifications();
			IsPNInitialized = true;
		}
	}
	#endregion
	
	#region PUSH NOTIF SENDING
	public string GetAnonymousNameForPN()
	{
		if (SocialManager.Instance != null && string.IsNullOrEmpty(SocialManager.Instance.AnonymousPlayerName) == false)
		{
			return SocialManager.Instance.AnonymousPlayerName;
		}
		// The fallback is a brace token, which the tokenized-replacement steps turn into the
		// localized unknown-player text.
		return "{App,unknown_player}";
	}
	
	void ProcessTokenizedReplacements(Dictionary<string, object> replacements)
	{
		// Keys are copied first so that values can be reassigned during the loop. Values not
		// starting with "{" are left as they are.
		var keyList = replacements.Keys.ToArray();
		
		var keyListLen = keyList.Length;
		for (int i = 0; i < keyListLen; ++i)
		{
			var key = keyList[i];
			
			var replacement = replacements[key];
			if (replacement == null)
			{
				continue;
			}
			
			var replacementString = replacement.ToString();

			if (replacementString != null && replacementString.StartsWith("{"))
			{
				// Tokens look like {package,key,count,attribute} with the last two optional.
				// "{App,item,3,plural}" becomes TK("App","item","plural",3).
				var parts = replacementString.Split(new char[] { '{', ',', '}' }, System.StringSplitOptions.RemoveEmptyEntries);
				
				var package = parts[0];
				var localizationKey = parts[1];
				var countString = parts.Length > 2 ? parts[2] : string.Empty;
				var attribute = parts.Length > 3 ? parts[3] : string.Empty;
				
				var count = 1;
				System.Int32.TryParse(countString, out count);
				replacements[key] = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.TK(package, localizationKey, attribute, count);
			}
		}
	}
	
	/// <summary>
	/// Moves every brace token out of replacements into objects, as a dictionary with package, key,
	/// optional count and attributes (empty by default), so the server can localize it in the
	/// recipient's language.
	/// </summary>
	void ProcessTokenizedReplacementsForServer(Dictionary<string, object> replacements, Dictionary<string, object> objects)
	{
		var keyList = replacements.Keys.ToArray();
		var keyListLen = keyList.Length;
		for (int i = 0; i < keyListLen; ++i)
		{
			var key = keyList[i];
			var replacement = replacements[key];
			if (replacement == null)
			{
				continue;
			}
			var replacementString = replacement.ToString();
			
			if (replacementString != null && replacementString.StartsWith("{"))
			{
				var parts = replacementString.Split(new char[] { '{', ',', '}' }, System.StringSplitOptions.RemoveEmptyEntries);
				
				var newDic = new Dictionary<string, object>();
				newDic["package"] = parts[0];
				newDic["key"] = parts[1];
				if (parts.Length > 2)
					newDic["count"] = parts[2];
				if (parts.Length > 3)
					newDic["attributes"] = parts[3];
				else
					newDic["attributes"] = string.Empty;
				
				objects[key] = newDic;
				// Removing entries is allowed here because the loop walks the copied key array.
				replacements.Remove(key);
			}
		}
	}

	/// <param name="destinationId">either zid or snzid depending on what the game is keeping track of from the friend</param>
	public void PushNotification(string destinationId, int eventType, string locale, string package, string key, Dictionary<string, object> replacements, string eventName = "", string trackData = "")
	{
		// Don't process if ZLocManager missing
		if (ZLocManager.Instance == null)
		{
			return;
		}
		
		// Don't process if destinationId is invalid
		if (destinationId == "-1")
		{
			return;
		}

		if (string.IsNullOrEmpty(destinationId))
		{
			return;
		}

		// Never sends to this device's own push id.
		if (destinationId == WellezoPushNotification.GetPushNotifID())
		{
			return;
		}
		
		// Don't process if not connected
		if (DapiClientV2.Singleton.CurrentSessionObject == null)
		{
			// No session means no send request can be made.
			return;
		}
		
		// The friend is found by SNZID first and then by PID. It is used only to pick the
		// recipient's locale.
		Friend friend = SocialManager.Instance.GetFriendBySNZID(destinationId);
		if (friend == null)
		{
			friend = SocialManager.Instance.GetFriendByPID(destinationId, false);
		}
		
		string message = string.Empty;
		// A recipient in the device's locale gets text localized here. Anyone else goes through
		// the server path, using the friend's locale when known and the passed locale otherwise;
		// for example, a "fr_FR" friend on an "en_US" device takes the server path.
		if ((friend == null && locale == Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.instance.LocaleCode)
		    || (friend != null && friend.LanguageLocale == Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.instance.LocaleCode)
		    )
		{
			ProcessTokenizedReplacements(replacements);
			message = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T(package, key, replacements);
			PushNotificationSameLanguage(destinationId, eventType, message, eventName, trackData);
		}
		else
		{
			Dictionary<string, object> objects = new Dictionary<string, object>();
			ProcessTokenizedReplacementsForServer(replacements, objects);
			message = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T(package, key, replacements);
			PushNotificationDifferentLanguage(destinationId, eventType, (friend != null) ? friend.LanguageLocale : locale, package, key, replacements, objects, eventName, trackData);
		}
	}
	
	/// <summary>
	/// Builds a toast push with fixed settings. The destination goes into vars and the eventType
	/// becomes the template id.
	/// </summary>
	WellezoPushNotification.PushNotification getPushNotificationToSend(string destinationId, int templateID, string message, string eventName = "", string trackData = "")
	{
		WellezoPushNotification.PushNotification push;
		push = new WellezoPushNotification.PushNotification();
		push.localeString = "en_US";
		push.message = message;
		push.appData = new Dictionary<string, string>();
		push.appData.Add("eventName", eventName);
		push.appData.Add("trackData", trackData);
		Dictionary<string, string> vars = new Dictionary<string, string>();
		vars.Add("zid", destinationId);
		vars.Add("snID", "24");
		push.title = WellezoConstants.gameTitle;
		push.sandbox = false;
		push.vars = vars;
		push.badgeCount = "1";
		push.type = "toast";
		push.templateID = templateID;
		return push;
	}

	void PushNotificationSameLanguage(string destinationId, int eventType, string message, string eventName = "", string trackData = "")
	{
		// An empty localized message is never sent.
		if (string.IsNullOrEmpty(message))
		{
			return;
		}
		
		WellezoPushNotification.PushNotification push = getPushNotificationToSend(destinationId, eventType, message, eventName, trackData);

		long zid = 0L;
		// The destination id is parsed as a long for the zid argument. A successful response
		// raises OnPushNotificationSent with the current time.
		long.TryParse(destinationId, out zid);
		
		WellezoPushNotification.SendPushNotificationToZid(zid, eventType, push, response =>
		{
		    // if we got a successful reply
		    if (response.Result == RequestManager.Result.Success)
			{
				RaisePushNotificationSent(destinationId, eventName, trackData, SVTime.CurrentUnix());
		    }
		    else
			{
		        string error = string.Empty +
		                        response.ResponseContainer.ErrorData;
		    }
		});
	}

	void PushNotificationDifferentLanguage(string destinationId, int eventType, string locale, string package, string key, Dictionary<string, object> replacements, Dictionary<string, object> objects, string eventName = "", string trackData = "")
	{
		// The message text here is a fixed placeholder. The actual text comes from the
		// localization request, which carries the locale, package, key, replacements and token
		// objects.
		WellezoPushNotification.PushNotification push = getPushNotificationToSend(destinationId, eventType, "~return", eventName, trackData);

		long zid = 0L;
		long.TryParse(destinationId, out zid);
		
		WellezoPushNotification.SendPushNotificationToZidThroughLocalization(zid, eventType, push, locale, package, key, replacements, objects, response =>
		{
			// if we got a successful reply
			if (response.Result == RequestManager.Result.Success)
			{
				RaisePushNotificationSent(destinationId, eventName, trackData, SVTime.CurrentUnix());
			}
			else
			{
				string error = string.Empty +
					response.ResponseContainer.ErrorData;
			}
		});
	}
	#endregion
	
	#region LEVEL UP PUSH NOTIFICATION

	void OnLevelUp(SVLevelManager manager, ProtoLevel level)
	{
		// Sent only for Facebook-authenticated players. The predicate limits recipients to friends
		// exactly one level below the player's new level.
		if (SocialManager.IsFacebookAuthenticated)
		{
			var replacements = new Dictionary<string, object> {{"level", SVLevelManager.Instance.Level}, {"playerName", SocialManager.Instance.AnonymousPlayerName}};
			_allFriendsPushNotificationHelper.SendPushNotifToAllFriends(FRIEND_LEVELUP_NOTIF_TEMPLATE_ID, "friend_level_up", "level_pass_notif", CanSendLevelUpPushNotifToFriend, replacements);
		}
	}
	#endregion
	
	#region EMAIL PUSH NOTIFICATIONS
	const string kEmailPref = "MercuryEmail";
	static bool isRegisterEmailCallPending = false;
	/// <summary>
	/// Skips empty emails, calls made while one is already pending, and an email equal to the last
	/// one registered successfully.
	/// </summary>
	public static void RegisterEmail(string email)
	{
		if (!string.IsNullOrEmpty(email) && !isRegisterEmailCallPending && email != UnityEngine.PlayerPrefs.GetString(kEmailPref, string.Empty))
		{
			isRegisterEmailCallPending = true;
			WellezoPushNotification.RegisterEmail(email, response =>
			{
				if (response.Result == RequestManager.Result.Success)
				{
					// The email is stored only on success, so a failed registration is tried again
					// next time. The pending flag is cleared in both cases.
					UnityEngine.PlayerPrefs.SetString(kEmailPref, email);
				}
				isRegisterEmailCallPending = false;
			});
		}
	}
	#endregion
	
	private bool CanSendLevelUpPushNotifToFriend(Friend friend)
	{
		
		// Reaching level 12 notifies friends at level 11, the ones the player has just passed.
		return SVLevelManager.Instance.Level == friend.Level + 1;
	}
	
	/// <summary>
	/// InventoryHelper reads this flag to get the incentive amount shown on the soft prompt.
	/// </summary>
	public const string PN_INCENTIVE_ON_INSTALL_AMOUNT_FLAG = "PNIncentiveOnInstallAmount";
	
	/// <summary>
	/// Minimum number of seconds between two soft prompts, which is 30 minutes.
	/// </summary>
	const long SOFT_PROMPT_COOLDOWN = 1800;
}
