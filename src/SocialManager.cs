/*
 * Runs the player's social-network side as a Unity singleton component. It connects and
 * disconnects networks through WellezoMiSocial, shows a connecting dialog with a restartable
 * timeout, and checks identity conflicts before authenticating. It also keeps per-friend request
 * timestamps, like lists, farm name and the connect-incentive value, and saves and restores them
 * through the user-blob callbacks. Network friends are merged into a private FriendCache keyed by
 * network id and player id, then filled in by batched summary-blob fetches and attribute lookups.
 * Awake registers startup and blob hooks, Start wires the friend callbacks, and OnGameDidLoad sets
 * the loaded flag that Update and the connect flow wait for. Coroutines save the player's own
 * summary blob and refresh friends' summaries on a period.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZMiniJSON;
using Legacy.Wellezo.Dravalin.ZLocalization;

/// <summary>
/// Implements the summary-blob and user-blob callbacks used by SVGameManager, and acts as a
/// friend-recommendation provider for GraphManager (registered in Start at FILLER rank,
/// unregistered in OnDestroy).
/// </summary>
public sealed class SocialManager : MonoBehaviour, IUserBlobSummaryCallbacks, IUserBlobCallbacks2, IRecommendedFriendProvider
{
    /// <summary>
    /// Set by the constructor and cleared in OnDestroy. Static helpers such as
    /// GetFBIncentiveCrownAmount and CheckAskFbFriendPerms read it, so they need a live instance.
    /// </summary>
    public static SocialManager Instance;

    private const string kLogGroup = "SocialManager";
    /// <summary>
    /// Static field initializers run in textual order the first time the class is used, and each
    /// one calls into the Android Java runtime. currentActivity is read from unityPlayer and
    /// context from currentActivity, so these four lines must stay in this order.
    /// </summary>
    private static AndroidJavaObject WellezoMisocialBridge = new AndroidJavaObject("com.wellezo.Misocial.WellezoMisocial");
    private static AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
    private static AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
    private static AndroidJavaObject context = currentActivity.Call<AndroidJavaObject> ("getApplicationContext");

    /// <summary>
    /// Fourteen days in seconds (14*24*60*60 = 1,209,600). GetFriendRequestTime and CleanTimestamps
    /// drop any stored request time older than this.
    /// </summary>
    public const long kRequestLifetimeSeconds= 14*24*60*60;

    /// <summary>
    /// Cooldown in seconds for each RequestType, keyed by the type's name. Awake fills it,
    /// ExperimentsInitialized may later overwrite the speed-seed entries, and
    /// IsFriendRequestOutdated reads it.
    /// </summary>
    private SODictionary<long> kRequestCooldownSeconds = new SODictionary<long>();

    public const string REQUEST_HERO_SEND   = "hero_send";
    public const string REQUEST_HERO_USED   = "hero_used";

    private const int kMaxFriendsToCache = 500;

    List<Contact> _contactList = new List<Contact>(0);

    /// <summary>
    /// Outer key is a RequestType name, inner key is a friend zid, and the value is the Unix time
    /// in seconds of the last request of that type. Saved under "friendRequestTimestamps" and
    /// rebuilt in RestoreFromBlobData.
    /// </summary>
    SODictionary<SODictionary<long>> _friendRequestTimestamps = new SODictionary<SODictionary<long>>();

    /// <summary>
    /// Used as the key for saving the player's own "summary" blob and for finding the player's
    /// entry in the save response.
    /// </summary>
    private string PlayerID
    {
        get { return SVGameManager.PlayerID.ToStringInvariant(); }
    }

    /// <summary>
    /// Upper bound on each like list, applied only when lists are merged in RestoreFromBlobData.
    /// StartupInitializer may replace it from the "SocialLikeListMax" runtime setting.
    /// </summary>
    int LIKE_LIST_MAX = 25000;
    List<long> _friendsWhoLikeMe = new List<long>(0);
    List<long> _friendsILike = new List<long>(0);
    /// <summary>
    /// -1 means "not loaded yet". GetFBIncentiveCrownAmount fills it on first use from the database
    /// setting, and the value is saved with the user blob.
    /// </summary>
    int _fbConnectIncentive = -1;

    private const string kHasClaimedFBIncentiveReward = "hasClaimedFBIncentiveReward";
    private const string kHasSentFBLoginPN = "hasSentFBLoginPN";
    private const string kNewAppFriendsAlertCategory = "newAppFriend";
    private const string kIncentivizedFBConnectEnabledZRuntime = "IncentivizedFBConnectEnabled";

    private string _farmName;
    private bool _showSpecialPurchaseIcon;
    /// <summary>
    /// Set when Connect starts and cleared on its error path or after conflict resolution. While it
    /// is set, OnApplicationFocus skips its Google Games check, and the identity-conflict dialog is
    /// shown only when it is set.
    /// </summary>
    private bool _userExplicitlyRequestedLogin = false;
    /// <summary>
    /// Static flag meaning "offer the Facebook connect reward". It is set after a qualifying
    /// Facebook connect, checked in OnGameDidLoad, and cleared by GrantFBIncentiveRewards and
    /// ShowFBIncentiveClaimedDialog.
    /// </summary>
    private static bool ShouldGrantRewards = false;
    private bool _promptedForPermission;
    /// <summary>
    /// Counts summary saves answered with the error status. SaveSummarySuccessCallback allows
    /// maxSaveSummaryRetries retries and resets the count on any other status.
    /// </summary>
    private int retrySaveSummaryCount;
    private const int maxSaveSummaryRetries = 1;
    private FacebookInviteMode inviteMode;
    public Action OnSocialConnect;
    /// <summary>
    /// Becomes true in OnGameDidLoad. Launch-URL handling in Update and
    /// ResolveIdentityConflictsStep2 both wait for it.
    /// </summary>
    bool loaded;
    /// <summary>
    /// Next time Update may do its work; this throttles the per-frame Update to about once per
    /// second.
    /// </summary>
    DateTime nextUpdate;
    /// <summary>
    /// True while a viral link is being accepted. It blocks all launch-URL handling until
    /// AcceptViral answers and, on success, the confirmation dialog is closed.
    /// </summary>
    private bool launchDataProcessingBusy = false;
    private bool viralLoginErrorShown = false;
    private Friend _cachedPlayerFriend;
    private bool authChecked;

    NetworkConnectingDialog connectDialog;
    SVGenericMultifunctionDialog errorDialog;
    /// <summary>
    /// startTimeout builds a fresh timeout coroutine and timeoutCoroutine is the one now running.
    /// Keeping the builder lets OnUnityHidden stop the wait while the app is hidden and start a new
    /// full wait when it returns.
    /// </summary>
    Func<IEnumerator> startTimeout;
    IEnumerator timeoutCoroutine;
    /// <summary>
    /// Set when a second connect arrives for a different network while one is in progress. It keeps
    /// the running connect from closing the shared connecting dialog on success.
    /// </summary>
    private bool dontCloseDialog;

    /// <summary>
    /// Static, so it is shared by every instance. It is created lazily by the friendCache property,
    /// which also starts the periodic friend refresh.
    /// </summary>
    private static FriendCache _friendCache;

    public static Action LogoutFromFacebook;

    List<string> launchUrls = new List<string>();
    private ZDKSNID connectingSnid = ZDKSNID.Anonymous;
    /// <summary>
    /// Facebook id → placeholder Friend created by FetchMissingFriend before its Graph and zid
    /// lookups finish. An id is added only once, so a failed lookup is not retried.
    /// </summary>
    private Dictionary<string, Friend> _missingFriends = new Dictionary<string, Friend> ();
    private Dictionary<string, Friend> _invitableFriends = new Dictionary<string, Friend>();
    /// <summary>
    /// -1 until GameDataBatchSize reads the setting on first use.
    /// </summary>
    private int _gameDataBatchSize = -1;
    /// <summary>
    /// Keeps one GraphRecommendedFriend per player id, so repeated enumeration of
    /// GetRecommendedFriends hands back the same objects.
    /// </summary>
    Dictionary<string, GraphRecommendedFriend> _cachedRecommendations = new Dictionary<string, GraphRecommendedFriend>();

    /// <summary>
    /// Static guard for ResolveIdentityConflictsStep2. It is set when a connect begins and cleared
    /// on success or in errorCallback.
    /// </summary>
    private static bool connectInProgress = false;

    /// <summary>
    /// Unity constructs MonoBehaviours itself. Instance is taken only when the runtime type is
    /// exactly SocialManager.
    /// </summary>
    public SocialManager()
    {
        if (GetType() == typeof(SocialManager))
        {
            Instance = this;
        }
    }

    public static event Action OnLoginWaitDialogClose;
    /// <summary>
    /// Raised by the close buttons of the login and logout wait dialogs.
    /// </summary>
    public static void RaiseWaitDialogClose()
    {
        if (OnLoginWaitDialogClose != null)
        {
            OnLoginWaitDialogClose();
        }
    }

    public bool PromptedForPermission { get { return _promptedForPermission; } }

    public delegate void SocialManagerEvent(string eventId);
    public static event SocialManagerEvent SocialEvent;
    /// <summary>
    /// Lets outside code broadcast a social event id to all SocialEvent subscribers; nothing
    /// happens when there are none.
    /// </summary>
    public static void RaiseSocialManagerEvent(string eventId)
    {
        if (SocialEvent != null)
        {
            SocialEvent(eventId);
        }
    }

    /// <summary> Quick Logging function that will compile out when not in DIAG </summary>
    [System.Diagnostics.Conditional ("DIAG")]
    public void Diag (string format, params object[] args)
    {
    }

    public enum FacebookInviteMode
    {
        Off,
        Custom,
        Facebook
    };

    public enum RequestType
    {
        Invite,
        PrizeWheel,
        AllianceInvite,
        SendSpeedSeed,
        RequestSpeedSeed
    }

    public FacebookInviteMode InviteMode
    {
        get
        {
            return inviteMode;
        }
    }

    /// <summary>
    /// Invites count as enabled in both Custom and Facebook modes; only Off disables them.
    /// </summary>
    public bool IsInviteEnabled()
    {
        return inviteMode != FacebookInviteMode.Off;
    }

    /// <summary>
    /// Never returns null. A request type with no table gets an empty one stored under its name, so
    /// it becomes part of the next blob save.
    /// </summary>
    public SODictionary<long> FriendRequestTimestamps(RequestType requestType)
    {
        string requestTypeString = requestType.ToStringInvariant();
        SODictionary<long> timestampTable = null;
        _friendRequestTimestamps.TryGetValue(requestTypeString, out timestampTable);

        if (timestampTable == null)
        {
            timestampTable = new SODictionary<long>();
            _friendRequestTimestamps[requestTypeString] = timestampTable;
        }

        return timestampTable;
    }

    public List<Contact> Contacts
    {
        get { return _contactList; }
    }

    /// <summary>
    /// Reads the timeout in seconds from the database. Any value at or below 0.0001, including 0 or
    /// a negative number, falls back to 30. For example, a setting of 12 gives 12, and 0 gives 30.
    /// </summary>
    public static float connectionTimeout
    {
        get
        {
            float timeout = (float)PelneVexDatabase.GetSetting("SocialNetworkConnectionTimeout");
            if (timeout <= 0.0001f)
            {
                return 30f;
            }
            return timeout;
        }
    }

    /// <summary>
    /// Registers startup and blob hooks and subscribes to auth, experiment and Facebook-error
    /// events; OnDestroy removes most of these. It then seeds the cooldowns: 64800 seconds (18
    /// hours) for alliance invites, invites and prize wheel, and 43200 seconds (12 hours) for both
    /// speed-seed types.
    /// </summary>
    public void Awake()
    {
        // StartupInitializer is registered with the startup manager along with the zDK
        // initializer, auth initializer and EosManager types given in the same call.
        SVStartupManager.AddInitializer(new SVInitializerCoroutine(StartupInitializer), new object[] { typeof(SVZDKInitializer), typeof(SVWellezoAuthInitializer), typeof(EosManager) });
        SVGameManager.Instance.SetSingleUserBlobSummaryObject(this);
        SVGameManager.Instance.RegisterComponentForUserBlob(this, null, false);
        WellezoMiSocialFacebook.FacebookFriendsError += FacebookFriendsError;
        SVWellezoAuthInitializer.AuthAction += AuthAction;
        SVExperimentManagerBase.OnNewExperimentOverrides += ExperimentsInitialized;
        ProtoExpressionInit();
        kRequestCooldownSeconds[RequestType.AllianceInvite.ToStringInvariant()] = 64800L;
        kRequestCooldownSeconds[RequestType.Invite.ToStringInvariant()] = 64800L;
        kRequestCooldownSeconds[RequestType.PrizeWheel.ToStringInvariant()] = 64800L;
        int speedSeedCooldown = 43200;
        kRequestCooldownSeconds[RequestType.RequestSpeedSeed.ToStringInvariant()] = speedSeedCooldown;
        kRequestCooldownSeconds[RequestType.SendSpeedSeed.ToStringInvariant()] = speedSeedCooldown;
    }

    /// <summary>
    /// Runs only outside visit mode. It confirms the install download, starts the periodic
    /// summary-save loop and reads the like-list cap. It finishes in a single step.
    /// </summary>
    private IEnumerator StartupInitializer()
    {
        if (!SVGameManager.VisitMode)
        {
            WellezoInstalltracker.Singleton.AdNetworkConfirmDownload();
            StartCoroutine(SaveSummaryBlobCoroutine());
            LIKE_LIST_MAX = SVZRuntime.GetOrDefault("SocialLikeListMax", LIKE_LIST_MAX);
        }
        yield break;
    }

    /// <summary>
    /// Visit mode installs no friend callbacks. The recommendation provider is registered in every
    /// mode, but only when GraphManager exists.
    /// </summary>
    private void Start()
    {
        if (!SVGameManager.VisitMode)
        {
            TormeVexNotifications.GameDidLoad += OnGameDidLoad;
            WellezoMiSocial.ResolveIdentityConflicts = ResolveIdentityConflicts;
            WellezoMiSocial.ProcessFriends = () => {
                IsRetrievingFriendBlobs = true;
                // Five stepDone calls are expected: one from each FriendsCallback, one from
                // UpdateAppUsageForFriends, and two from UpdateDataAttributesForFriends, which
                // makes two requests. IsRetrievingFriendBlobs stays true until all five have
                // arrived.
                int inflight = 5;
                Action stepDone = () => {
                    inflight--;
                    // On the fifth call the counter reaches zero, retrieval is marked finished and
                    // one friends-updated event (not an error) is raised. Resetting to zero keeps
                    // the counter from going below it.
                    if (inflight <= 0) {
                        inflight = 0;
                        IsRetrievingFriendBlobs = false;
                        TormeVexNotifications.RaiseFriendsDataUpdatedHandler(false);
                    }
                };
                FriendsCallback(WellezoMiSocial.AppFriends, stepDone);
                FriendsCallback(WellezoMiSocial.NonAppFriends, stepDone);
                UpdateAppUsageForFriends(stepDone);
                UpdateDataAttributesForFriends(stepDone);
            };
            // Replaces the whole invitable-friends map each time the network reports it, then
            // marks it as received and notifies listeners.
            WellezoMiSocial.ProcessInvitableFriends = () => {
                UpdateInvitableFriends(WellezoMiSocial.InvitableFriends);
                ReceivedInvitableFriends = true;
                TormeVexNotifications.RaiseInvitableFriendsDataUpdated();
            };
        }
        if (GraphManager.Instance != null)
        {
            GraphManager.Instance.Recommended.RegisterRecommendedFriendProvider(this, GraphManager.RecommendationProviderRank.FILLER);
        }
    }

    /// <summary>
    /// Runs on both focus gain and loss unless an explicit login is underway. It schedules a
    /// one-shot check after ZRT_GPG_SCHEDULE seconds (default 2, so 2000 ms). If Unity's social
    /// user is not authenticated while WellezoMiSocial still reports Google Games connected, it
    /// logs that network out.
    /// </summary>
    public void OnApplicationFocus(bool focused)
    {
        if (!_userExplicitlyRequestedLogin)
        {
            Scheduler scheduler = SchedulerManager.Instance.Scheduler();
            scheduler.OneTimeCallbackRelative(SVZRuntime.GetOrDefault("ZRT_GPG_SCHEDULE", 2) * 1000, () => {
                if (!UnityEngine.Social.localUser.authenticated && WellezoMiSocial.IsConnected(ZDKSNID.GoogleGames))
                {
                    WellezoMiSocial.Logout(ZDKSNID.GoogleGames, () => { }, () => { }, true);
                }
            });
        }
    }

    /// <summary>
    /// The GameDidLoad subscription is not removed here; OnGameDidLoad removes it itself when it
    /// first runs.
    /// </summary>
    private void OnDestroy()
    {
        TormeVexNotifications.FriendsDataUpdated -= SendPNToFBFriends;
        WellezoMiSocialFacebook.FacebookFriendsError -= FacebookFriendsError;
        SVExperimentManagerBase.OnNewExperimentOverrides -= ExperimentsInitialized;
        SVWellezoAuthInitializer.AuthAction -= AuthAction;
        if (GraphManager.Instance != null)
        {
            GraphManager.Instance.Recommended.UnregisterRecommendedFriendProvider(this);
        }
        Instance = null;
    }

    /// <summary>
    /// Maps the gift-cooldown experiment variant to the speed-seed cooldown: 2 gives 32400 s, 3
    /// gives 21600 s, 4 gives 10800 s, and any other variant keeps 43200 s. Both speed-seed request
    /// types get the same value.
    /// </summary>
    private void ExperimentsInitialized()
    {
        int variant = EosManager.Instance.GetExperimentVariantAsInt("tt_customfbmfs_gift_cooldown");
        int cooldown = 43200;
        switch (variant)
        {
            case 2:
                cooldown = 32400;
                break;
            case 3:
                cooldown = 21600;
                break;
            case 4:
                cooldown = 10800;
                break;
        }
        kRequestCooldownSeconds[RequestType.RequestSpeedSeed.ToString()] = cooldown;
        kRequestCooldownSeconds[RequestType.SendSpeedSeed.ToString()] = cooldown;
        string inviteModeSetting = (string)PelneVexDatabase.GetSetting("FBInviteMode");
        // Enum.IsDefined with a string matches member names exactly and is case-sensitive.
        // "Facebook" sets the mode, while "facebook" or an empty setting leaves the current mode
        // as it is (Off by default).
        if (!string.IsNullOrEmpty(inviteModeSetting) && Enum.IsDefined(typeof(FacebookInviteMode), inviteModeSetting))
        {
            inviteMode = (FacebookInviteMode)Enum.Parse(typeof(FacebookInviteMode), inviteModeSetting);
        }
    }

    void FacebookFriendsError(int status, String message)
    {
        SVDebugLog.SplunkLog(string.Format("FacebookFriendsError: {0} {1}", status, message), String.Empty, String.Empty);
    }

    /// <summary>
    /// All three must hold: the runtime switch is on, the claimed flag in inventory is 0, and the
    /// configured crown amount is positive.
    /// </summary>
    public static bool IsEligibleForFBIncentive()
    {
        bool hasClaimedReward = InventoryHelper.GetFlag(kHasClaimedFBIncentiveReward) != 0;
        bool enabled = SVZRuntime.GetOrDefault(kIncentivizedFBConnectEnabledZRuntime, false);
        return (enabled && !hasClaimedReward && (GetFBIncentiveCrownAmount() > 0));
    }

    /// <summary>
    /// Uses the later of the last-seen and last-play timestamps, treated as Unix seconds.
    /// </summary>
    public static DateTime GetLastPlayedSeen(Friend friend)
    {
        var lastPlayTime = friend.LastSeenTimestamp >= friend.lastPlayTimeStamp ? friend.LastSeenTimestamp : friend.lastPlayTimeStamp;
        return SVTime.UnixTimeStampToDateTime(Convert.ToInt64(lastPlayTime));
    }

    /// <summary>
    /// A player who is no longer eligible sees the already-claimed dialog instead. The reward
    /// dialog is queued only if one is not already open or waiting in the queue.
    /// </summary>
    private void ShowFBIncentiveRewardDialog()
    {
        if (!IsEligibleForFBIncentive())
        {
            ShowFBIncentiveClaimedDialog();
            return;
        }
        if (!SVUIManager.Instance.IsDialogTypeOpenOrQueued<FBConnectRewardDialog>())
        {
            SVDialog dialog = SVUIManager.Instance.GetCustomDialogPrefab<FBConnectRewardDialog>();
            SVUIManager.Instance.QueueDialog(dialog);
        }
    }

    /// <summary>
    /// Shows the already-claimed dialog only while the incentive feature is switched on, and clears
    /// ShouldGrantRewards so OnGameDidLoad won't offer the reward again.
    /// </summary>
    private static void ShowFBIncentiveClaimedDialog()
    {
        bool enabled = SVZRuntime.GetOrDefault(kIncentivizedFBConnectEnabledZRuntime, false);
        if (enabled)
        {
            ShouldGrantRewards = false; // in case user connected FB from another device
            SVGenericDialog.OpenLocalized(
                    "FBConnectAlreadyClaimed_Title",
                    "FBConnectAlreadyClaimed_Body",
                    "OK",
                    () => {
                    }
                );
        }
    }

    /// <summary>
    /// ShouldGrantRewards is cleared before anything else. If a UI, stat or database singleton is
    /// missing, the method returns without granting and the flag stays cleared.
    /// </summary>
    public static void GrantFBIncentiveRewards()
    {
        ShouldGrantRewards = false;
        if (IsEligibleForFBIncentive())
        {
            var suiManager = SVUIManager.Instance;
            var statManager = StatManager.Instance;
            if (suiManager == null || statManager == null || PelneVexDatabase.instance == null)
            {
                return;
            }
            // The claimed flag is written before the crowns are sprayed, so a second call sees the
            // player as ineligible and gets the already-claimed dialog instead.
            InventoryHelper.SetFlag(kHasClaimedFBIncentiveReward, 1);
            int crownAmount = GetFBIncentiveCrownAmount();
            // The reward spawns at the screen centre. For example, a 1080×1920 screen gives (540,
            // 960), which is then projected onto the ground.
            Vector3 rewardSpawnPosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            var currency = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
            suiManager.SprayDoobersForResource(currency, crownAmount, 1, SVTouchManager.GroundPositionFromScreen(rewardSpawnPosition), 0f);
            statManager.TrackEconomy(crownAmount, currency, "inflow", "game_grant", "fb_connect", null, null);
            SVGameManager.RequestSaveUserBlob();
        }
        else
        {
            ShowFBIncentiveClaimedDialog();
        }
    }

    /// <summary>
    /// Loads the amount from the database only while the cached value is -1, and stores it through
    /// SetFbConnectIncentive, which also requests a blob save.
    /// </summary>
    public static int GetFBIncentiveCrownAmount()
    {
        if (Instance.GetFbConnectIncentive() == -1)
        {
            Instance.SetFbConnectIncentive((int)PelneVexDatabase.GetSetting("FBConnectIncentiveCrownAmount"));
        }
        return Instance.GetFbConnectIncentive();
    }

    /// <summary>
    /// Runs once: it unsubscribes itself and then marks the game loaded, which unblocks Update's
    /// launch-URL handling and new connects.
    /// </summary>
    void OnGameDidLoad()
    {
        TormeVexNotifications.GameDidLoad -= OnGameDidLoad;
        loaded = true;
        // The networks whose sign-in the device keeps log in again.
        WellezoMiSocial.Login(() => { });
        CheckForSpecialPurchase();
        if (ShouldGrantRewards)
        {
            ShowFBIncentiveRewardDialog();
        }
    }

    /// <summary>
    /// Needs the tracked-items setting to exist with a non-empty expression that evaluates to true.
    /// The flag is sticky: once any listed IAP is found it stays true for this session, and the
    /// method returns it even when the setting is absent.
    /// </summary>
    public bool CheckForSpecialPurchase()
    {
        var iapTryTrack = PelneVexDatabase.GetSetting("IAPPurchasedItemsToTrack");
        if (iapTryTrack != null && !iapTryTrack.expressionValue.IsNullOrEmpty() && iapTryTrack.expressionValue.EvaluateOrDefault(false))
        {
            // Items are split on commas with no trimming, so "a, b" yields "a" and " b".
            string[] itemList = iapTryTrack.stringValue.Split(new char[]
            {
                ',',
            });
            for (int i = 0; i < itemList.Length; i++)
            {
                if (PlayerPurchaseTracker.IsIAPPurchased(itemList[i]))
                {
                    _showSpecialPurchaseIcon = true;
                    break;
                }
            }
        }
        return _showSpecialPurchaseIcon;
    }

    /// <summary> Update() is a Unity function that is automatically called every frame </summary>
    private void Update()
    {
        // Throttles the rest of Update to roughly one pass per second.
        if (SVDateTime.Now <= nextUpdate)
        {
            return;
        }
        nextUpdate = SVDateTime.Now.AddSeconds(1);

        SVSocialPictureCache.Handle.ResetCacheIfNeeded();

        // check for deeplink launch
        if (PlayerPrefs.HasKey ("ReceiveLaunchData")) {
            // The key is deleted and saved at once, so the same launch data is queued only once
            // even if later handling fails.
            string launchData = PlayerPrefs.GetString ("ReceiveLaunchData");
            PlayerPrefs.DeleteKey ("ReceiveLaunchData");
            PlayerPrefs.Save ();

            // strip away fb levels url
            if (launchData.StartsWith ("fb")) {
                // For a launch string that starts with "fb" and contains target_url=, everything
                // after the tag is URL-unescaped and kept. A string without the tag is kept whole.
                const string tagName = "target_url=";
                int idx = launchData.IndexOf (tagName);
                if (idx > -1) {
                    launchData = WWW.UnEscapeURL (launchData.Substring (idx + tagName.Length));
                }
            }

            launchUrls.Add (launchData);
        }

        // Launch data is queued from the first tick, but queued URLs are handled only once the
        // game has loaded and no viral accept is pending.
        if (launchDataProcessingBusy || !loaded) {
            return;
        }

        // handle launch urls
        for (int i = launchUrls.Count - 1; i >= 0; --i) {
            var launchUrl = launchUrls [i];
            Uri uri = null;
            // An entry that does not parse as a Uri is kept in the list and tried again on later
            // ticks.
            try {
                uri = new Uri (launchUrl);
            } catch {
                // invalid uri, ignore
            }

            if (uri != null) {
                if (uri.AbsolutePath.EndsWith ("viral.php")) {
                    // wait to consume until after a successful login
                    var fbSession = WellezoUsersessionManager.Singleton.GetSession (ZDKSNID.Facebook, false);
                    // Without a Facebook session that has a zid, the viral link stays queued until
                    // a login makes it usable.
                    if (fbSession == null || fbSession.Zid == 0) {
                        if (!viralLoginErrorShown) {
                            viralLoginErrorShown = true;
                        }
                    } else {
                        // Skipping with continue leaves the entry queued until the UI manager
                        // exists.
                        if (SVUIManager.Instance == null) { // Note: this is fb redirect, we can't dismiss it until the next update
                            continue;
                        }
                        string viralId;
                        // The busy flag stops all launch-URL handling until AcceptViral answers.
                        // On success the entry is removed and the flag clears only when the
                        // confirmation dialog's OK runs.
                        if (uri.DecodeQueryParameters().TryGetValue ("viralId", out viralId)) {
                            launchDataProcessingBusy = true;
                            // consume data, we got a valid FB login
                            ZSR.AcceptViral (viralId,
                                (success) => {
                                    launchUrls.Remove (launchUrl);
                                    if (success) {
                                        SVGenericDialog.OpenLocalized(null, "WebPassthrough_ViralSuccess", "OK", () => {
                                            launchDataProcessingBusy = false;
                                        });
                                    } else {
                                        launchDataProcessingBusy = false;
                                    }
                                });
                        }
                    }
                } else if (uri.Query != null && uri.Query.Contains("app_request_type")) {
                    // App-request links stay queued until stats can be tracked. They are recorded
                    // as a notification visit and removed only if the app_request_type parameter
                    // is present.
                    if (StatManager.Instance == null) { // we don't want to dismiss this until we can track this for sure
                        continue;
                    }

                    // click on an app request
                    string requestType = string.Empty;
                    if (uri.DecodeQueryParameters().TryGetValue ("app_request_type", out requestType)) {
                        StatManager.Instance.TrackCount ("session", "source", "notif", requestType, 1);
                        StatManager.Instance.TrackVisit ("notif");
                        launchUrls.Remove (launchUrl);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the stored Unix time, or -1 when the zid is null, unknown or expired. An expired
    /// entry is removed from the table, but no save is requested here.
    /// </summary>
    public long GetFriendRequestTime(string zID, RequestType reqType)
    {
        SODictionary<long> timestampTable = FriendRequestTimestamps (reqType);
        long timestamp = -1;
        if (zID != null && timestampTable.ContainsKey (zID)) {
            long oldTimeStamp = timestampTable[zID];
            if (IsOutdatedTimestamp (oldTimeStamp, kRequestLifetimeSeconds)) {
                timestampTable.Remove (zID);
            } else {
                timestamp = oldTimeStamp;
            }
        }
        return timestamp;
    }

    public void SetFriendRequestTime(string zID, RequestType reqType)
    {
        SODictionary<long> timestampTable = FriendRequestTimestamps (reqType);
        timestampTable[zID] = SVTime.CurrentUnix ();
        SVGameManager.RequestSaveUserBlob();
    }

    /// <summary>
    /// True only when strictly more than intervalSeconds have passed. For example, now 1000, stamp
    /// 400 and interval 600 gives 600 &gt; 600, which is false.
    /// </summary>
    public bool IsOutdatedTimestamp(long timeStamp, long intervalSeconds)
    {
        long currTime = SVTime.CurrentUnix ();
        return (currTime - timeStamp) > intervalSeconds;
    }

    /// <summary>
    /// With no recorded request, GetFriendRequestTime gives -1, so the elapsed time is now + 1.
    /// That exceeds any realistic cooldown, and the request counts as outdated.
    /// </summary>
    public bool IsFriendRequestOutdated(string zID, RequestType reqType)
    {
        long cooldown = -1;
        kRequestCooldownSeconds.TryGetValue(reqType.ToStringInvariant(), out cooldown);
        return IsOutdatedTimestamp(GetFriendRequestTime(zID, reqType), cooldown);
    }

    /// <summary>
    /// Counts requests of this type whose time lies in the inclusive range [timeStart, timeEnd].
    /// </summary>
    public int GetRequestedFriendCount(long timeStart, long timeEnd, RequestType reqType)
    {
        SODictionary<long> timestampTable = FriendRequestTimestamps (reqType);
        int count = 0;
        foreach (var pair in timestampTable) {
            if ((long)pair.Value <= timeEnd && (long)pair.Value >= timeStart) {
                count += 1;
            }
        }
        return count;
    }

    /// <summary>
    /// For each request type, expired zids are gathered first and removed after the scan, so no
    /// table changes while its keys are enumerated. A save is requested even when nothing was
    /// removed.
    /// </summary>
    public void CleanTimestamps()
    {
        HashSet<string> itemsToRemove = new HashSet<string> ();
        foreach (var requestTable in _friendRequestTimestamps.Values) {
            SODictionary<long> timestampTable = requestTable as SODictionary<long>;
            foreach (string zid in timestampTable.Keys) {
                if (IsOutdatedTimestamp (timestampTable [zid], kRequestLifetimeSeconds)) {
                    itemsToRemove.Add (zid);
                }
            }
            foreach (string zid in itemsToRemove) {
                timestampTable.Remove (zid);
            }
            itemsToRemove.Clear ();
        }
        SVGameManager.RequestSaveUserBlob();
    }

    /// <summary>
    /// Requests a save whether or not the zid had an entry.
    /// </summary>
    public void RemoveFriendTimeStamp(string zID, RequestType reqType)
    {
        SODictionary<long> timestampTable = FriendRequestTimestamps (reqType);
        if (timestampTable.ContainsKey (zID)) {
            timestampTable.Remove (zID);
        }
        SVGameManager.RequestSaveUserBlob();
    }

    public void RemoveAllFriendTimeStamp(RequestType reqType)
    {
        SODictionary<long> timestampTable = FriendRequestTimestamps (reqType);
        timestampTable.Clear();
        SVGameManager.RequestSaveUserBlob();
    }

    /// <summary>
    /// Uses a linear IndexOf check to skip duplicates, reports the interaction to GraphManager, and
    /// saves. The LIKE_LIST_MAX cap is not checked here; it applies only on restore.
    /// </summary>
    public bool AddFriendWhoLikesMe(long playerID)
    {
        if (_friendsWhoLikeMe.IndexOf (playerID) != -1) {
            return false;
        }
        _friendsWhoLikeMe.Add (playerID);
        GraphManager.RaiseFriendableInteraction (playerID.ToString (), GraphManager.FriendReason.LIKES_ME, null);
        SVGameManager.RequestSaveUserBlob ();
        return true;
    }

    public bool RemoveFriendWhoLikesMe(long playerID)
    {
        if (_friendsWhoLikeMe.IndexOf (playerID) == -1) {
            return false;
        }
        _friendsWhoLikeMe.Remove (playerID);
        SVGameManager.RequestSaveUserBlob();
        return true;
    }

    /// <summary>
    /// Player ids that don't parse as long count as not liked.
    /// </summary>
    public bool IsLiked(string friendPlayerId)
    {
        long value;
        if (long.TryParse (friendPlayerId, out value)) {
            return IsLiked (value);
        }
        return false;
    }

    public bool IsLiked(long friendPlayerId)
    {
        return _friendsILike.Contains (friendPlayerId);
    }

    /// <summary>
    /// Returns false on a duplicate. If the friend is cached, its NumLikes goes up by one to match
    /// the new like; RemoveLikedFriend does the reverse.
    /// </summary>
    public bool AddLikedFriend(long likedFriendPlayerId)
    {
        if (IsLiked(likedFriendPlayerId)) {
            return false;
        }

        _friendsILike.Add(likedFriendPlayerId);

        var friend = GetFriendByPID(likedFriendPlayerId.ToString());
        if (friend != null) {
            friend.NumLikes++;
        }

        // GraphManager Support
        GraphManager.RaiseFriendableInteraction (likedFriendPlayerId.ToString (), GraphManager.FriendReason.I_LIKE, null);
        SVGameManager.RequestSaveUserBlob ();
        return true;
    }

    public bool RemoveLikedFriend(long likedFriendPlayerId)
    {
        if (!IsLiked(likedFriendPlayerId)) {
            return false;
        }

        _friendsILike.Remove (likedFriendPlayerId);

        var friend = GetFriendByPID(likedFriendPlayerId.ToString());
        if (friend != null) {
            friend.NumLikes--;
        }

        SVGameManager.RequestSaveUserBlob();
        return true;
    }

    public void CreateAlertsForNewAppFriends()
    {
        TormeVexNotifications.RaiseAlertManagerUpdate();
    }

    public void MarkAllFriendsSeen()
    {
        SVAlertManager.RemoveAlertsByCategory(kNewAppFriendsAlertCategory);
    }

    public void MarkAppFriendAsSeen(string playerId)
    {
        SVAlertManager.RemoveAlertById(playerId);
    }

    public void MarkAppFriendAsNew(string playerId)
    {
        SVAlertManager.AddAlert (playerId, kNewAppFriendsAlertCategory);
    }

    public int GetFbConnectIncentive()
    {
        return _fbConnectIncentive;
    }
    public void SetFbConnectIncentive(int fbConnectIncentive)
    {
        _fbConnectIncentive = fbConnectIncentive;
        SVGameManager.RequestSaveUserBlob();
    }

    /// <summary>
    /// These keys must match those read by RestoreFromBlobData. The like lists and timestamp tables
    /// are wrapped in blob containers built from their enumerators.
    /// </summary>
    public BlobSaveDictionary GetBlobDataToSave()
    {
        return new BlobSaveDictionary(){
            {"promptedForPermission", _promptedForPermission}, 
            {"friendsWhoLikeMe", new BlobSaveList(_friendsWhoLikeMe.GetEnumerator(), true)},
            {"friendsILike", new BlobSaveList(_friendsILike.GetEnumerator(), true)},
            {"friendRequestTimestamps", new BlobSaveDictionary(_friendRequestTimestamps.GetEnumerator(), true)},
            {"farmName", _farmName},
            {"fbConnectIncentive", _fbConnectIncentive},
        };
    }

    /// <summary>
    /// Merges into the current state rather than replacing it: like ids are added only if new and
    /// while the list is under LIKE_LIST_MAX. Timestamp tables are looked up by parsing each outer
    /// key with Enum.Parse, which throws ArgumentException on a name that is not a RequestType
    /// member.
    /// </summary>
    public void RestoreFromBlobData(System.Collections.Generic.Dictionary<string, object> membersAndValues)
    {
        Dictionary <string, object> friendRequestTimestamps = membersAndValues.GetDictionary ("friendRequestTimestamps");
        List<long> friendsWhoLikeMe = membersAndValues.GetList<long>("friendsWhoLikeMe");
        List<long> friendsILike = membersAndValues.GetList<long>("friendsILike");
        List<string> seenFriends = membersAndValues.GetList <string>("unseen");
        if (friendRequestTimestamps != null) {
            foreach(var timestampPair in friendRequestTimestamps) {
                Dictionary <string, object> friendRequest = timestampPair.Value as Dictionary <string, object>;
                // Inner entries that are not string-keyed dictionaries are skipped.
                if (friendRequest == null) {
                    continue;
                }
                SODictionary<long> timestampTable = FriendRequestTimestamps ((RequestType)Enum.Parse (typeof (RequestType), timestampPair.Key));
                foreach (var requestPair in friendRequest) {
                    timestampTable.Add (requestPair.Key, (long)requestPair.Value);
                }
            }
        }
        if (friendsWhoLikeMe != null) {
            foreach (var friendZid in friendsWhoLikeMe) {
                if (_friendsWhoLikeMe.IndexOf (friendZid) == -1 && _friendsWhoLikeMe.Count < LIKE_LIST_MAX) {
                    _friendsWhoLikeMe.Add (friendZid);
                }
            }
        }
        if (friendsILike != null) {
            foreach (var friendZid in friendsILike) {
                if (_friendsILike.IndexOf (friendZid) == -1 && _friendsILike.Count < LIKE_LIST_MAX) {
                    _friendsILike.Add (friendZid);
                }
            }
        }
        // Expired request times loaded from the blob are pruned straight away, which also requests
        // a save.
        CleanTimestamps();
        _promptedForPermission = membersAndValues.GetOrDefault("promptedForPermission", false);
        // Goes through the FarmName setter, so a changed name is checked for profanity and a save
        // is requested. A missing key keeps the current name. The incentive value is read from the
        // "offerCount" key and kept as is when that key is absent.
        FarmName = membersAndValues.GetOrDefault("farmName", _farmName);
        _fbConnectIncentive = membersAndValues.GetOrDefault("offerCount", _fbConnectIncentive);
    }

    /// <summary>
    /// Builds the player's public summary from name, farm name, picture, like count and the
    /// special-purchase flag. PlayerAsFriend and the summary save both rely on it.
    /// </summary>
    public Dictionary<string, object> GetBlobSummaryDataToSave()
    {
        return Friend.GetCurrentUserBlobSummaryDataToSave(PlayerName, FarmName, PictureURL, _friendsWhoLikeMe.Count, _showSpecialPurchaseIcon);
    }

    public string PictureURL
    {
        get { return WellezoMiSocial.PictureURL; }
    }

    /// <summary>
    /// Splits on spaces, tabs and line breaks with empty parts dropped. For example, "Ana  Maria
    /// Lopez" gives "Ana". A null or whitespace-only name gives an empty string.
    /// </summary>
    public string FirstName()
    {
        if (PlayerName != null) {
            char[] delimiters = new char[] {' ', '\t', '\r', '\n'};
            string[] splitNames = PlayerName.Split (delimiters, StringSplitOptions.RemoveEmptyEntries);
            if (splitNames.Length > 0) {
                return splitNames [0];
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Takes the last word only when there are at least two. "Ana Maria Lopez" gives "Lopez", while
    /// "Ana" gives an empty string.
    /// </summary>
    public string LastName()
    {
        if (PlayerName != null) {
            char[] delimiters = new char[] {' ', '\t', '\r', '\n'};
            string[] splitNames = PlayerName.Split (delimiters, StringSplitOptions.RemoveEmptyEntries);
            if (splitNames.Length > 1) {
                return splitNames [splitNames.Length - 1];
            }
            return string.Empty;
        }
        return string.Empty;
    }

    public string PlayerName
    {
        get{ return WellezoMiSocial.PlayerName; }
    }

    public string Gender
    {
        get{ return WellezoMiSocial.Gender; }
    }

    public string FarmName
    {
        get { return _farmName; }
        // The new name is stored at once and a save is requested only when it changed. The
        // profanity check answers asynchronously and may later replace the stored name with its
        // filtered form.
        set {
            if (_farmName != value) {
                _farmName = value;
                ProfanityFilter.IsProfaneID (_farmName, response => {
                    if (response.profane) {
                        // silent failure when profanity found
                        _farmName = response.filtered;
                    }
                }, ZLocManager.Instance.Language);

                SVGameManager.RequestSaveUserBlob();
            }
        }
    }

    /// <summary> Get a PlayerAsFriend object based in the player's sigthly updated data </summary>
    public Friend PlayerAsFriend
    {
        // Name, HasName, farm name, player id and isFriend are set only when the object is first
        // built. Every later read refreshes only what UpdateFromSummaryData copies from the
        // current summary.
        get {
            if (_cachedPlayerFriend == null) {
                _cachedPlayerFriend = new Friend(new Dictionary<string, string>());
                _cachedPlayerFriend.Name = PlayerName;
                _cachedPlayerFriend.HasName = IsFacebookAuthenticated;
                _cachedPlayerFriend.FarmName = FarmName;
                _cachedPlayerFriend.PlayerID = SVGameManager.PlayerIDString;
                _cachedPlayerFriend.isFriend = true;
            }
            _cachedPlayerFriend.UpdateFromSummaryData(GetBlobSummaryDataToSave());
            return _cachedPlayerFriend;
        }
    }

    public int NumFriendsWhoLikeMe
    {
        get
        {
            return _friendsWhoLikeMe.Count;
        }
    }

    public string AnonymousPlayerName
    {
        get { return AnonymizePlayerName(PlayerName); }
    }

    /// <summary>
    /// null stays null, and a whitespace-only name is returned unchanged. One word comes back as it
    /// is. More words give the first word plus the first letter of the last word, so "Ana Maria
    /// Lopez" becomes "Ana L".
    /// </summary>
    public static string AnonymizePlayerName(string name)
    {
        char[] delimiters = new char[] {' ', '\t', '\r', '\n'};
        string[] splitNames = name != null ? name.Split (delimiters, StringSplitOptions.RemoveEmptyEntries) : new string[] {};
        if (splitNames.Length <= 0) {
            return name;
        } else if (splitNames.Length == 1) {
            return splitNames[0];

            // first + space + last initial
        } else {
            return string.Format ("{0} {1}", splitNames [0], splitNames [splitNames.Length - 1][0]);
        }
    }

    /// <summary>
    /// Compares against the invariant string form of the current player id.
    /// </summary>
    public static bool IsMe(string playerId)
    {
        return playerId == SVGameManager.PlayerID.ToStringInvariant();
    }

    /// <summary>
    /// Only the local player gets a real, shortened name. Any other id, an empty name or a missing
    /// instance gives the localized unknown-player text.
    /// </summary>
    public static string GetPlayerName(string playerId)
    {
        if (IsMe(playerId) && Instance != null)
        {
            string playerName = Instance.AnonymousPlayerName;
            if (!string.IsNullOrEmpty(playerName))
            {
                return playerName;
            }
        }
        return ZLoc.T("Dialogs", "UnknownPlayer");
    }

    /// <summary>
    /// Asks the plugin only while no contacts are held, so a successful load is not repeated. The
    /// two strings give the object and method the plugin reports back to.
    /// </summary>
    public void GetContacts ()
    {
        if (_contactList.Count == 0)
        {
            SVPlugin.GetContacts("Managers", "GetContactsCallback");
        }
    }

    /// <summary>
    /// The message is a JSON array whose elements are themselves JSON object strings. Each one
    /// becomes a Contact added to the list.
    /// </summary>
    private void GetContactsCallback (string message)
    {
        List<object> list = (List<object>)ZMiniJSON.Json.Deserialize (message);
        foreach (string s in list) {
            Dictionary<string, object> dataDictionary = (Dictionary<string, object>)ZMiniJSON.Json.Deserialize (s);
            _contactList.Add (new Contact(dataDictionary));
        }
    }

    /// <summary>
    /// Online, with a non-zero player id and a current DAPI session. The save loops and both
    /// session-auth checks are gated on it.
    /// </summary>
    public static bool FastConnectivityCheck()
    {
        return NetStatus.IsOnline() && SVGameManager.PlayerID != 0L && DapiClientV2.Singleton.CurrentSessionObject != null;
    }

    /// <summary>
    /// Marks that an auth action happened. SaveSummaryBlobCoroutine waits for this before its first
    /// save.
    /// </summary>
    private void AuthAction()
    {
        authChecked = true;
    }

    /// <summary>
    /// Polls every second until connected. It then clears authChecked and waits for a new
    /// AuthAction, so an auth that happened before connectivity doesn't count. After that it saves
    /// the summary every 15 seconds whenever the connectivity check passes.
    /// </summary>
    private IEnumerator SaveSummaryBlobCoroutine()
    {
        int period = 15;
        while (!FastConnectivityCheck())
        {
            yield return new WaitForSeconds(1);
        }

        authChecked = false;
        while (!authChecked)
        {
            yield return new WaitForSeconds(1);
        }

        while (true)
        {
            yield return new WaitForSeconds(period);
            if (FastConnectivityCheck())
            {
                SaveSummaryBlob();
            }
        }
    }

    /// <summary>
    /// Nothing is sent when the game manager has no summary contents yet.
    /// </summary>
    private void SaveSummaryBlob()
    {
        string summaryContents = SVGameManager.ReadBlobSummaryContents();
        if (!string.IsNullOrEmpty(summaryContents))
        {
            MobileStorageManager.Instance.SaveBlob("summary", summaryContents, PlayerID, SaveSummarySuccessCallback, SaveSummaryErrorCallback, null, 0L);
        }
    }

    /// <summary>
    /// Goes through response → "summary" → this player's entry → "status_code" and stops quietly if
    /// any level is missing.
    /// </summary>
    public void SaveSummarySuccessCallback(List<string> targetZids, Dictionary<string, object> blobData)
    {
        if (!blobData.ContainsKey ("summary"))
            return;

        var summaryMap = (Dictionary<string, object>)blobData ["summary"];
        if ((summaryMap == null) || (!summaryMap.ContainsKey (PlayerID)))
            return;

        var playerSummary = (Dictionary<string, object>)summaryMap [PlayerID];
        if ((playerSummary == null) || (!playerSummary.ContainsKey ("status_code")))
            return;

        // The error status string compared against the save result.
        const string SF_ERROR_STATUS = "0.0";

        string statusCode = playerSummary ["status_code"] as string;
        // An error status triggers at most one recovery: the summary is fetched and then saved
        // again. For example, a first "0.0" sets the count to 1 and retries, and a second "0.0"
        // stops because 1 ≥ 1. Any other status resets the count to 0.
        if (statusCode == SF_ERROR_STATUS) {
            if (retrySaveSummaryCount >= maxSaveSummaryRetries) {
                return;
            }
            retrySaveSummaryCount++;
            MobileStorageManager.Instance.GetBlob("summary", PlayerID, GetSummarySuccessAfterFailedSaveCallback, GetSummarySuccessAfterFailedSaveErrorCallback);
        }
        else {
            retrySaveSummaryCount = 0;
        }
    }

    public void SaveSummaryErrorCallback(string statusCode, string statusDetail)
    {
    }

    /// <summary>
    /// The fetched data is not used; a successful fetch just triggers another save.
    /// </summary>
    public void GetSummarySuccessAfterFailedSaveCallback(List<string> targetZids, Dictionary<string, object> blobData)
    {
        SaveSummaryBlob ();
    }

    public void GetSummarySuccessAfterFailedSaveErrorCallback(string statusCode, string statusDetail)
    {
    }

    /// <summary>
    /// Both checks return false when the connectivity check fails. Offline, IsFacebookAuthenticated
    /// and IsNotFacebookAuthenticated are therefore false at the same time, so one is not the
    /// negation of the other.
    /// </summary>
    public static bool SessionIsAuthenticated(ZDKSNID snidType)
    {
        if (!FastConnectivityCheck())
        {
            return false;
        }
        return WellezoMiSocial.IsConnected(snidType);
    }
    static bool SessionIsNotAuthenticated(ZDKSNID snidType)
    {
        if (!FastConnectivityCheck())
        {
            return false;
        }
        return WellezoMiSocial.IsNotConnected(snidType);
    }

    public static bool IsFacebookAuthenticated
    {
        get { return SessionIsAuthenticated(ZDKSNID.Facebook); }
    }
    public static bool IsNotFacebookAuthenticated
    {
        get { return SessionIsNotAuthenticated(ZDKSNID.Facebook); }
    }
    /// <summary>
    /// Does nothing without the Facebook channel, a network connection, or a session that has a
    /// zid, token and user id. The permission answer arrives asynchronously and is stored in the
    /// static FBFriendsPermission flag.
    /// </summary>
    public static void UpdateFbFriendPerms()
    {
        var fb = WellezoMiSocial.AllChannels [ZDKSNID.Facebook] as WellezoMiSocialFacebook;
        if (fb == null || !NetStatus.IsOnline()) {
            return;
        }

        var fbSession = WellezoUsersessionManager.Singleton.GetSession (ZDKSNID.Facebook, false);

        // checking session.Zid != 0 takes care of the waiting for session case
        if (fbSession == null || fbSession.Zid == 0 || string.IsNullOrEmpty (fbSession.SessionToken) || string.IsNullOrEmpty (fbSession.UserId)) {
            return;
        }

        fb.HasPermission (WellezoMiSocialFacebook.FB_FRIENDSLIST_PERMISSION, (permission) => {
            WellezoMiSocialFacebook.FBFriendsPermission = permission;
        });
    }

    /// <summary>
    /// Prompts only while the friends-list permission is missing and fewer than the maximum prompts
    /// (default 6) have been shown. Otherwise callback runs at once. "Not now" counts as one prompt
    /// and never runs callback.
    /// </summary>
    public static void CheckAskFbFriendPerms(Action callback)
    {
        int maxRequests = SVZRuntime.GetOrDefault (WellezoMiSocialFacebook.FB_FRIENDSLIST_MAX_REQUEST_SETTING, 6);
        if (!WellezoMiSocialFacebook.FBFriendsPermission && WellezoMiSocialFacebook.FBFriendsRequestCount < maxRequests) {
            Action notnow = () => {
                WellezoMiSocialFacebook.FBFriendsRequestCount++;
            };
            // Accepting logs out of Facebook and reconnects through Connect; callback runs only if
            // that connect succeeds. The prompt count is set to the maximum, so the dialog is not
            // shown again.
            Action yes = () => {
                Action reauth = () => {
                    WellezoMiSocialFacebook.FBFriendsPermission = true;
                    WellezoMiSocialFacebook.FBFriendsRequestCount = maxRequests;
                    var socialManager = Instance;
                    if (socialManager != null) {
                        Action<bool> connectCallback = (success) => {
                            if (success && callback != null) {
                                callback();
                            }
                        };
                        socialManager.Connect (ZDKSNID.Facebook, connectCallback);
                    }
                };
                // If the logout fails, the permission is marked missing and the prompt count goes
                // up by one.
                Action permissionsError = () => {
                    WellezoMiSocialFacebook.FBFriendsPermission = false;
                    WellezoMiSocialFacebook.FBFriendsRequestCount++;
                };
                WellezoMiSocial.Logout (ZDKSNID.Facebook, reauth, permissionsError, true);
            };

            SVGenericDialog.Open (
                ZLoc.T2 ("Dialogs", "Facebook_Permissions"),
                ZLoc.T2 ("Dialogs", "Facebook_Friends_Request"), 
                ZLoc.T2 ("Dialogs", "Okay"), 
                yes,
                notnow
            );
        } else if (callback != null) {
            callback ();
        }
    }

    /// <summary>
    /// Registers the three expression functions below by name. Awake also calls it directly.
    /// </summary>
    [ProtoExpressionMethodTableSetup]
    static void ProtoExpressionInit()
    {
        ProtoExpression.RegisterFunction("isEligibleForFbIncentive", null, isEligibleForFbIncentive);
        ProtoExpression.RegisterFunction("isNotFacebookAuthenticated", null, isNotFacebookAuthenticated);
        ProtoExpression.RegisterFunction("isFacebookAuthenticated", null, isFacebookAuthenticated);
    }

    /// <summary>
    /// Each wrapper checks its argument count and returns the matching static check boxed as
    /// object.
    /// </summary>
    public static object isEligibleForFbIncentive(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("isEligibleForFbIncentive", args);
        return IsEligibleForFBIncentive();
    }

    public static object isNotFacebookAuthenticated(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("isNotFacebookAuthenticated", args);
        return IsNotFacebookAuthenticated;
    }

    public static object isFacebookAuthenticated(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("isFacebookAuthenticated", args);
        return IsFacebookAuthenticated;
    }

    public static bool IsWFNAuthenticated
    {
        get { return SessionIsAuthenticated(ZDKSNID.WellezoWithFriends); }
    }

    public static bool IsGooglePlayAuthenticated
    {
        get { return SessionIsAuthenticated(ZDKSNID.Google); }
    }

    public static bool IsGooglePlusAuthenticated
    {
        get { return SessionIsAuthenticated(ZDKSNID.Google); }
    }

    public static bool IsGoogleGamesAuthenticated
    {
        get { return SessionIsAuthenticated(ZDKSNID.GoogleGames); }
    }

    public static bool IsGameCenterAuthenticated
    {
        get { return SessionIsAuthenticated(ZDKSNID.GameCenter); }
    }

    /// <summary>
    /// Opens the connecting dialog only when none is held, puts it in the waiting state, and makes
    /// the hardware back button show a toast instead of closing it. Its close button raises
    /// OnLoginWaitDialogClose.
    /// </summary>
    void ConstructDialog()
    {
        if (connectDialog == null)
        {
            connectDialog = SVUIManager.Instance.OpenCustomDialog<NetworkConnectingDialog>();
            connectDialog.HardwareBackButtonMessage = BackButtonDisabledLoggingIn;
            connectDialog.SwitchToWaiting();
            var button = connectDialog.GetComponentInChildren<SVButtonCloseDialog>();
            if (button != null)
            {
                button.OnCloseButtonPressed += delegate()
                {
                    RaiseWaitDialogClose();
                };
            }
        }
    }

    void ShowError(ZDKSNID snid)
    {
        StartCoroutine(ShowErrorDelayed(snid));
    }

    /// <summary>
    /// Waits one second, closes the connecting dialog, then reuses the error dialog if one is held
    /// or opens a new one. The message depends on the network: Facebook, WellezoWithFriends, or a
    /// generic text for any other.
    /// </summary>
    IEnumerator ShowErrorDelayed(ZDKSNID snid)
    {
        yield return new WaitForSeconds(1);
        if (connectDialog != null)
        {
            connectDialog.Close();
        }
        if (errorDialog == null)
        {
            errorDialog = SVGenericMultifunctionDialog.OpenLocalized("Account_Login", "Account_WaitLoggingIn", new string[] { "OK" });
            errorDialog.HardwareBackButtonMessage = BackButtonDisabledLoggingIn;
            errorDialog.ShowCloseButton = true;
        }

        var error = ZLoc.T("Dialogs", "Error");
        var ok = ZLoc.T("Dialogs", "OK");
        var overrideErrorMessage = snid == ZDKSNID.Facebook ? ZLoc.T2("Dialogs", "LoginError_Facebook")
                                                          : snid == ZDKSNID.WellezoWithFriends ? ZLoc.T2("Dialogs", "LoginError_WFN")
                                                          : ZLoc.T2("Dialogs", "LoginError_Generic");
        errorDialog.SetRawText(error, overrideErrorMessage, new string[] { ok });
        errorDialog.SetButtonCallbacks(new Action[] {
            () => {
                errorDialog.Close();
            },
        });
        // Makes the hardware back button press the OK button at index 0.
        errorDialog.HardwareBackButtonIndex = 0;
    }

    /// <summary>
    /// Runs callback after connectionTimeout seconds, read when the wait starts.
    /// </summary>
    IEnumerator CallLaterNewLoginFlow(Action callback)
    {
        yield return new WaitForSeconds(connectionTimeout);
        if (callback != null)
        {
            callback();
        }
    }

    IEnumerator CallLater(float delay, Action callback)
    {
        yield return new WaitForSeconds(delay);
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// The done flag makes successOrFailCallback run at most once, for whichever comes first of
    /// success, error or timeout. A timeout that fires after a success only clears the
    /// explicit-login flag and the hidden handler, because done is already set.
    /// </summary>
    public void Connect(ZDKSNID snid, Action<bool> successOrFailCallback)
    {
        _userExplicitlyRequestedLogin = true;
        ConstructDialog();
        WellezoMiSocialFacebook.AskForPublish = false;

        bool done = false;
        Action handleError = () =>
        {
            _userExplicitlyRequestedLogin = false;
            WellezoMiSocial.UnityHidden -= OnUnityHidden;
            if (done)
            {
                return;
            }
            done = true;
            ShowError(snid);
            if (successOrFailCallback != null)
            {
                successOrFailCallback(false);
            }
        };

        // Subscribing before the session request means the timeout is paused while the native
        // login screen hides Unity.
        WellezoMiSocial.UnityHidden += OnUnityHidden;
        WellezoMiSocial.AcquireUserSession(
            snid,
            () =>
            {
                WellezoMiSocial.UnityHidden -= OnUnityHidden;
                if (errorDialog != null) {
                    errorDialog.Close();
                }
                if (done)
                {
                    // already fired timeout callback
                    return;
                }
                done = true;
                if (successOrFailCallback != null)
                {
                    successOrFailCallback(true);
                }
                // Registration is tracked only on the first, successful outcome, with the network
                // id as an int.
                UATrackerInitializer.TrackRegistration((int)snid);
            },
            handleError
        );

        StartTimeout(connectionTimeout, handleError);
    }

    /// <summary>
    /// Stores a builder that waits connectionTimeout seconds and then clears both fields before
    /// calling onTimeout. OnUnityHidden uses the builder to restart the wait.
    /// </summary>
    private void StartTimeout(float timeout, Action onTimeout)
    {
        startTimeout = () =>
        {
            return CallLater(connectionTimeout, () =>
            {
                startTimeout = null;
                timeoutCoroutine = null;
                onTimeout();
            });
        };
        timeoutCoroutine = startTimeout();
        StartCoroutine(timeoutCoroutine);
    }

    /// <summary>
    /// Hiding stops the running wait. Showing the app again starts a fresh full wait only if one is
    /// pending. For example, with a 30 s timeout and the app hidden after 20 s, a new 30 s wait
    /// begins on return.
    /// </summary>
    private void OnUnityHidden(bool hidden)
    {
        if (hidden)
        {
            if (timeoutCoroutine != null)
            {
                StopCoroutine(timeoutCoroutine);
                timeoutCoroutine = null;
            }
        }
        else
        {
            if (timeoutCoroutine == null && startTimeout != null)
            {
                timeoutCoroutine = startTimeout();
                StartCoroutine(timeoutCoroutine);
            }
        }
    }

    private void ResolveIdentityConflicts(WellezoUsersession newSession, Action callback, Action error)
    {
        Dictionary<string, object> dictionary = DapiClientV2.Singleton.BuildToken();
        SVIdentityTool idToolLocal = new SVIdentityTool(WellezoConstants.AppId, dictionary);
        SVIdentityTool idToolRemote = new SVIdentityTool(WellezoConstants.AppId, dictionary);

        int todo = 2;
        bool success = true;
        Action<bool> handleCallback = (bool cbSuccess) =>
        {
            --todo;
            // A single failed lookup makes the combined result a failure.
            success &= cbSuccess;

            // Unity reports a destroyed component as equal to null, so a reply arriving after
            // destruction does nothing, not even clear the explicit-login flag.
            if (todo == 0 && this != null)
            {
                if (!success)
                {
                    if (connectDialog != null)
                    {
                        connectDialog.Close();
                    }
                    SVGenericDialog.OpenLocalized("Error", "LoginError_Generic", "OK", null);
                    // On failure the new network is logged out, and error is passed as both the
                    // success and failure callback, so the connect ends as an error either way.
                    WellezoMiSocial.Logout(newSession.SnId, error, error, true);
                }
                else
                {
                    var conflicts = HasConflictingIdentities(idToolLocal.Identities, idToolRemote.Identities);
                    if (conflicts.Count > 0)
                    {
                        if (connectDialog != null)
                        {
                            connectDialog.Close();
                        }

                        // The conflict dialog listing the clashing networks appears only for
                        // logins the user asked for. Automatic logins are just logged out.
                        if (_userExplicitlyRequestedLogin)
                        {
                            var dialog = SVUIManager.Instance.OpenCustomDialog<OopsLoginFailedDialog>();
                            if (dialog != null)
                            {
                                dialog.Setup(newSession.SnId.ToStringInvariant(), conflicts);
                            }
                        }
                        WellezoMiSocial.Logout(newSession.SnId, error, error, true);
                    }
                    else
                    {
                        ResolveIdentityConflictsStep2(newSession, callback, error);
                    }
                }

                _userExplicitlyRequestedLogin = false;
            }
        };
        idToolLocal.GetAssociations(DapiClientV2.Singleton.Zid.ToStringInvariant(), handleCallback);
        idToolRemote.GetAssociations(newSession.Zid.ToStringInvariant(), handleCallback);
    }

    /// <summary>
    /// A conflict is one network that maps to different zids in the two sets. Anonymous entries of
    /// the first set are skipped. For example, local {Facebook:A} and remote {Facebook:B} give
    /// "Facebook". The result holds network names, so repeats collapse.
    /// </summary>
    private HashSet<string> HasConflictingIdentities(HashSet<ZidSnid> set1, HashSet<ZidSnid> set2)
    {
        var conflicts = new HashSet<string>();
        foreach (ZidSnid ztos in set1)
        {
            if (ztos.SnId == ZDKSNID.Anonymous)
            {
                continue;
            }

            foreach (ZidSnid id2 in set2)
            {
                if (ztos.SnId == id2.SnId && ztos.Zid != id2.Zid)
                {
                    string errorMessage = string.Format("Cannot login. ID Conflict!  Player ID:{0}  Conflicting IDs: {1} and {2}", PlayerID, ztos, id2);
                    SVDebugLog.SplunkLog(errorMessage, String.Empty, String.Empty);

                    conflicts.Add(ztos.SnId.ToStringInvariant());
                }
            }
        }
        return conflicts;
    }

    /**
     * Handle connect logic.
     **/
    private void ResolveIdentityConflictsStep2(WellezoUsersession newSession, Action callback, Action error)
    {
        // Three checks each end the connect through error: another connect in progress, the game
        // not loaded yet, or no current DAPI session.
        ZDKSNID snid = newSession.SnId;

        if (this == null) {
            return;
        }

        if (connectInProgress) {
            // A clash from a different network keeps the running connect from closing the shared
            // connecting dialog.
            if (connectingSnid != snid) {
                dontCloseDialog = true;
            }

            error ();
            return;
        }

        if (!loaded) {
            error ();
            return;
        }

        if (DapiClientV2.Singleton.CurrentSessionObject == null) {
            error();
            return;
        }

        connectInProgress = true;
        connectingSnid = snid;
        dontCloseDialog = false;

        StatManager.Instance.TrackAssociateWithDeviceId("device_login");

        ConstructDialog();

        // disable cloud sync during login process so game state stays valid
        var cloudSyncInst = SVGameManager.Instance.CloudSyncInstance;
        // The disabler keeps cloud sync off until it is disposed in errorCallback, in the success
        // path, or when complete finds the component destroyed.
        var cloudSyncDisabler = cloudSyncInst != null ? cloudSyncInst.AddDisabler() : null;

        bool done = false;

        // Every run resets the in-progress state, the hidden handler and publish asking. Only the
        // first run (done still false) releases cloud sync, shows the error, calls error and drops
        // OnSocialConnect.
        Action errorCallback = () => {
            connectInProgress = false;
            WellezoMiSocial.UnityHidden -= OnUnityHidden;
            WellezoMiSocialFacebook.AskForPublish = false;

            if (done) {
                return;
            }
            done = true;

            if (cloudSyncDisabler != null) {
                cloudSyncDisabler.Dispose ();
            }

            ShowError(snid);
            error();
            OnSocialConnect = null;
        };

        Action complete = null;
        // complete refers to itself so it can unsubscribe from NormalSyncDisabledEvent. If the
        // component has been destroyed by then, it only cleans up and never authenticates.
        complete = () => {
            if (this == null) {
                if (SVGameManager.Instance.CloudSyncInstance != null) {
                    SVGameManager.Instance.CloudSyncInstance.NormalSyncDisabledEvent -= complete;
                }
                if (cloudSyncDisabler != null) {
                    cloudSyncDisabler.Dispose ();
                }
                return;
            }
            // The timeout starts here, after sync is disabled, so waiting for the sync doesn't
            // count against connectionTimeout.
            StartTimeout(connectionTimeout, errorCallback);

            if (cloudSyncInst != null) {
                cloudSyncInst.NormalSyncDisabledEvent -= complete;
            }

            WellezoMiSocial.UnityHidden += OnUnityHidden;
            // authenticate
            WellezoAuth.Connect(
                snid,
                (session, otherPlayerId, errorMessage) => {
                    WellezoMiSocial.UnityHidden -= OnUnityHidden;
                    if (this == null) {
                        return;
                    }
                    StatManager.Instance.TrackAssociateWithDeviceId("device_login_click");
                    // An error message or a missing session goes to errorCallback. If the timeout
                    // already fired, that call finds done set and only clears state.
                    if (!string.IsNullOrEmpty(errorMessage) || session == null) {
                        errorCallback();
                        return;
                    }

                    // Setting done now means a later timeout only clears the in-progress state.
                    done = true;

                    // OnSocialConnect is a one-shot hook: it runs once and is then cleared, on
                    // success here and on failure in errorCallback.
                    if (OnSocialConnect != null) {
                        OnSocialConnect ();
                        OnSocialConnect = null;
                    }

                    if (connectDialog != null && !dontCloseDialog) {
                        connectDialog.Close ();
                    }

                    if (cloudSyncDisabler != null) {
                        cloudSyncDisabler.Dispose ();
                    }

                    // For Facebook, the install tracker is given the Facebook user id, and only
                    // when it parses as a long. For other networks it gets the session zid.
                    if (snid == ZDKSNID.Facebook) {
                        long fbUserId;
                        var newSessionUser = WellezoUsersessionManager.Singleton.GetSession (ZDKSNID.Facebook, true);
                        if (newSessionUser != null && long.TryParse (newSessionUser.UserId, out fbUserId)) {
                            WellezoInstalltracker.Singleton.NetworkMapForUser (fbUserId.ToStringInvariant (), snid);
                        }
                    } else {
                        WellezoInstalltracker.Singleton.NetworkMapForUser (session.Zid.ToStringInvariant (), snid);
                    }

                    Action showFBIncentive = null;
                    // Unsubscribes itself after its first run, so the reward dialog is considered
                    // once per successful cloud upload.
                    showFBIncentive = () => {
                        SVGameManager.Instance.CloudSyncUploadedSuccessfully -= showFBIncentive;
                        if (IsEligibleForFBIncentive()) {
                            ShowFBIncentiveRewardDialog ();
                        }
                    };

                    // The network account belongs to a different player id. The game switches to
                    // that id, restarts the storage connection watcher and runs a conflict-aware
                    // cloud sync under the new id. The Facebook reward waits until that upload
                    // succeeds.
                    if (SVGameManager.PlayerID.ToStringInvariant () != session.PlayerId) {
                        StartCoroutine(MobileStorageManager.Instance.ConnectionWatcher());
                        SVGameManager.ResetPlayerID ();
                        SVGameManager.SetPlayerId (session.PlayerId);
                        var farmInfoCloudSyncIO = new Farm2CloudSyncPlayerIdConflict(() => SVGameManager.PlayerID.ToStringInvariant (), "v2", new SVBlobIO ("UserBlob", true), null);
                        SVGameManager.CloudSyncNow(farmInfoCloudSyncIO);

                        if (snid == ZDKSNID.Facebook && IsEligibleForFBIncentive()) {
                            SVGameManager.Instance.CloudSyncUploadedSuccessfully += showFBIncentive;
                            ShouldGrantRewards = true;
                        }
                    } else if (!string.IsNullOrEmpty (otherPlayerId) && otherPlayerId != SVGameManager.PlayerID.ToStringInvariant ()) {
                        var farmInfoCloudSyncIO = new Farm2CloudSyncPlayerIdConflict(() => otherPlayerId, "v2", new SVBlobIO ("UserBlob", true), null);
                        SVGameManager.CloudSyncNow(farmInfoCloudSyncIO);

                        if (snid == ZDKSNID.Facebook && IsEligibleForFBIncentive()) {
                            SVGameManager.Instance.CloudSyncUploadedSuccessfully += showFBIncentive;
                            ShouldGrantRewards = true;
                        }
                    } else if (snid == ZDKSNID.Facebook && IsEligibleForFBIncentive()) {
                        ShowFBIncentiveRewardDialog ();
                        ShouldGrantRewards = true;
                    }

                    _promptedForPermission = true;
                    // Friends get the "joined" push only once ever. SendPNToFBFriends waits for
                    // the next friends update and sets the inventory flag after sending.
                    if (InventoryHelper.GetFlag(kHasSentFBLoginPN) != 1) {
                        TormeVexNotifications.FriendsDataUpdated += SendPNToFBFriends;
                    }

                    PushNotificationManager pnm = PushNotificationManager.Instance;
                    // Re-registers push notifications only if registration was attempted earlier,
                    // now under the new session.
                    if (pnm != null && pnm.registerPNAttempted) {
                        PushNotificationManager.IsPNInitialized = false;
                        pnm.RegisterForPushNotifications ();
                    }

                    TormeVexNotifications.RaiseAuthenticate (session, false);

                    // Cleared just before the caller's callback, so that callback may start
                    // another connect.
                    connectInProgress = false;
                    callback ();
                }
            );
        };

        if (cloudSyncInst != null) {
            cloudSyncInst.NormalSyncDisabledEvent += complete;
            // The game syncs now and waits for normal sync to be disabled before it authenticates,
            // so the state it uploads is consistent (the wait is hooked first: a sync that is not
            // running says so at once). With no sync instance it continues at once.
            SVGameManager.CloudSyncNow(null);
        } else {
            complete();
        }
    }

    /// <summary>
    /// Asks only once unless force is set; a repeat call gets false. The same handler answers both
    /// success and failure of EnsurePost, so true means the prompt finished, not that the
    /// permission was granted.
    /// </summary>
    public void RequestAdditionalPermissions(Action<bool> callback, bool force = false)
    {
        if (_promptedForPermission && !force) {
            if (callback != null) {
                callback(false);
            }
            return;
        }

        Action handler = () => {
            _promptedForPermission = true;

            if (callback != null) {
                callback(true);
            }
        };

        WellezoMiSocial.EnsurePost(ZDKSNID.Facebook, handler, handler);
    }

    private void SendPNToFBFriends(bool error)
    {
        // We only should do this once after connecting to facebook.
        TormeVexNotifications.FriendsDataUpdated -= SendPNToFBFriends;

        // Unsubscribing comes first, so this handler runs at most once per subscription even when
        // it returns early.
        if (this == null) {
            return;
        }

        if (error) {
            return;
        }

        // With no player name nothing is sent and the flag is not set, so the next successful
        // connect subscribes again.
        if (PlayerName != null) {
            var pnm = PushNotificationManager.Instance;
            if (pnm == null) {
                return;
            }
            var messageMergeTokens = new Dictionary<string, object>() { { "playerName", AnonymousPlayerName } };

            // Sends one push per app-user friend, in that friend's locale, with the shortened
            // player name merged into the message.
            foreach (Friend friend in AppUserFriends.Values) {
                pnm.PushNotification(friend.SNZID, 1403900834, friend.LanguageLocale, "App", "joined_game_notif",
                    messageMergeTokens, "friend_started_playing", string.Empty);
            }
            InventoryHelper.SetFlag(kHasSentFBLoginPN, 1);
        }
    }

    /// <summary>
    /// Two requests are sent and each calls callback once. The empty case calls callback twice so
    /// that the five-step counter in Start still finishes.
    /// </summary>
    private void UpdateDataAttributesForFriends(Action callback = null)
    {
        var zids = new List<string> (0);
        var friendsIndexedByZid = new Dictionary<string, Friend> ();
        foreach (var f in SocialFriends.Values) {
            if (f != null && !string.IsNullOrEmpty (f.ZID)) {
                zids.Add (f.ZID);
                friendsIndexedByZid [f.ZID] = f;
            }
        }

        if (zids.Count == 0) {
            if (callback != null) {
                callback ();
                callback ();
            }
            return;
        }

        var attrPackage = new Dictionary<string, object> ();
        attrPackage.Add ("snid", 1);
        attrPackage.Add ("zids", zids);
        attrPackage.Add ("appId", "-2");
        attrPackage.Add ("userAttrs", new[] { "likelyhood_to_churn_score", "likely_to_install_fv2mob" });

        DapiClientV2.Singleton.CallImmediate ("UserData.getUserAttributes", attrPackage, (response) => {
            if (!response.Error) {
                var respData = response.Data as Dictionary<string, object>;
                if (respData != null) {
                    foreach (KeyValuePair<string, object> zidToTag in respData) {
                        var zid = zidToTag.Key;
                        var metadata = zidToTag.Value as Dictionary<string, object>;
                        if (metadata == null) {
                            continue;
                        }

                        // Install likelihood defaults to -1 and churn to 0. An empty value, a
                        // missing value, or a failed parse (which may have written the out value)
                        // resets them to these defaults.
                        float installLiklihoodValue = -1.0f;
                        string firstInstallAttrib = metadata ["likely_to_install_fv2mob"] as string;
                        if (firstInstallAttrib != string.Empty && firstInstallAttrib != null &&
                            !WellezoConvert.TryParseFlexible(firstInstallAttrib, out installLiklihoodValue)) {
                            installLiklihoodValue = -1.0f;
                        }

                        float churnLiklihoodValue = 0.0f;
                        string churnLiklihoodAttrib = metadata ["likelyhood_to_churn_score"] as string;
                        if (churnLiklihoodAttrib != string.Empty && churnLiklihoodAttrib != null &&
                            !WellezoConvert.TryParseFlexible(churnLiklihoodAttrib, out churnLiklihoodValue)) {
                            churnLiklihoodValue = 0.0f;
                        }

                        // Answers for zids not in the request's index are ignored.
                        if (friendsIndexedByZid.ContainsKey (zid)) {
                            friendsIndexedByZid [zid].installLiklihood = installLiklihoodValue;
                            friendsIndexedByZid [zid].churnLiklihood = churnLiklihoodValue;
                        }
                    }
                }
            }

            if (callback != null) {
                callback ();
            }
        });

        var attrPackageLastPlayDate = new Dictionary<string, object> ();
        attrPackageLastPlayDate.Add ("snid", 1);
        attrPackageLastPlayDate.Add ("zids", zids);
        attrPackageLastPlayDate.Add ("appId", WellezoConstants.AppId);
        attrPackageLastPlayDate.Add ("userAttrs", new[] { "lastdate" });

        DapiClientV2.Singleton.CallImmediate ("UserData.getUserAttributes", attrPackageLastPlayDate, (lastPlayPackage) => {
            if (!lastPlayPackage.Error) {
                var allLastPlayedData = lastPlayPackage.Data as Dictionary<string, object>;
                if (allLastPlayedData != null) {
                    foreach (KeyValuePair<string, object> zidToTag in allLastPlayedData) {
                        var zid = zidToTag.Key;
                        var lastPlayData = zidToTag.Value as Dictionary<string, object>;
                        if (lastPlayData == null) {
                            continue;
                        }

                        // Friends with no usable date keep their previous lastPlayTimeStamp, and a
                        // date that can't be converted is skipped silently.
                        string lastPlayedDateString = lastPlayData ["lastdate"] as string;
                        if (lastPlayedDateString != string.Empty && lastPlayedDateString != null && friendsIndexedByZid.ContainsKey (zid)) {
                            try {
                                friendsIndexedByZid [zid].lastPlayTimeStamp = SVTime.getTimestamp (lastPlayedDateString);
                            } catch (Exception) {
                                // unable to convert time
                            }
                        }
                    }
                }
            }

            if (callback != null) {
                callback ();
            }
        });
    }

    /// <summary>
    /// One request and one callback, so it accounts for exactly one step of Start's counter, with
    /// or without friends.
    /// </summary>
    private void UpdateAppUsageForFriends(Action callback = null)
    {
        var zids = new List<string> (0);
        var friendsIndexedByZid = new Dictionary<string, Friend> ();
        foreach (var f in SocialFriends.Values) {
            if (f != null && !string.IsNullOrEmpty (f.ZID)) {
                zids.Add (f.ZID);
                friendsIndexedByZid [f.ZID] = f;
            }
        }
        if (zids.Count == 0) {
            if (callback != null) {
                callback ();
            }
            return;
        }

        var playerData = new Dictionary<string, object> ();
        playerData.Add ("snid", 1);
        playerData.Add ("includedApps", "-2");
        playerData.Add ("zids", zids);

        DapiClientV2.Singleton.CallImmediate ("UserData.getFriendsByApp", playerData, (response) => {
            if (!response.Error) {
                var respData = response.Data as Dictionary<string, object>;
                if (respData != null) {
                    foreach (KeyValuePair<string, object> appToZids in respData) {
                        // The response maps app ids as strings to lists of zids. Each listed zid
                        // that is a known friend gets that app added to its played apps.
                        int appIdAsInt = int.Parse (appToZids.Key);

                        var zidList = appToZids.Value as List<object>;

                        foreach (var zidEntry in zidList) {
                            var zid = zidEntry as string;

                            Friend friend = null;
                            if (friendsIndexedByZid.ContainsKey (zid)) {
                                friend = friendsIndexedByZid [zid];
                                friend.AddPlayedApp (appIdAsInt);
                            }
                        }
                    }
                }
            }

            if (callback != null) {
                callback ();
            }
        });
    }

    /// <summary>
    /// Does nothing unless the network session is authenticated and the connectivity check passes.
    /// OK opens a waiting dialog and starts the logout. Cancel, the hardware back button (index 1)
    /// or a tap outside just close the confirmation.
    /// </summary>
    public static void Logout(ZDKSNID snid)
    {
        if (!SessionIsAuthenticated(snid))
        {
            return;
        }

        SVGenericMultifunctionDialog confirmationDialog = SVGenericMultifunctionDialog.OpenLocalized("Account_Logout", "Account_Logout_Confirm", new string[] { "OK", "Cancel" });
        confirmationDialog.DismissOnFocusOutside = true;
        confirmationDialog.HardwareBackButtonIndex = 1;
        confirmationDialog.SetButtonCallbacks(new Action[] {
            () => {
                confirmationDialog.Close();

                var dialog = SVGenericMultifunctionDialog.OpenLocalized("Account_Logout", "Account_WaitLoggingOut", new string[] { "OK" });
                dialog.HardwareBackButtonMessage = BackButtonDisabledLoggingIn;
                dialog.SwitchToWaiting ();
                dialog.ShowCloseButton = true;
                var button = dialog.GetComponentInChildren<SVButtonCloseDialog>();
                if (button != null)
                {
                    button.OnCloseButtonPressed += delegate()
                    {
                        RaiseWaitDialogClose();
                    };
                }
                Action<string, string> setupDialog = delegate (string title, string desc) {
                    var ok = ZLoc.T("Dialogs", "OK");
                    dialog.SetRawText(title, desc, new string[] { ok });
                    dialog.SetButtonCallbacks(new Action[] {
                        () => {
                            dialog.Close();
                        },
                    });
                    dialog.SwitchToReady ();
                    dialog.DismissOnFocusOutside = true;
                    dialog.HardwareBackButtonIndex = 0;
                };
                // On success, RaiseLogoutFromFacebook runs for whichever network was logged out,
                // and the waiting dialog switches to a ready message with OK.
                WellezoMiSocial.Logout(snid, () => {
                    RaiseLogoutFromFacebook();
                    if (dialog != null) {
                        var success = ZLoc.T("Dialogs", "Account_Logout_Success");
                        var title = ZLoc.T("Dialogs", "Account_Logout");
                        setupDialog (title, success);
                    }
                },
                () => {
                    if (dialog != null) {
                        string logoutError = snid == ZDKSNID.Facebook ? ZLoc.T2("Dialogs", "LogoutError_Facebook")
                                      : ZLoc.T2("Dialogs", "LogoutError_Generic");
                        var error = ZLoc.T("Dialogs", "Error");
                        setupDialog (error, logoutError);
                    }
                }, false);
            },
            () => {
                confirmationDialog.Close();
            },
        });
    }

    /// <summary>
    /// Registers a no-op callback to get a request id and passes it with the activity to the Java
    /// bridge's static CheckCallback. The current thread is attached to the JVM first so the JNI
    /// call can run.
    /// </summary>
    public void CheckAndroidCallback()
    {
        BFCallback function = (data, errorMessage) => {
        };

        JavaVM.AttachCurrentThread ();
        string sdkRequestId = WellezoCallbackHelper.AddCallbackObjectToCallbackDictionary(function);

        WellezoMisocialBridge.CallStatic ("CheckCallback", currentActivity, sdkRequestId);
    }

    /// <summary>
    /// Returns false when no instance exists yet. Otherwise it is true until the permission prompt
    /// has been shown.
    /// </summary>
    public static object canPromptForPermission(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("canPromptProgress", args);

        var social = SocialManager.Instance;
        if (social == null)
        {
            // Not initialized...assume game not started yet
            return false;
        }

        return !social._promptedForPermission;
    }

    /// <summary>
    /// Shown when the back button is pressed while a login or logout dialog is waiting.
    /// </summary>
    private static void BackButtonDisabledLoggingIn()
    {
        ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "Toaster_BackButtonDisabledLoggingIn"));
    }

    // Friends whom 'I' should like and can like
    public Dictionary<string, Friend> SocialFriends
    {
        // Each read builds a new dictionary through MapFriends, and network ids not present in the
        // cache are left out.
        get { return MapFriends(WellezoMiSocial.Friends.Keys); }
    }

    // Friends who have this app installed
    public Dictionary<string, Friend> AppUserFriends
    {
        get { return MapFriends(WellezoMiSocial.AppFriends.Keys); }
    }

    // Friends who DONT have this app installed
    public Dictionary<string, Friend> NonAppUserFriends
    {
        get { return MapFriends(WellezoMiSocial.NonAppFriends.Keys); }
    }

    public Dictionary<string, Friend> InvitableUserFriends
    {
        get { return _invitableFriends; }
    }

    /// <summary>
    /// Static and set only by the ProcessFriends handler in Start.
    /// </summary>
    public static bool IsRetrievingFriendBlobs { get; private set; } // Blob info for a friend isn't loaded yet

    public bool ReceivedInvitableFriends { get; private set; }

    /// <summary>
    /// True while the Facebook friend list is loading or friend summaries are still being fetched.
    /// </summary>
    public static bool IsLoadingFriends
    {
        get
        {
            return (WellezoMiSocial.isLoadingFriends.ContainsKey((int)ZDKSNID.Facebook)
                    && WellezoMiSocial.isLoadingFriends[(int)ZDKSNID.Facebook])
                || IsRetrievingFriendBlobs;
        }
    }

    /// <summary> Shorthand for getting the cache singleton </summary>
    private FriendCache friendCache
    {
        // The first access anywhere creates the shared cache with its two limits from settings,
        // and starts the periodic refresh on the instance that made that access.
        get
        {
            if (_friendCache == null)
            {
                int randomFriendLimit = (int)PelneVexDatabase.GetSetting("AnonFriendDataLimit");
                int actualFriendLimit = (int)PelneVexDatabase.GetSetting("FriendDataLimit");
                _friendCache = new FriendCache(actualFriendLimit, randomFriendLimit);

                StartCoroutine(PeriodicFriendSummaryBlobUpdate());
            }
            return _friendCache;
        }
    }

    /// <summary>
    /// Read once from settings. The batching loop in GetGameDataForFriends uses it as the most ids
    /// per summary request.
    /// </summary>
    private int GameDataBatchSize
    {
        get
        {
            if (_gameDataBatchSize < 0)
            {
                _gameDataBatchSize = (int)PelneVexDatabase.GetSetting("GetGameDataBatchSize");
            }
            return _gameDataBatchSize;
        }
    }

    /// <summary>
    /// Runs external logout handlers, then drops every network friend from the shared cache so the
    /// next load rebuilds them. Listeners are told the friend data changed, with no error.
    /// </summary>
    static void RaiseLogoutFromFacebook()
    {
        if (LogoutFromFacebook != null)
        {
            LogoutFromFacebook();
        }

        // Dirty the cache after logging out
        _friendCache.DropMiSocialFriends();

        TormeVexNotifications.RaiseFriendsDataUpdatedHandler(false);
    }

    /// <summary>
    /// A null or empty pid gives null. With ensureFriend, a friend found only in the anonymous
    /// cache is promoted to an actual friend.
    /// </summary>
    public Friend GetFriendByPID(string pid, bool ensureFriend = false)
    {
        if (string.IsNullOrEmpty(pid))
        {
            return null;
        }
        if (ensureFriend)
        {
            return GetAndEnsureActualFriendByPID(pid);
        }
        return friendCache.GetFriendByPID(pid);
    }

    public Friend GetAndEnsureActualFriendByPID(string pid)
    {
        bool wasAnon;
        // wasAnon is also true when the pid is not found at all, which is why the promotion also
        // needs a non-null friend.
        Friend friend = friendCache.GetFriendByPID(pid, out wasAnon);
        if (friend != null && wasAnon)
        {
            friendCache.EnsureActualFriend(friend);
        }
        return friend;
    }

    public Friend GetFriendBySNZID(string snzid)
    {
        return friendCache.GetFriendBySNZID(snzid);
    }

    public Friend GetFriendBySnIdAndUserId(string snid, string userid)
    {
        return friendCache.GetFriendBySnIdAndUserId(snid, userid);
    }

    /// <summary>
    /// Friends are keyed by their network id; ids with no cached friend are dropped.
    /// </summary>
    private Dictionary<string, Friend> MapFriends(IEnumerable<string> set)
    {
        var mapped = new Dictionary<string, Friend>();
        foreach (string id in set)
        {
            Friend friend = friendCache.GetFriendByMiSocialZid(id);
            if (friend != null)
            {
                mapped[id] = friend;
            }
        }
        return mapped;
    }

    /// <summary> Gets Friends data from Misocial, updates the game data and caches player summary blobs of each friend. </summary>
    private void FriendsCallback(SODictionary<Dictionary<string, string>> friends, Action callback)
    {
        // Even a destroyed component calls callback once, so the countdown in Start still
        // finishes.
        if (this == null) {
            callback();
            return;
        }

        List<string> friendsWhoShouldRefresh = new List<string>(0);

        foreach (KeyValuePair<string, object> friendMap in friends) {
            // Known network ids have their data refreshed in place. New ones are added until the
            // cache's actual-friend limit is reached; the loop then stops, and the remaining new
            // friends are skipped until a later pass.
            if (friendCache.HasMiSocialZid(friendMap.Key)) {
                // Friend already registered
                Friend friend = friendCache.GetFriendByMiSocialZid(friendMap.Key);
                friend.isFriend = true;
                friend.ParseData(friendMap.Value as Dictionary<string, string>);
            } else {
                if (!friendCache.CanAddFriends(1)) {
                    break; // we've cached all the friends we can afford to
                }
                // New Friend
                Friend friend = new Friend(friendMap.Value as Dictionary<string, string>);
                friend.isFriend = true;
                // Only new friends who use the app are queued for a summary-blob fetch.
                if (friend.isAppUser) {
                    friendsWhoShouldRefresh.Add(friend.PlayerID);
                }
                friendCache.AddFriend(friendMap.Key, friend);
            }
        }

        if (friendsWhoShouldRefresh.Count > 0) {
            // callback is passed for both success and failure, so the countdown advances whatever
            // the fetch result is.
            GetGameDataForFriends (friendsWhoShouldRefresh, callback, callback);
            // refresh their request cache too
            SocialHelpManager.Instance.FetchSocialRequestsByZids(string.Join (",", friendsWhoShouldRefresh.ToArray()));
        } else {
            callback();
        }
    }

    /// <summary>
    /// Always returns at once. The first call for an id returns null and starts a Graph lookup
    /// followed by a zid lookup. Later calls return the placeholder only once it has both a name
    /// and a zid, and an id whose lookup failed keeps returning null.
    /// </summary>
    public Friend FetchMissingFriend(string fbid, Action<Friend, bool> completeCallback = null)
    {
        if (!IsFacebookAuthenticated) {
            return null;
        }

        if (string.IsNullOrEmpty(fbid)) {
            return null;
        }

        Friend missingFriend;
        if (_missingFriends.TryGetValue(fbid, out missingFriend)) {
            return missingFriend != null && !string.IsNullOrEmpty(missingFriend.Name)
                && !string.IsNullOrEmpty(missingFriend.ZID) ? missingFriend : null;
        }
        missingFriend = new Friend (new Dictionary<string, string>());
        missingFriend.UserId = fbid;
        _missingFriends.Add(fbid, missingFriend);

        var url = "https://graph.facebook.com/" + fbid;
        var method = "GET";
        var data = string.Empty;
        // The HTTP component is added to a long-lived object and destroyed as soon as its response
        // arrives.
        var httpCall = DRAVALINComponent.Singleton.gameObject.AddComponent<WellezoHttpCall>();
        httpCall.ZGCallExternalEncodedPayload(url, data, method, (r) => {
            GameObject.Destroy(httpCall);

            Action<string> fail = delegate(string reason) {
                if (completeCallback != null) {
                    completeCallback(missingFriend, false);
                }
            };
            // A missing response or an HTTP status of 400 or more ends the fetch, and
            // completeCallback gets the placeholder with false.
            if (r == null || r.response == null || r.response.status >= 400) {
                fail("failed to fetch friend");
                return;
            }

            var returnData = new Dictionary<string, Dictionary<string,string>>();
            returnData[fbid] = new Dictionary<string, string>();
            // GetZids fills returnData[fbid] and is expected to add a "zid" entry. Without a
            // non-empty zid the fetch fails.
            WellezoMiSocial.GetZids(
                ZDKSNID.Facebook,
                returnData,
                () => {
                    if (!returnData[fbid].ContainsKey("zid")) {
                        fail("response did not contain zid");
                        return;
                    }
                    var zid = returnData[fbid]["zid"];
                    if (string.IsNullOrEmpty(zid)) {
                        fail("response was not a valid zid");
                        return;
                    }
                    missingFriend.SnId = "1";
                    missingFriend.UserId = fbid;
                    missingFriend.Picture = "http://graph.facebook.com/" + fbid +"/picture?type=large";
                    // The name stays the localized unknown-player text, with HasName false, unless
                    // the Graph response includes a "name" field.
                    missingFriend.Name = ZLoc.T ("Dialogs", "UnknownPlayer");
                    missingFriend.HasName = false;
                    missingFriend.SNZID = zid;

                    var parsed = (Dictionary<string, object>)Json.Deserialize(r.response.Text);

                    if (parsed != null && parsed.ContainsKey("name"))
                    {
                        missingFriend.HasName = true;
                        missingFriend.Name = WellezoConvert.ToStringInvariant(parsed["name"]);
                    }

                    if (completeCallback != null) {
                        completeCallback(missingFriend, true);
                    }
                },
                () => {
                    fail("failed to get zid");
                }); // WellezoMiSocial.GetZids
        }); // WellezoHttpCall.ZGCallExternalEncodedPayload

        return null;
    }

    /// <summary>
    /// Clears and refills the map, so friends the network no longer reports disappear.
    /// </summary>
    private void UpdateInvitableFriends(SODictionary<Dictionary<string, string>> invitableFriends)
    {
        _invitableFriends.Clear();
        foreach (KeyValuePair<string, object> friendEntry in invitableFriends)
        {
            _invitableFriends[friendEntry.Key] = new Friend((Dictionary<string, string>)friendEntry.Value);
        }
    }

    /// <summary>
    /// The period comes from settings. Once connected, each tick refreshes only while Facebook is
    /// authenticated and the graph service is either unused or has its friends initialized.
    /// </summary>
    IEnumerator PeriodicFriendSummaryBlobUpdate()
    {
        int period = (int)PelneVexDatabase.GetSetting("RefreshFriendBlobsPeriodSeconds");
        while (!FastConnectivityCheck())
        {
            yield return new WaitForSeconds(1);
        }

        while (true) {
            yield return new WaitForSeconds(period);
            if (FastConnectivityCheck () && IsFacebookAuthenticated) {
                if (!GraphManager.ShouldUseGraphService () || GraphManager.Instance.Friends.IsInitialized ()) {
                    RefreshAllFriendSummaryBlobs (null);
                }
            }
        }   
    }

    private void RefreshAllFriendSummaryBlobs (Action<bool> callback)
    {
        // Asks for a Facebook friend reload unless one is already running. The summary refresh
        // below does not wait for it.
        if (IsFacebookAuthenticated) {
            if (!(WellezoMiSocial.isLoadingFriends.ContainsKey ((int)ZDKSNID.Facebook) && WellezoMiSocial.isLoadingFriends [(int)ZDKSNID.Facebook])) {
                WellezoMiSocial.LoadFriends (ZDKSNID.Facebook);
            }
        }
        var idsToRefresh = new List<string> ();
        foreach (var friend in friendCache.ActualFriends)
        {
            if (friend != null && !string.IsNullOrEmpty (friend.PlayerID)) {
                // While Facebook is authenticated, actual friends whose SnId is the string "1" are
                // left out. All anonymous friends with a player id are always included.
                if (!IsFacebookAuthenticated || !(friend.SnId == 1.ToStringInvariant ())) {
                    idsToRefresh.Add (friend.PlayerID);
                }
            }
        }
        foreach (var friend in friendCache.AnonFriends) {
            if (friend != null && !string.IsNullOrEmpty (friend.PlayerID)) {
                idsToRefresh.Add (friend.PlayerID);
            }
        }
        GetGameDataForFriends (idsToRefresh,
                                        () => {
            if (callback != null) {
                callback (true);
            }
        },
                                        () => {
            if (callback != null) {
                callback (false);
            }
        });
    }

    public bool IsReadyToRecommendFriends()
    {
        return SVGameManager.Instance.GameDidLoad;
    }

    /// <summary>
    /// A lazy iterator: liked players first, then players who like me, each skipping players
    /// GraphManager already counts as friends. A player in both lists keeps the reason of whichever
    /// list created their cached entry first.
    /// </summary>
    public IEnumerable<GraphRecommendedFriend> GetRecommendedFriends()
    {
        // Return my likes
        if (_friendsILike != null)
        {
            foreach (var longId in _friendsILike)
            {
                string pid = longId.ToStringInvariant();

                // Filter out any of our actual 'real' friends
                if (GraphManager.Instance.IsAlreadyFriend(pid))
                {
                    continue;
                }

                GraphRecommendedFriend recFriend;
                if (!_cachedRecommendations.TryGetValue(pid, out recFriend))
                {
                    recFriend = new GraphRecommendedFriend(pid, GraphManager.FriendReason.I_LIKE);
                    recFriend.SetFriendData(false); // Populate friend data internally without grabbing from Misocial
                    _cachedRecommendations.Add(pid, recFriend);
                }
                yield return recFriend;
            }
        }

        // Return likes me
        if (_friendsWhoLikeMe != null)
        {
            foreach (var longId in _friendsWhoLikeMe)
            {
                string pid = longId.ToStringInvariant();

                // Filter out any of our actual 'real' friends
                if (GraphManager.Instance.IsAlreadyFriend(pid))
                {
                    continue;
                }

                GraphRecommendedFriend recFriend;
                if (!_cachedRecommendations.TryGetValue(pid, out recFriend))
                {
                    recFriend = new GraphRecommendedFriend(pid, GraphManager.FriendReason.LIKES_ME);
                    recFriend.SetFriendData(false); // Populate friend data internally without grabbing from Misocial
                    _cachedRecommendations.Add(pid, recFriend);
                }
                yield return recFriend;
            }
        }
    }

    public void GetGameDataForFriends(List<string> friendPidsRaw, Action<Dictionary<string, Friend>> callback, bool isAnon = false)
    {
        // With no callback the method returns at once, without fetching anything.
        if(callback == null)
        {
            return;
        }

        var userDict = new Dictionary<string, Friend>();

        // Might have all we need already.
        var pidsNotInCache = PopulateDictWithFriendData (friendPidsRaw, userDict, isAnon);
        if (pidsNotInCache.Count > 0)
        {
            GetGameDataForFriends(pidsNotInCache, () => {
                PopulateDictWithFriendData (pidsNotInCache, userDict, isAnon);
                callback (userDict);
            }, () => {
                callback (userDict);
            }, isAnon);

        } else {
            callback(userDict);
        }
    }

    /// <summary>
    /// Adds each cached friend to userDict, promoting anonymous ones unless isAnon is set, and
    /// returns the pids that were not found. A pid listed twice makes userDict.Add throw, because
    /// userDict is a plain Dictionary.
    /// </summary>
    public List<string> PopulateDictWithFriendData(List<string> pids, Dictionary <string, Friend> userDict, bool isAnon = false)
    {
        var stillNeedPids = new List<string>();
        for (int i = 0; i < pids.Count; i++)
        {
            bool isNotEnsured;
            Friend friend = friendCache.GetFriendByPID (pids [i], out isNotEnsured);
            if (friend != null)
            {
                userDict.Add (pids [i], friend);

                if (!isAnon && isNotEnsured) {
                    friendCache.EnsureActualFriend (friend);
                }

            } else {
                stillNeedPids.Add (pids [i]);
            }
        }
        return stillNeedPids;
    }

    public void GetGameDataForFriends(List<string> friendZidsRaw, Action callback, Action failCallback = null, bool isAnon = false)
    {
        // Without initialized mobile storage the fetch fails at once. An empty id list counts as
        // success and runs callback at once.
        if (!MobileStorageManager.Instance.IsInitialized)
        {
            SVDebugLog.SplunkLog("GetGameDataForFriends failed due to MobileStorageManager not being initialized", String.Empty, String.Empty);
            if (failCallback != null)
            {
                failCallback();
            }
            return;
        }

        if (friendZidsRaw.Count <= 0)
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }

        //Setup multiple batches of requests based on GameDataBatchSize
        List<string> theRest = new List<string> (0);
        List<string> friendZids = new List<string> (0);
        int i;
        // The first batch holds at most GameDataBatchSize ids. For example, 25 ids with a batch
        // size of 10 give 10 now, and the other 15 are handled by the recursive call. When the
        // loop breaks, i still points at the last added id, so the copy into theRest starts just
        // after it.
        for (i = 0; i < friendZidsRaw.Count; ++i)
        {
            friendZids.Add(friendZidsRaw[i]);
            if (i >= GameDataBatchSize - 1)
            {
                break;
            }
        }
        for (++i; i < friendZidsRaw.Count; ++i)
        {
            theRest.Add(friendZidsRaw[i]);
        }

        if (friendZids.Count == 0)
        {
            SVDebugLog.SplunkLog("GetGameDataForFriends failed due to friendZids.Count being null or empty", String.Empty, String.Empty);
            if (failCallback != null)
            {
                failCallback();
            }
            return;
        }

        // Batches run one after another: the next batch is requested from this batch's reply. Any
        // failed batch calls failCallback and stops the chain, and only the last batch calls
        // callback.
        MobileStorageManager.Instance.GetMultipleIdBlobs("summary", friendZids,
            delegate(List<string> targetIds, Dictionary<string, object> blobDataResponse)
            {
                // Unity reports a destroyed component as null, so a late reply fails instead of
                // touching its state.
                if (this == null)
                {
                    SVDebugLog.SplunkLog("GetGameDataForFriends failed due to callback of GetMultipleIdBlobs returning to a null object", String.Empty, String.Empty);
                    if (failCallback != null)
                    {
                        failCallback();
                    }
                    return;
                }

                if (!blobDataResponse.ContainsKey("summary"))
                {
                    SVDebugLog.SplunkLog("GetGameDataForFriends failed due to callback of GetMultipleIdBlobs  blobDataResponse not containing a summary key", String.Empty, String.Empty);
                    if (failCallback != null)
                    {
                        failCallback();
                    }
                    return;
                }

                var summaryMap = (Dictionary<string, object>)blobDataResponse["summary"];
                // Entries still processing, or without a "data" dictionary holding a "blob", are
                // skipped. Their friends simply stay as they were.
                foreach (var pid in summaryMap.Keys)
                {
                    var entryMap = (Dictionary<string, object>)summaryMap[pid];
                    var entryString = Json.Serialize(entryMap);

                    // Status_Code 0.0 indicates processing
                    if (!entryMap.ContainsKey("status_code") || WellezoConvert.ToStringInvariant(entryMap["status_code"]) == "0.0")
                    {
                        continue;
                    }

                    if (!entryMap.ContainsKey("data"))
                    {
                        continue;
                    }

                    if (!(entryMap["data"] is Dictionary<string, object>))
                    {
                        continue;
                    }

                    var dataMap = entryMap["data"] as Dictionary<string, object>;

                    if (dataMap == null || !dataMap.ContainsKey("blob"))
                    {
                        continue;                        
                    }

                    string userDataString = (string)dataMap["blob"];
                    ParseSummaryBlobForFriend(pid, userDataString, isAnon);
                }

                if (theRest.Count > 0)
                {
                    //Setup the next batch of friends for a request for game data
                    GetGameDataForFriends(theRest, callback, failCallback, isAnon);
                }
                else if (callback != null)
                {
                    // notify blob loading manager of all app users
                    SVBlobLoadingManager blobLoader = SVBlobLoadingManager.Instance;
                    if (blobLoader != null)
                    {
                        var appUserZids = new List<string>(0);
                        foreach (var friend in AppUserFriends.Values)
                        {
                            appUserZids.Add(friend.PlayerID);
                        }
                        blobLoader.BeginLoadingBlobs(appUserZids);
                    }

                    callback();
                }
            }, 
            delegate (String error, String errorMessage)
            {
                SVDebugLog.SplunkLog("GetGameDataForFriends failed: " + errorMessage, String.Empty, String.Empty);
                if (failCallback != null)
                {
                    failCallback();
                }
            });
    }

    /// <summary>
    /// Blobs that don't parse, or that have no "SummaryData" dictionary, are ignored.
    /// </summary>
    void ParseSummaryBlobForFriend(string friendPID, string jsonString, bool isAnon = false)
    {
        var blob = Json.Deserialize(jsonString) as Dictionary<string, object>;
        if (blob == null || !blob.ContainsKey("SummaryData"))
        {
            return;
        }

        var summaryData = WellezoUtil.GetDictionary(blob, "SummaryData");
        if (summaryData == null)
        {
            return;
        }

        var friend = GetFriendByPID (friendPID);
        if (friend == null) {
            // An unknown pid gets a placeholder friend with the unknown-player name, put in the
            // anonymous cache or, if isAnon is false, in the actual cache when the limit allows.
            // Otherwise the summary is dropped.
            if (isAnon || friendCache.CanAddFriends()) {
                friend = new Friend(new Dictionary<string, string>{{"playerId", friendPID}, {"name", ZLoc.T2("Dialogs", "UnknownPlayer")}});
                friend.SNZID = friendPID;
                friendCache.AddFriend (null, friend, isAnon);
            }
        }

        if (friend != null)
        {
            friend.UpdateFromSummaryData(summaryData);
        }
    }

    /// <summary>
    /// Manage the friend info, maintain a strict limit of unknown friend data,
    /// maintain a limit of actual friends.
    /// </summary>
    private class FriendCache
    {
        /// <summary>
        /// These defaults are always replaced by the constructor's arguments.
        /// </summary>
        private int _randomFriendLimit = 100;
        private int _actualFriendLimit = 300;

        /// <summary>
        /// Holds non-friend players, bounded by the anonymous limit passed to its constructor.
        /// </summary>
        private PriorityAccessCache<string, Friend> _anonFriendCache;
        /// <summary>
        /// Network id → friend; DropMiSocialFriends empties it on logout.
        /// </summary>
        private Dictionary<string, Friend> _friendsByMiSocialZid;
        /// <summary>
        /// Player id → actual friend. Only this map counts toward the actual-friend limit.
        /// </summary>
        private Dictionary<string, Friend> _friendsByPid;
        /// <summary>
        /// Network ids of friends that have no player id yet.
        /// </summary>
        private HashSet<string> _miSocialOnlyFriends;

        public FriendCache(int actualLimit, int randoLimit)
        {
            _actualFriendLimit = actualLimit;
            _randomFriendLimit = randoLimit;

            _anonFriendCache = new PriorityAccessCache<string, Friend>(_randomFriendLimit);
            _friendsByMiSocialZid = new Dictionary<string, Friend>();
            _friendsByPid = new Dictionary<string, Friend>();
            _miSocialOnlyFriends = new HashSet<string>();
        }

        #region Accessors
        public IEnumerable<Friend> ActualFriends { get { return _friendsByPid.Values; } }
        public IEnumerable<Friend> AnonFriends { get { return _anonFriendCache.Values; } }
        public IEnumerable<Friend> SocialFriends { get { return _friendsByMiSocialZid.Values; } }

        /// <summary>
        /// Checks that the actual-friend map can take additional more entries. For example, with a
        /// limit of 300 and 299 entries, one more fits but two don't. Friends without a player id
        /// don't count.
        /// </summary>
        public bool CanAddFriends(int additional = 1)
        {
            return (_friendsByPid.Count + additional) <= _actualFriendLimit;
        }

        public bool HasMiSocialZid (string id) { return _friendsByMiSocialZid.ContainsKey(id); }
        public bool HasFriendPid (string pid) { return _friendsByPid.ContainsKey(pid); }
        public bool HasAnonPid (string pid) { return _anonFriendCache.ContainsKey(pid); }
        #endregion

        #region friend adders
        /// <summary>
        /// Removes network friends from the player-id map as well. Actual friends added without a
        /// network id, such as promoted anonymous ones, stay.
        /// </summary>
        public void DropMiSocialFriends()
        {
            foreach (var friend in _friendsByMiSocialZid.Values)
            {
                if (friend.PlayerID != null)
                {
                    _friendsByPid.Remove(friend.PlayerID);
                }
            }
            _friendsByMiSocialZid.Clear();
            _miSocialOnlyFriends.Clear();
        }

        public void AddFriend(string id, Friend friend, bool isAnon = false)
        {
            if (isAnon)
            {
                AddAnonFriend(friend);
            }
            else
            {
                AddActualFriend(id, friend);
            }
        }

        public void EnsureActualFriend(string pid)
        {
            Friend friend = _anonFriendCache.Get (pid);
            EnsureActualFriend(friend);
        }

        public void EnsureActualFriend(Friend friend)
        {
            AddActualFriend(null, friend);
        }
        #endregion

        #region Getters
        /// <summary>
        /// Actual friends are checked first, then the anonymous cache. null means the pid is in
        /// neither.
        /// </summary>
        public Friend GetFriendByPID(string pid)
        {
            if (_friendsByPid.ContainsKey(pid))
            {
                return _friendsByPid[pid];
            }
            return _anonFriendCache.Get (pid);
        }

        /// <summary>
        /// wasAnon is true whenever the pid is not an actual friend, even when it is not in the
        /// anonymous cache either.
        /// </summary>
        public Friend GetFriendByPID(string pid, out bool wasAnon)
        {
            wasAnon = false;
            if (_friendsByPid.ContainsKey(pid))
            {
                return _friendsByPid[pid];
            }
            wasAnon = true;
            return _anonFriendCache.Get (pid);
        }

        public Friend GetActualFriendByPID(string pid)
        {
            return _friendsByPid.GetOrDefault(pid, (Friend)null);
        }

        public Friend GetFriendByMiSocialZid(string id)
        {
            return _friendsByMiSocialZid.GetOrDefault(id, (Friend)null);
        }

        /// <summary>
        /// Linear scan over actual friends that returns the first match; anonymous friends are not
        /// searched.
        /// </summary>
        public Friend GetFriendBySNZID(string snzid)
        {
            foreach (var friend in _friendsByPid.Values)
            {
                if (friend.SNZID == snzid)
                {
                    return friend;
                }
            }
            return null;
        }

        public Friend GetFriendBySnIdAndUserId(string snid, string userid)
        {
            foreach (var friend in _friendsByPid.Values)
            {
                if (friend.SnId != snid)
                {
                    continue;
                }
                if (friend.UserId != userid)
                {
                    continue;
                }

                return friend;
            }
            return null;
        }

        public Friend GetAnonByPID(string pid)
        {
            return _anonFriendCache.Get (pid);
        }
        #endregion

        private void AddAnonFriend(Friend friend)
        {
            // Keyed by player id, so a second add for the same pid goes to the same key.
            _anonFriendCache.Add (friend.PlayerID, friend);
        }

        private void AddActualFriend(string fbid, Friend friend)
        {
            if (!string.IsNullOrEmpty(fbid))
            {
                // Dictionary.Add throws if the network id is already present, which is why
                // FriendsCallback checks HasMiSocialZid before adding.
                _friendsByMiSocialZid.Add(fbid, friend);
            }
            if (!string.IsNullOrEmpty(friend.PlayerID))
            {
                // Promotion removes the friend from the anonymous cache, so a pid is never counted
                // in both caches at once.
                _anonFriendCache.Remove (friend.PlayerID);
                // A network friend takes the place of the player's entry, so their summary reaches it.
                _friendsByPid[friend.PlayerID] = friend;
            }
            else if (!string.IsNullOrEmpty(fbid))
            {
                // Friends without a player id stay reachable only through their network id.
                _miSocialOnlyFriends.Add(fbid);
            }
        }
    }
}
