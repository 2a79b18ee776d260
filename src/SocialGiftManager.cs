/*
 * Caches the social gifts, gift requests and invite rewards that are stored as market items, and
 * sends new ones to friends. RefreshSocialCaches runs three market searches in a chain, and
 * AddEntitiesToDict validates, expires, dedupes and sorts each result by the destination in its
 * dest_ tag. A parallel fetch of the player's own sent items fills the per-recipient cooldown
 * cache. Viewed times, accepted market ids and per-friend accept counts control expiry and
 * acceptance, and are saved and pruned through the user blob callbacks. Each cache array is
 * indexed by the integer values of DestinationType and RequestType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.MarketV2Entity;
using Legacy.Wellezo.Dravalin.MarketV2Model;
using MarketV2 = Legacy.Wellezo.Dravalin.MarketV2;

using UnityEngine;

// Manager that handles social gifts independently of friends list, game currency, etc.
// This manager implements IUserBlobCallbacks2 to get save and restore calls
public class SocialGiftManager : MonoBehaviour, IUserBlobCallbacks2
{
    /// <summary>
    /// The integer values double as the first index into every cache array and as the number
    /// written after the dest_ prefix, so reordering or inserting members changes how existing tags
    /// and saved blobs are read back.
    /// </summary>
    public enum DestinationType
    {
        INBOX = 0,
        SUNSHINE,
        EVENT
    }

    /// <summary>
    /// Each value's integer is passed to MarketV2EntitySocial as the entity type and to the market
    /// search as the query type; it is also the second index of the two-dimensional caches.
    /// </summary>
    public enum RequestType
    {
        SendGift = 0,
        RequestGift,
        SendInviteReward
    }

    /// <summary>
    /// Assigned in Awake and cleared in OnDestroy, so Instance is null before the component wakes
    /// and after it is destroyed.
    /// </summary>
    private static SocialGiftManager _instance = null;

    public const string kInboxMessagesAlertId = "inboxMessages";
    public const string kFeatureTime = "gifting";
    /// <summary>
    /// A destination tag is this prefix followed by the destination's integer, for example
    /// DestinationType.EVENT becomes "dest_2".
    /// </summary>
    public const string kDestinationTagPrefix = "dest_";

    public const int MAX_FRIENDS_TO_GIFT = 50;

    // Maintain separate caches for different destinations
    private Dictionary<string, MarketV2EntitySocial>[] _requestsCache; // Destination char key to request entity cache
    /// <summary>
    /// Invite rewards are merged into this same cache as gifts. Keys are market ids for
    /// destinations that allow duplicates and sender ids for those that dedupe.
    /// </summary>
    private Dictionary<string, MarketV2EntitySocial>[] _giftsCache; // Destination char key to gift entity cache

    // Keep track of outstanding bulk sesnds from each of the screens
    private bool[,] _inflightBulkSends;

    // Cache player-sent enitites so we know which to attempt to send again. Defaults to expire at "cooldown" time.
    // One nested dictionary per destination char key
    private Dictionary<string, long>[,] _timestampCache;

    // Cache market items that receiver has viewed so that we know what to return to them in sent packet
    // One nested dictionary per destination char key
    private Dictionary<string, long>[,] _marketItemViewedTimestamps;

    // Cache market items that receiver has accepted so that we block them from accepting again on Facebook.
    // Not as granular as the time-based caches above. Destructs every three days or so with our local save.
    private Dictionary<string, long> _marketItemAcceptTimestamps;

    /// <summary>
    /// Per-destination count of gifts accepted from each sender id. It is incremented only for
    /// destinations that dedupe, compared against
    /// FacebookGiftingManager.MaxGiftsAcceptablePerFriend, and emptied whenever
    /// UpdateLastSessionStartTime sees a new day.
    /// </summary>
    private Dictionary<string, int>[] _numGiftsAcceptedPerFriend;

    // Track starting times of sessions to destruct "viewed" timestamps if they are more than ~3 days old.
    private long _lastSessionStartTime;

    public static event Action AllCachesRefreshed;
    /// <summary>
    /// The null check keeps raising from throwing when nothing is subscribed; the same pattern is
    /// used for BulkSendComplete.
    /// </summary>
    private void RaiseAllCachesRefreshed()
    {
        if (AllCachesRefreshed != null)
        {
            AllCachesRefreshed();
        }
    }

    // RequestType, DestinationType
    public static event Action<RequestType, DestinationType> BulkSendComplete;
    private void RaiseBulkSendComplete(RequestType reqType, DestinationType dest)
    {
        if (BulkSendComplete != null)
        {
            BulkSendComplete(reqType, dest);
        }
    }

    public static int MaxSimultaneousSends
    {
        get
        {
            // The setting comes back as an object and is cast to int, so a setting stored as
            // another numeric type would throw here.
            return (int)PelneVexDatabase.GetSetting("MaxSimultaneousSocialGiftSends");
        }
    }

    const string SETTING_COOLDOWN = "SocialGift_Cooldown";
    const string SETTING_REACTS_COOLDOWN = "SocialGift_Reacts_Cooldown";
    /// <summary>
    /// Cooldown in seconds added to a sent entity's creation time to get the time before which the
    /// same recipient counts as in cooldown for the sender.
    /// </summary>
    private int GetCoolDown()
    {
        return (int)PelneVexDatabase.GetSetting(SETTING_COOLDOWN);
    }
    /// <summary>
    /// Separate cooldown applied instead of the regular one when a sent entity carries the 3xReacts
    /// tag.
    /// </summary>
    private int ReactsGetCoolDown()
    {
        return (int)PelneVexDatabase.GetSetting(SETTING_REACTS_COOLDOWN);
    }

    public static SocialGiftManager Instance
    {
        get
        {
            return _instance;
        }
    }

    // default expiry for gifts once received.
    public static int GiftExpirySeconds
    {
        get
        {
            // Window, in seconds after the receiver first views a non-evergreen gift, before it
            // expires for them; for evergreen gifts it is added to the current time instead.
            return (int)PelneVexDatabase.GetSetting("GiftingExpirySeconds");
        }
    }

    // default expiry for gifts until received.
    public static int ServerExpirySeconds
    {
        get
        {
            // Total market lifetime given to created items: unseen window plus post-view window.
            // With hypothetical settings of 86400 and 172800 seconds the item TTL is 259200
            // seconds, so a gift viewed at the very end of its unseen window still lives long
            // enough for its full post-view window.
            return UnseenGiftExpirySeconds + GiftExpirySeconds;
        }
    }

    private static int _serverExpiry = 0;
    private static int UnseenGiftExpirySeconds
    {
        get
        {
            // Zero means not yet read, so the setting is cached after the first non-zero read; if
            // the setting itself is zero it is read again on every access.
            if (_serverExpiry == 0)
            {
                _serverExpiry = (int) PelneVexDatabase.GetSetting("SocialGift_UnseenExpirySeconds");;
            }
            return _serverExpiry;
        }
    }

    // Companion should be querying against the feature-offset time
    public static bool ShouldReplaceFacebookGifting
    {
        get
        {
            // Without the experiment manager the feature is treated as off, which makes
            // RefreshSocialCaches a no-op; sending does not check this flag.
            if (EosManager.Instance == null)
            {
                return false;
            }

            bool replaceFacebookGifting = EosManager.Instance.GetExperimentVariantAsInt("tt_social_trading_upgrade") > 0;

            return replaceFacebookGifting;
        }
    }
    public static long FeatureTime
    {
        // Every timestamp this manager stores or compares (viewed, accepted, cooldown, session
        // start) is on this feature-offset clock, so mixing in plain Unix time would shift expiry
        // by the offset.
        get { return SVTime.CurrentUnixWithFeatureOffset(kFeatureTime); }
    }

    // This is a huge hack (and needs to be addressed in Companion) to handle the Facebook -> Game Portal
    // data transition. Companion should not return friends that haven't played the new friends list
    // with whom we can't interact, which creates this issue.
    private bool _needsFriendDataCheck = true;

    // For splitting destinations into two tiers: one for social market dupes and one for deduping
    bool[] AllowDupesForDestinations = new bool[] 
                                            { true,      // INBOX       (Market access whitelisted, but no batch restriction)
                                              false,     // SUNSHINE    (No Market access)
                                              false };   // EVENT       (No Market access)

    public SocialGiftManager() : base()
    {
        // Enum member counts size every cache, giving three destination slots and three
        // request-type slots with the current enums.
        int lengthOfDestTypeArray = Enum.GetNames(typeof(DestinationType)).Length; // number of possible inbox types
        _requestsCache            = new Dictionary<string, MarketV2EntitySocial>[lengthOfDestTypeArray];
        _giftsCache               = new Dictionary<string, MarketV2EntitySocial>[lengthOfDestTypeArray];
        _numGiftsAcceptedPerFriend = new Dictionary<string, int>[lengthOfDestTypeArray];

        for (int i = 0; i < lengthOfDestTypeArray; i++)
        {
            _requestsCache[i] = new Dictionary<string, MarketV2EntitySocial>();
            _giftsCache[i]    = new Dictionary<string, MarketV2EntitySocial>();
            _numGiftsAcceptedPerFriend[i] = new Dictionary<string, int>();
        }
        int lengthOfEntityTypeArray = Enum.GetNames(typeof(RequestType)).Length;
        // Only the outer arrays of these two-dimensional caches are allocated here; each inner
        // dictionary stays null until GetDictFromDestinationRequestArray creates it on first use,
        // which is why readers check for null.
        _timestampCache             = new Dictionary<string, long>[lengthOfDestTypeArray, lengthOfEntityTypeArray];
        _marketItemViewedTimestamps = new Dictionary<string, long>[lengthOfDestTypeArray, lengthOfEntityTypeArray];
        _inflightBulkSends          = new bool[lengthOfDestTypeArray, lengthOfEntityTypeArray];

        _marketItemAcceptTimestamps = new Dictionary<string, long>();
    }

    public void Awake()
    {
        // The singleton is set before subscribing so that any handler triggered right away can
        // already reach Instance.
        _instance = this;
        TormeVexNotifications.Authenticate += TormeVexNotifications_Authenticate;
        TormeVexNotifications.FriendsDataUpdated += TormeVexNotifications_FriendsDataUpdated;
        // Missing-friend lookups are retried on a three-second tick as well as on friend manager
        // initialization and friend data updates, and each attempt is cheap while
        // _needsFriendDataCheck is false or friends are still loading.
        TormeVexNotifications.PeriodicUpdate3sec += GetFriendDataForMissingFriends;
        GraphManager.FriendManager.OnFullyInitialized += GetFriendDataForMissingFriends;
        // safe to use this to initialize gift fetching
        TormeVexNotifications.GameDidLoad += OnGameDidLoad;
        // Registration makes the game manager call GetBlobDataToSave and RestoreFromBlobData,
        // which persist the viewed, accepted and per-friend caches and the last session start.
        SVGameManager.Instance.RegisterComponentForUserBlob(this, null);
    }

    private void OnDestroy()
    {
        _instance = null;
        // Every subscription made in Awake is removed here so the static events do not keep
        // calling a destroyed component.
        TormeVexNotifications.Authenticate -= TormeVexNotifications_Authenticate;
        TormeVexNotifications.FriendsDataUpdated -= TormeVexNotifications_FriendsDataUpdated;
        GraphManager.FriendManager.OnFullyInitialized -= GetFriendDataForMissingFriends;
        TormeVexNotifications.PeriodicUpdate3sec -= GetFriendDataForMissingFriends;
        TormeVexNotifications.GameDidLoad -= OnGameDidLoad;
    }

    private void OnApplicationPause(bool pause)
    {
        // Only a resume runs the new-day check, so per-friend accept counts can reset mid-session
        // when the app comes back on a later day.
        if (pause == false) // Just resumed
        {
            UpdateLastSessionStartTime();
        }
    }

    // Put stuff here that can wait for final friends to be processed
    private void TormeVexNotifications_FriendsDataUpdated(bool error)
    {
        // A failed friends update is ignored; the periodic tick will try the missing-friend lookup
        // again later.
        if (error)
        {
            return;
        }
        GetFriendDataForMissingFriends();
    }

    // Put stuff here that does NOT wait for final friends to be procssed.
    private void TormeVexNotifications_Authenticate(WellezoUsersession session, bool autoFlag)
    {
        // Authentication starts a refresh right away without waiting for friends; entities whose
        // owners are not yet known are still cached and are just hidden by the destination queries
        // until friend data arrives.
        RefreshSocialCaches();
    }

    private void OnGameDidLoad()
    {
        // Unsubscribing first means a later GameDidLoad cannot start a second copy of the polling
        // coroutine.
        TormeVexNotifications.GameDidLoad -= OnGameDidLoad;
        StartCoroutine(PeriodicRefreshCoroutine());
    }

    private IEnumerator PeriodicRefreshCoroutine()
    {
        // Read once, so a change to the interval setting only takes effect after the coroutine
        // restarts.
        int waitSeconds = (int)PelneVexDatabase.GetSetting("FetchSocialGiftsInterval");

        while (true)
        {
            // Cleared before each wait so that a refresh triggered elsewhere during the wait,
            // which sets the flag, makes this cycle skip its own fetch.
            _hasRefreshed = false;
            yield return new WaitForSeconds(waitSeconds); // allow other friends-perquisites to be processed

            // Send Requester background requests only when we aren't already planning on polling at the moment.
            // If we would be polling at the moment, and nothing changed, we would get double-fetches in
            // this case.
            if (!_hasRefreshed && IsSocialGiftManagerActive())
            {
                RefreshSocialCaches();
            }
        }
    }

    /// <summary>
    /// Set by RefreshSocialCaches and cleared at the start of every polling cycle; only
    /// PeriodicRefreshCoroutine reads it.
    /// </summary>
    private bool _hasRefreshed = false;
    private bool _hasLoadedCaches = false;
    private bool _hasProcessedGifts = false;

    public bool IsInitialized
    {
        get
        {
            // True only after at least one full receive chain has finished and the player's own
            // sent items have been processed, which happen in two independent callbacks in either
            // order.
            return _hasLoadedCaches
                && _hasProcessedGifts;
        }
    }

    // Manually refresh the cache
    public void RefreshSocialCaches()
    {
        // Both the connection check and the experiment gate must pass; otherwise no flag is set
        // and no fetch is made.
        if (!IsSocialGiftManagerActive() || 
            !ShouldReplaceFacebookGifting)
        {
            return;
        }
        _hasRefreshed = true;

        // Requests, gifts and invite rewards are fetched one after another, each in the previous
        // one's callback, so AllCachesRefreshed fires once, after all three results are in.
        // Entities are only added or replaced in the caches, never removed by this chain.
        RefreshReceivedSocialRequests(true, (List<MarketV2EntitySocial> requests) => {
            AddEntitiesToDict(_requestsCache, requests);
            RefreshReceivedSocialGifts(true, (List<MarketV2EntitySocial> gifts) =>
            {
                AddEntitiesToDict(_giftsCache, gifts);
                RefreshReceivedInviteRewards(true, (List<MarketV2EntitySocial> inviteRewards) =>
                {
                    AddEntitiesToDict(_giftsCache, inviteRewards);
                    if (this._hasLoadedCaches == false)
                    {
                        this._hasLoadedCaches = true;
                    }
                    // Run after every merge so newly cached sunshine gifts get their amounts
                    // adjusted before listeners are told the caches changed.
                    ProcessSunshineGifts();
                    RaiseAllCachesRefreshed();
                });
            });
        });

        // The sent-items fetch runs in parallel with the receive chain and sets _hasProcessedGifts
        // on its own.
        ProcessSentGifts();
        UpdateLastSessionStartTime();
    }

    // Override Sunshine amounts to be whatever the Triple Gifting test variant says to be.
    // The server cannot take care of this because the server in the case of Triple Gifting is expecting 
    // the *sender* to make it a triple gift. All the other destinations use it just for unlocks.
    private void ProcessSunshineGifts()
    {
        foreach (MarketV2EntitySocial gift in _giftsCache[(int)DestinationType.SUNSHINE].Values)
        {
            // IsFirstTimeGift serves as the already-processed marker set at the end of this loop,
            // so each cached entity's amount is adjusted at most once even though this runs after
            // every refresh.
            if (gift.IsFirstTimeGift)
            {
                // Ignore the server amount if we've already processed this gift's amount, since we'll just overwrite the amount with whatever the test says.
                continue;
            }

            // Ugly, but the manager does not have the needed instances to cache these, since it doesn't know about SendGiftsPanel3X,
            // and the manager and the test need the Facebook friend list to initialize.
            if (SendGiftsPanel3X.experimentIsActive && FacebookGiftingManager.Instance.CanReceive3xFromFriend(gift.OwnerId) && !gift.HasTag("3xReacts"))
            {
                // Example: a gift of 1 from an eligible friend becomes 3; a gift tagged 3xReacts
                // keeps its amount because the sender already sent it tripled.
                gift.Amount *= 3;
            }

            // With the experiment off, an amount of exactly 3 is cut back to 1; any other amount
            // is left as sent.
            if (!SendGiftsPanel3X.experimentIsActive && gift.Amount == 3)
            {
                gift.Amount = 1;
            }

            gift.IsFirstTimeGift = true;
        }
    }

    private void UpdateLastSessionStartTime()
    {
        // If it's now a new day, we want to clear gift-per-friend limits and the accepted timestamps.
        // It's more simple to do this first-in-day than counting sessions, and will stop weeks-old results from polluting our
        // weighting system.
        DateTime lastSessionStartDay = SVTime.UnixTimeStampToDateTime(FeatureTime).Date;
        // Zero means no session was ever recorded, as after a first run or a blob without "lt",
        // and it counts as a new day.
        if (_lastSessionStartTime == 0 ||
            lastSessionStartDay != SVTime.ToLocalDateTime(_lastSessionStartTime).Date)
        {
            _lastSessionStartTime = FeatureTime;
            // Only the per-friend accept counts are reset here; accepted market ids stay until
            // RestoreFromBlobData prunes them by age.
            ClearNumGiftsAcceptedPerFriend();
            // A save is requested so the new session start and cleared counts reach the blob.
            SVGameManager.RequestSaveUserBlob();
        }
    }

    private void ClearNumGiftsAcceptedPerFriend()
    {
        for (int i = 0; i < _numGiftsAcceptedPerFriend.Length; i++)
        {
            // Fresh dictionaries replace the old ones instead of clearing them, so a dictionary a
            // caller already holds keeps its old counts.
            _numGiftsAcceptedPerFriend[i] = new Dictionary<string, int>();
        }
    }

    // Convenience check whether the particular service is still active.
    public bool IsSocialGiftManagerActive()
    {
         // Online, with a client and a live session; both refreshing and sending depend on this.
         return NetStatus.IsOnline() && DapiClientV2.Singleton != null && DapiClientV2.Singleton.CurrentSessionObject != null;
    }

    public bool IsEntityEvergreen(MarketV2EntitySocial entity)
    {
        // Evergreen items skip the viewed tracking and never expire for the receiver.
        return entity != null && entity.ParentItem != null && entity.ParentItem.Style == "evergreen";
    }

    public RequestType GetRequestTypeFromEntityType(MarketV2EntityType type)
    {
        if (type == MarketV2EntityType.SocialGift)
        {
            return RequestType.SendGift;
        }
        else if (type == MarketV2EntityType.SocialRequest)
        {
            return RequestType.RequestGift;
        }

        // Any other entity type, invite rewards included, is treated as a sent gift for cache
        // indexing.
        return RequestType.SendGift;
    }

    private string ConvertDestinationToTag(DestinationType destination)
    {
        return kDestinationTagPrefix + (int)destination;
    }

    public DestinationType GetDestinationForEntity(MarketV2EntitySocial entity)
    {
        try
        {
            // A -1 from GetIntDestinationForEntity is cast to DestinationType as it is; only an
            // exception thrown inside the call reaches the inbox fallback below.
            return (DestinationType)GetIntDestinationForEntity(entity);
        }
        catch (Exception e)
        {
            SVDebugLog.SplunkLog("Invalid destination tag found in market entity", "SocialGiftManager", e.ToString());
        }
        // FAIL SAFE, guess inbox.
        return DestinationType.INBOX;
    }
    
    public bool EntityHasValidDestination(MarketV2EntitySocial entity)
    {
        try
        {
            DestinationType dest = (DestinationType)GetIntDestinationForEntity(entity);
            return true;
        }
        catch (Exception e)
        {
            SVDebugLog.SplunkLog("Invalid destination tag found in market entity", "SocialGiftManager", e.ToString());
        }
        return false;
    }

    /// <summary>
    /// Returns the integer after dest_, 0 (INBOX) when the entity has no dest_ tag, and -1 for a
    /// null entity or a suffix that does not parse. Example: a tag of "dest_1" gives Substring(5) =
    /// "1", so 1, which is SUNSHINE.
    /// </summary>
    private int GetIntDestinationForEntity(MarketV2EntitySocial entity)
    {
        if (entity != null)
        {
            string tag = entity.GetTagWithPrefix(kDestinationTagPrefix);
            try
            {
                if (tag != null)
                {
                    // Convert.ToInt32 accepts any integer, so values outside the enum's range come
                    // back too; callers that index arrays check the range themselves.
                    return (Convert.ToInt32(tag.Substring(kDestinationTagPrefix.Length)));
                }
                else
                {
                    // Default
                    return 0;
                }
            }
            catch (Exception e)
            {
                SVDebugLog.SplunkLog("Invalid destination tag found in market entity " + tag, "SocialGiftManager", e.ToString());
            }
        }
        return -1;
    }

    public void MarkMarketItemViewed(MarketV2EntitySocial entity)
    {
        // Evergreen items use a rolling expiry in GetEntityExpirationForReceiver, so recording a
        // view would have no effect.
        if (IsEntityEvergreen(entity))
        {
            // No concept of viewing an evergreen item
            return;
        }

        // A null result means the destination is out of range, and the view is then not recorded.
        Dictionary<string, long> cache = GetDictFromDestinationRequestArray(_marketItemViewedTimestamps, entity);
        if (cache != null)
        {
            string marketId = entity.ParentItem.MarketId;
            // Only the first view is kept, so a gift's post-view window always starts at the first
            // time it was seen.
            if (!cache.ContainsKey(marketId))
                cache[marketId] = SocialGiftManager.FeatureTime;
        }
    }

    public long GetEntityExpirationForReceiver(MarketV2EntitySocial entity)
    {
        if (IsEntityEvergreen(entity))
        {
            // Always GiftExpirySeconds from now, so an evergreen entity never reaches this expiry
            // time.
            return SocialGiftManager.FeatureTime + GiftExpirySeconds;
        }

        Dictionary<string, long> cache = GetDictFromDestinationRequestArray(_marketItemViewedTimestamps, entity);
        if (cache != null)
        {
            string marketId = entity.ParentItem.MarketId;
            if (cache.ContainsKey(marketId))
                return cache[marketId] + GiftExpirySeconds;
            else
                return entity.CreationTime + UnseenGiftExpirySeconds;
        }
        // Also returned for an out-of-range destination; since every feature time is at least -1,
        // IsEntityExpiredForReceiver then reports such an entity as expired.
        return -1;
    }

    public bool IsEntityExpiredForReceiver(MarketV2EntitySocial entity)
    {
        if (IsEntityEvergreen(entity))
        {
            return false;
        }

        // Inclusive comparison: an entity is expired from its exact expiry second onward.
        return SocialGiftManager.FeatureTime >= GetEntityExpirationForReceiver(entity);
    }

    public bool EntityPassesGiftLimits(MarketV2EntitySocial entity)
    {
        // This indexes with the raw destination; -1 or an out-of-range value skips the per-friend
        // check.
        int destIndex = GetIntDestinationForEntity(entity);
        Dictionary<string, int> cache = (destIndex >= 0 && destIndex < _numGiftsAcceptedPerFriend.Length) ? _numGiftsAcceptedPerFriend[destIndex] : null; // old style Destination, no reqType yet.
        // Checks the per-friend count first. A sender already at MaxGiftsAcceptablePerFriend for
        // this destination fails, while a sender not in the dictionary passes this step.
        if (cache != null && cache.ContainsKey(entity.OwnerId) && cache[entity.OwnerId] >= FacebookGiftingManager.MaxGiftsAcceptablePerFriend)
        {
            return false;
        }

        // Any market item accepted before fails, whatever the destination, until its timestamp is
        // pruned on restore.
        if (_marketItemAcceptTimestamps.ContainsKey(entity.ParentItem.MarketId))
        {
            return false;
        }

        return true;
    }

    public void MarkEntityAccepted(MarketV2EntitySocial entity)
    {
        // Requests leave no accepted timestamp and no per-friend count, so accepting one never
        // blocks later entities.
        if (GetRequestTypeFromEntityType(entity.ParentItem.GetEntityType()) == RequestType.RequestGift)
        {
            // Requests not subject to these limits
            return;
        }

        // Recording the market id makes EntityPassesGiftLimits reject the same item from then on.
        _marketItemAcceptTimestamps[entity.ParentItem.MarketId] = SocialGiftManager.FeatureTime;

        int entityDest = (int)GetDestinationForEntity(entity);
        // Per-friend counts only grow for destinations that dedupe by sender, SUNSHINE and EVENT;
        // INBOX accepts are only recorded by market id.
        if (!AllowDupesForDestinations[entityDest])
        {
            Dictionary<string, int> cache = _numGiftsAcceptedPerFriend[entityDest];
            if (cache.ContainsKey(entity.OwnerId))
            {
                cache[entity.OwnerId]++;
            }
            else
            {
                cache[entity.OwnerId] = 1;
            }
        }
    }

    // If destType or reqType are -1, we use the entity's derived type for that part of the key.
    public bool EntityHasBeenViewed(MarketV2EntitySocial entity, int destType = -1, int reqType = -1)
    {
        // Passing -1 for either index uses the entity's own destination or request type, so a
        // caller can check a different cache slot for the same market id.
        Dictionary<string, long> cache = GetDictFromDestinationRequestArray(_marketItemViewedTimestamps, entity, destType, reqType);
        if (cache != null)
        {
            string marketId = entity.ParentItem.MarketId;
            // An empty market id reports not viewed instead of looking up an empty key.
            if (SVExtensions.IsNotNullOrEmpty(marketId))
                return cache.ContainsKey(marketId);
        }
        return false;
    }

    public IEnumerable<MarketV2EntitySocial> GetEntitiesForDestination(DestinationType dest, bool isRequests = false)
    {
        if (isRequests)
        {
            // Both overloads are lazy iterators, so filtering and the flag side effect happen only
            // as the caller enumerates.
            return GetEntitiesForDestination(dest, _requestsCache);
        }
        else
        {
            return GetEntitiesForDestination(dest, _giftsCache);
        }
    }

    private IEnumerable<MarketV2EntitySocial> GetEntitiesForDestination(DestinationType dest, Dictionary<string, MarketV2EntitySocial>[] cache)
    {
        foreach (MarketV2EntitySocial entity in cache[(int)dest].Values)
        {
            // Entities whose sender is not a known friend, or that are no longer active, are
            // hidden. Enumerating them sets the flag that lets GetFriendDataForMissingFriends look
            // up their owners.
            if (SocialManager.Instance.GetFriendByPID(entity.OwnerId) != null && entity.IsActive())
            {
                yield return entity;
            }
            else
            {
                _needsFriendDataCheck = true;
            }
        }
    }

    public int GetEntityCountForDestination(DestinationType dest, bool isRequests = false)
    {
        if (isRequests)
        {
            return GetEntityCountForDestination(dest, _requestsCache);
        }
        else
        {
            return GetEntityCountForDestination(dest, _giftsCache);
        }
    }

    private int GetEntityCountForDestination(DestinationType dest, Dictionary<string, MarketV2EntitySocial>[] cache)
    {
        int count = 0;
        foreach (MarketV2EntitySocial entity in cache[(int)dest].Values)
        {
            // Applies the same filter as GetEntitiesForDestination but does not set
            // _needsFriendDataCheck, so counting alone never starts a friend lookup.
            if (SocialManager.Instance.GetFriendByPID(entity.OwnerId) != null && entity.IsActive())
            {
                count++;
            }
        }
        return count;
    }

    private void GetFriendDataForMissingFriends()
    {
        // Skipped while a friend load is running so that no owner is looked up while the friend
        // list is only partly known.
        if (_needsFriendDataCheck && !SocialManager.IsLoadingFriends)
        {
            // When the graph service is in use, it waits until the graph friend list is
            // initialized, since owners missing from a partial list would be looked up for
            // nothing.
            if (!GraphManager.ShouldUseGraphService() || GraphManager.Instance.Friends.IsInitialized())
            {
                // A HashSet collapses owners who have several gifts or requests into one id per
                // lookup.
                HashSet<string> pids = new HashSet<string>();
                pids.UnionWith(GetMissingFriendPidsFromCache(_giftsCache));
                pids.UnionWith(GetMissingFriendPidsFromCache(_requestsCache));
                if (pids.Count > 0)
                {
                    // When the friend data arrives, AllCachesRefreshed is raised so listeners
                    // re-query and the newly known senders' entities show up.
                    SocialManager.Instance.GetGameDataForFriends(new List<string>(pids), RaiseAllCachesRefreshed, null, true);
                }
            }
        }
    }

    private IEnumerable<string> GetMissingFriendPidsFromCache(Dictionary<string, MarketV2EntitySocial>[] cache)
    {
        // look at any gifts that we don't have friends for
        for (int i = 0 ; i < _giftsCache.Length; i++)
        {
            Dictionary<string, MarketV2EntitySocial> dict = cache[i];
            foreach (MarketV2EntitySocial entity in dict.Values)
            {
                string id = entity.OwnerId;
                // Owners with an empty id are skipped because they cannot be looked up.
                if (!string.IsNullOrEmpty(id) && SocialManager.Instance.GetFriendByPID(id) == null)
                {
                    yield return id;
                }
            }
        }
    }

    private void AddEntitiesToDict(Dictionary<string, MarketV2EntitySocial>[] cache, List<MarketV2EntitySocial> entities)
    {
        if (entities != null)
        {
            for (int i = 0; i < entities.Count; i++)
            {
                // For each entity, bin it based on its DestType for easier faster access-times later
                MarketV2EntitySocial entity = entities[i];

                // Entities without a parent item or market id are dropped, since every cache key
                // and expiry lookup needs the market id.
                if (entity == null || entity.ParentItem == null)
                {
                    continue;
                }
                String key = entity.ParentItem.MarketId;
                if (String.IsNullOrEmpty(key))
                {
                    continue;
                }
                if (!entity.IsActive())
                {
                    // An inactive entity whose item is still ACTIVE on the market and that now
                    // fails the gift limits is closed on the server, so a sender already at the
                    // per-friend limit cannot leave it open; every inactive entity is then
                    // skipped.
                    if (entity.ParentItem.State.Value == MarketV2ItemState.ACTIVE && !EntityPassesGiftLimits(entity))
                    {
                        // Old style social limit check.
                        // Should be no new items coming with this state, but the user could have earned it since the last fetch. 
                        entity.CloseRemotely(null);
                    }
                    continue;
                }

                if (!entity.IsItemIdValid())
                {
                    // The entity's id fails IsItemIdValid, so it is logged with sender and target
                    // and closed on the server, and never reaches the caches.
                    SVDebugLog.SplunkLog("Social Gift with item id " + entity.ItemId + 
                            " amount " + entity.Amount + " and destination " +
                            Instance.GetDestinationForEntity(entity).ToString() + " did not pass validation.",
                        "SocialGiftValidation", "from=" + entity.OwnerId + ", to=" + entity.TargetPlayerId);
                    entity.CloseRemotely();
                    continue;
                }

                // Expiry uses the receiver's view state; closing also frees the item on the market
                // instead of letting it sit until its server TTL.
                if (IsEntityExpiredForReceiver(entity))
                {
                    entity.CloseRemotely();
                    continue;
                }

                int destType = GetIntDestinationForEntity(entity);
                // Untagged entities give 0 (INBOX); unparsable or out-of-range destinations give
                // nothing to cache and are left open.
                if (destType >= cache.Length || destType < 0)
                {
                    // Nothing to do here. Move along.
                    continue;
                }
                // Destinations that dedupe are keyed by sender, so each friend has at most one
                // cached entity there; INBOX keeps one entry per market id.
                bool dedupe = !AllowDupesForDestinations[destType];
                if (dedupe)
                {
                    key = entity.OwnerId;
                }

                Dictionary<string, MarketV2EntitySocial> dict = cache[destType];
                // A key already present with the same market id is the same item fetched again and
                // is simply replaced; a different market id means a second gift from the same
                // sender and goes through the contest below.
                if (dict.ContainsKey(key))
                {
                    MarketV2EntitySocial oldEntity = dict[key];

                    // Different market items, compare "viewed" status
                    if (oldEntity.ParentItem.MarketId != entity.ParentItem.MarketId)
                    {
                        bool oldViewed = EntityHasBeenViewed(dict[key]);
                        bool newViewed = EntityHasBeenViewed(entity);

                        // Old viewed, new not: Keep old
                        if (oldViewed && !newViewed)
                        {
                            // close the new one...
                            if (dedupe)
                            {
                                entity.CloseRemotely();
                            }
                            continue;

                        }
                        // Both new or both old: Keep the one that will expire later
                        else if (oldViewed == newViewed)
                        {
                            if (GetEntityExpirationForReceiver(entity) < GetEntityExpirationForReceiver(oldEntity))
                            {
                                // close the new one...
                                if (dedupe)
                                {
                                    entity.CloseRemotely();
                                }
                                continue;
                            }
                        }
                        // Reached when the new entity wins; the displaced one is closed remotely
                        // only for destinations that dedupe, otherwise it is just dropped from the
                        // cache.
                        if (dedupe)
                        {
                            oldEntity.CloseRemotely();
                        }
                    }
                    // Otherwise let overwrite happen
                }
                dict[key] = entity;
            }
        }
    }

    public void GetPlayerSocialGiftExchanges(List<string> playerIds, string itemId, long endTime, MarketV2.Callback<FetchMultiPlayerItemsResult> callback)
    {
        // A null item id means every item passes the item filter.
        bool getAll = itemId == null;
        MarketV2.Fetch.PlayerMarketItems(
            playerIds,
            (MarketV2.CallbackArgs<FetchMultiPlayerItemsResult> results) =>
            {
                // preprocess the results to remove things not matching our search criteria client side
                if (results != null && results.ResponseContainer != null && results.ResponseContainer.Data != null && results.ResponseContainer.Data.AllItems != null)
                results.ResponseContainer.Data.AllItems = results.ResponseContainer.Data.AllItems.Where(p =>
                {
                    MarketV2EntitySocial entity = p.GetEntity<MarketV2EntitySocial>();
                    // Keeps entities whose sender cooldown runs past endTime and that match the
                    // requested item, so the result lists exchanges still in cooldown.
                    return entity != null && GetEntityExpirationForSender(entity) > endTime && (entity.ItemId == itemId || getAll);
                }).ToList();
                callback(results);
            });
    }

    long GetEntityExpirationForSender(MarketV2EntitySocial entity)
    {
        if (entity != null && entity.ParentItem != null)
        {
            int coolDown = entity.HasTag("3xReacts") ? ReactsGetCoolDown() : GetCoolDown();
            // Example: created at 1000 with a 3600-second cooldown, the sender may send to that
            // recipient again from 4600.
            return entity.CreationTime + coolDown;
        }
        // An entity without a parent item gives -1, which is never later than a real endTime, so
        // it never counts as in cooldown.
        return -1;
    }

    public bool CanSendSocialEntityToPlayer(DestinationType destination, RequestType requestType, string playerId, long endTime)
    {
        Dictionary<string, long> dict = _timestampCache[(int)destination, (int)requestType];
        if (dict == null)
        {
            // No dictionary yet means nothing has been sent or fetched for this destination and
            // type, so every player is sendable.
            return true;
        }
        // Inclusive: a stored cooldown end equal to endTime already allows a resend.
        return !dict.ContainsKey(playerId) || dict[playerId] <= endTime; // if sender timestamp is less than the client time, they CAN resend
    }

    public int GetNumberOfPlayersInCooldown(DestinationType destination, RequestType requestType, long endTime, List<string> eligibleFriends = null)
    {
        Dictionary<string, long> dict = _timestampCache[(int)destination, (int)requestType];
        if (dict == null)
        {
            return 0;
        }

        int count = 0;
        foreach (KeyValuePair<string, long> entry in dict)
        {
            // Counts entries whose cooldown end is at or after endTime, and among those only
            // eligible friends when a list is given.
            if (entry.Value >= endTime)
            {
                if (eligibleFriends != null && !eligibleFriends.Contains(entry.Key))
                {
                    continue;
                }
                count++;
            }
        }
        return count;
    }

    private void ProcessSentGifts()
    {
        // Fetches the local player's own market items, keeping only those whose cooldown ends
        // after the current feature time, so only recipients still in cooldown are cached.
        GetPlayerSocialGiftExchanges(new List<string>{SVGameManager.PlayerIDString}, null, SVTime.CurrentUnixWithFeatureOffset(kFeatureTime), HandlePlayerSentResponse);
    }

    private void HandlePlayerSentResponse(MarketV2.CallbackArgs<FetchMultiPlayerItemsResult> results)
    {
        if (results == null || results.ResponseContainer == null || results.ResponseContainer.Data == null || results.ResponseContainer.Data.AllItems == null)
        {
            // A missing response still marks sent gifts as processed, so IsInitialized does not
            // wait forever on a failed fetch.
            _hasProcessedGifts = true;
            return;
        }
        foreach (MarketDataModel item in results.ResponseContainer.Data.AllItems)
        {
            if (item != null)
            {
                MarketV2EntitySocial entity = item.GetEntity<MarketV2EntitySocial>();
                if (entity != null)
                {
                    // A sent evergreen item that has already been bought but is not closed yet is
                    // closed from the owner's side.
                    if (IsEntityEvergreen(entity) && entity.HasBeenBought() && 
                            entity.ParentItem.State.Value != MarketV2ItemState.CLOSED)
                    {
                        // They sent one of these evergreen items that they actually need to have bought.
                        OwnerForceCloseRemotely(entity);
                    }

                    // The timestamp is cached for every returned entity, closed evergreen items
                    // included.
                    CachePlayerSentTimestamp(entity);
                }
            }
        }

        if (!_hasProcessedGifts)
        {
            _hasProcessedGifts = true;
        }
    }

    private Dictionary<string, T> GetDictFromDestinationRequestArray<T>(Dictionary<string, T>[,] arr, MarketV2EntitySocial entity, int destType = -1, int reqType = -1)
    {
        // -1 is a special value meaning just use the entity's type as the index
        if (entity != null)
        {
            if (destType < 0)
            {
                destType = GetIntDestinationForEntity(entity);
            }
            if (reqType < 0)
            {
                // Request type is never range-checked, but it comes from
                // GetRequestTypeFromEntityType, which only returns enum members.
                reqType = (int)GetRequestTypeFromEntityType(entity.ParentItem.GetEntityType());
            }
            // An out-of-range destination, including -1 from an unreadable tag, returns null
            // instead of throwing.
            if (destType < arr.GetLength(0) && destType >= 0)
            {
                Dictionary<string, T> dict = arr[destType, reqType];
                if (dict == null)
                {
                    // Inner dictionaries are created on first access and stored, which is how the
                    // null slots left by the constructor and by restore get filled.
                    dict = new Dictionary<string, T>();
                    arr[destType, reqType] = dict;
                }
                return dict;
            }
        }
        return null;
    }

    private void CachePlayerSentTimestamp(MarketV2EntitySocial entity)
    {
        Dictionary<string, long> cache = GetDictFromDestinationRequestArray(_timestampCache, entity);
        if (cache != null)
        {
            long newExpirationTime = GetEntityExpirationForSender(entity);
            // for multiple sends for the same dest-type-recipient, keep it in cooldown if any of them are in cooldown
            if (cache.ContainsKey(entity.TargetPlayerId))
            {
                // Example: a recipient with a cached end of 5000 receives another send ending at
                // 4600; 5000 is kept, so one long cooldown is not cut short by a shorter one.
                newExpirationTime = Math.Max(newExpirationTime, cache[entity.TargetPlayerId]);
            }
            // Keyed by target player id; CanSendSocialEntityToPlayer reads it with the same key.
            cache[entity.TargetPlayerId] = newExpirationTime;
        }
    }

    public void OwnerForceCloseRemotely(MarketV2EntitySocial entity, Action<MarketV2EntitySocial> callback = null)
    {
        if (entity == null || entity.ParentItem == null)
            return;

        // Only the owner may close the item; anyone else gets a null callback without a server
        // call.
        if (entity.ParentItem.OwnerId != SVGameManager.PlayerIDString)
        {
            if (callback != null)
                callback(null);
            return;
        }

        MarketV2.Item.Close(entity.ParentItem.MarketId,
            (cba) =>
            {
                MarketV2EntitySocial result = null;
                if (cba.Result == MarketV2.ServiceResult.SUCCESS &&
                    cba.ResponseContainer != null &&
                    cba.ResponseContainer.Data != null)
                {
                    MarketDataModel data = cba.ResponseContainer.Data;
                    // The server's returned item state is loaded back into the existing parent
                    // item, so callers holding this entity see it as closed.
                    entity.ParentItem.LoadJson(data.SaveJson());
                    result = entity;
                }
                if (callback != null)
                {
                    callback(result);
                }
            });
    }

    public bool IsBulkSendInProgress(RequestType reqType = RequestType.SendGift, DestinationType dest = DestinationType.INBOX)
    {
        // Indexed request type first and destination second, the same order
        // BulkSendSocialEntitiesToFriends uses to set and clear the flag.
        return _inflightBulkSends[(int)reqType, (int)dest];
    }

    public void BulkSendSocialEntitiesToFriends(IList<string> friendPids, String itemId, int amount = 1, RequestType reqType = RequestType.SendGift, DestinationType dest = DestinationType.INBOX, List<String> tags = null, Action<int> callback = null)
    {
        // Duplicates are removed first so that each friend gets one send and the countdown matches
        // the number of sends.
        friendPids = friendPids.Distinct().ToList<string>();
        // A second bulk send for the same type and destination, or an empty list, reports zero
        // successes right away without sending.
        if (IsBulkSendInProgress(reqType, dest) || friendPids.Count == 0)
        {
            if (callback != null)
            {
                callback(0);
            }
            return;
        }
        _inflightBulkSends[(int)reqType, (int)dest] = true;

        // Counts down as each send reports back. Example: 3 friends with results true, false, true
        // finish at 0 in flight and 2 successes.
        int numInFlight = friendPids.Count;
        int numSuccess = 0;

        Action<bool> jointCallback = (success) =>
            {
                numInFlight--;
                if (success)
                {
                    numSuccess++;
                }
                // Runs once, on the last response: logs, clears the in-flight flag, then calls the
                // callback and raises BulkSendComplete, in that order.
                if (numInFlight <= 0)
                {
                    SVDebugLog.SplunkLogDynamicSampled("SocialGiftManager sent " + numSuccess + " of " + friendPids.Count + " successfully", "SocialGiftManager", dest + ": " + itemId,
                        SVDebugLog.SplunkSampleId.SocialGifting_Logs);

                    _inflightBulkSends[(int)reqType, (int)dest] = false;
                    if (callback != null)
                    {
                        callback(numSuccess);
                    }
                    RaiseBulkSendComplete(reqType, dest);
                }
            };

        foreach (String playerId in friendPids)
        {
            // Every send shares jointCallback; a send skipped while offline reports false right
            // away and still counts down.
            Instance.SendSocialEntityToPlayerId(playerId, itemId, amount, reqType, dest, jointCallback, false, tags);
        }
    }

    // Populate the actual entity, and attempt to send to target player
    // Used by any Social Gift-accepting feature to send gifts
    public void SendSocialEntityToPlayerId(String targetPlayerId, String itemId, int amount = 1, RequestType reqType = RequestType.SendGift, DestinationType dest = DestinationType.INBOX, Action<bool> callback = null, bool isEvergreen = false, List<String> additionalTags = null)
    {
        // Checked per send, so a batch can partly fail if the connection drops midway.
        bool shouldSend = IsSocialGiftManagerActive();
        if (shouldSend)
        {
            String senderID = SVGameManager.PlayerIDString;
            List<String> tags = additionalTags ?? new List<string>();
            // The destination tag goes first in the tag list; GetIntDestinationForEntity reads it
            // back by its dest_ prefix on the receiving side.
            tags.Insert(0, ConvertDestinationToTag(dest));
            MarketV2EntitySocial entity;
            if (reqType == RequestType.SendGift)
            {
                entity = new MarketV2EntitySocial(senderID, targetPlayerId, itemId, amount, tags, (int)reqType);
            }
            else if (reqType == RequestType.SendInviteReward)
            {
                // Invite rewards use the MarketV2EntityInviteReward subclass; requests and gifts
                // share the base type and differ only by the request type integer.
                entity = new MarketV2EntityInviteReward(senderID, targetPlayerId, itemId, amount, tags, (int)reqType);
            }
            else
            {
                entity = new MarketV2EntitySocial(senderID, targetPlayerId, itemId, amount, tags, (int)reqType);
            }

            if (isEvergreen)
            {
                CreateEvergreenMarkeV2Item(entity, callback);
            }
            else
            {
                // Non-evergreen items get the server TTL that spans the receiver's unseen and
                // post-view windows.
                CreateMarketV2Item(entity, SocialGiftManager.ServerExpirySeconds, callback);
            }
        }
        else
        {
            if (callback != null)
            {
                callback(false);
            }
        }
    }

    public void RefreshReceivedSocialGifts(bool closeMultiples=false, Action<List<MarketV2EntitySocial>> callback=null)
    {
        String playerId = SVGameManager.PlayerIDString;
        // Searches for entities of this type addressed to the local player; the callback gets null
        // when no player id is known, which AddEntitiesToDict treats as nothing to add.
        QuerySocialEntitiesByPlayerId(playerId, (int)RequestType.SendGift, callback);
    }

    public void RefreshReceivedInviteRewards(bool closeMultiples=false, Action<List<MarketV2EntitySocial>> callback=null)
    {
        String playerId = SVGameManager.PlayerIDString;
        QuerySocialEntitiesByPlayerId(playerId, (int)RequestType.SendInviteReward, callback);
    }

    public void RefreshReceivedSocialRequests(bool closeMultiples=false, Action<List<MarketV2EntitySocial>> callback=null)
    {
        String playerId = SVGameManager.PlayerIDString;
        QuerySocialEntitiesByPlayerId(playerId, (int)RequestType.RequestGift, callback);
    }

    private void CreateMarketV2Item(MarketV2EntitySocial socialItem, int ttl, Action<bool> callback=null)
    {
        MarketV2.Item.Create(
                "limited",
                1,
                1,
                ttl,
                socialItem,
                (cba) =>
                {
                    HandleMarketCreate(socialItem, cba, callback);
                }
            );
    }

    private void CreateEvergreenMarkeV2Item(MarketV2EntitySocial socialItem, Action<bool> callback=null)
    {
        MarketV2.Item.CreateEvergreen(
                1,
                socialItem,
                (cba) =>
                {
                    HandleMarketCreate(socialItem, cba, callback);
                }
            );
    }

    private void HandleMarketCreate(MarketV2EntitySocial socialItem, MarketV2.CallbackArgs<MarketDataModel> cba, Action<bool> callback)
    {
        bool success = false;
        if (cba.Result == MarketV2.ServiceResult.SUCCESS &&
            cba.ResponseContainer != null &&
            cba.ResponseContainer.Data != null)
        {
            success = true;
            MarketDataModel item = cba.ResponseContainer.Data;
            if (item != null)
            {
                // The cooldown is recorded from the entity the server returns, so
                // CanSendSocialEntityToPlayer blocks this recipient without waiting for the next
                // sent-items fetch.
                CachePlayerSentTimestamp(item.GetEntity<MarketV2EntitySocial>());
            }
        }
        if (callback != null)
        {
            callback(success);
        }
    }

    private void QuerySocialEntitiesByPlayerId(String playerId, int entityType, Action<List<MarketV2EntitySocial>> callback)
    {
        if (String.IsNullOrEmpty(playerId))
        {
            // error
            if (callback != null)
            {
                // A null list, unlike the empty list sent after a failed search, marks that no
                // search was made.
                callback(null);
            }
            return;
        }

        MarketV2.Search.SocialEntityQuery(
            playerId,
            entityType,
            (cba) =>
            {
                List<MarketV2EntitySocial> requests = new List<MarketV2EntitySocial>(0);
                List<MarketDataModel> items = null;
                // A failed search still calls back with an empty list, so the refresh chain in
                // RefreshSocialCaches keeps going.
                if (cba.Result == MarketV2.ServiceResult.SUCCESS)
                {
                    if (cba.ResponseContainer.Data != null)
                    {
                        items = cba.ResponseContainer.Data.Items;
                        if (items != null && items.Count > 0)
                        {
                            foreach (MarketDataModel item in items)
                            {
                                if (item != null)
                                {
                                    MarketV2EntitySocial entity = item.GetEntity<MarketV2EntitySocial>();
                                    if (entity != null)
                                    {
                                        // Entities without an item id are dropped before they
                                        // reach the caches.
                                        if (string.IsNullOrEmpty(entity.ItemId))
                                        {
                                            continue;
                                        }
                                        requests.Add(entity);
                                    }
                                }
                            }
                        }
                    }
                }
                if (callback != null)
                {
                    callback(requests);
                }
            }
        );
    }

    public BlobSaveDictionary GetBlobDataToSave()
    {
        BlobSaveDictionary blob = new BlobSaveDictionary();

        BlobSaveList dest_list = new BlobSaveList();
        // "v" is saved as a list per destination of lists per request type, with null for empty
        // slots, so positions line up with the array indices on restore.
        for (int i = 0; i < _marketItemViewedTimestamps.GetLength(0); i++)
        {
            BlobSaveList request_list = new BlobSaveList();
            for (int j = 0; j < _marketItemViewedTimestamps.GetLength(1); j++)
            {
                Dictionary<string, long> dict = _marketItemViewedTimestamps[i, j];
                if (dict != null && dict.Count > 0)
                {
                    request_list.Add(new BlobSaveDictionary(dict.GetEnumerator()));
                }
                else
                {
                    request_list.Add((BlobSaveDictionary)null);
                }
            }
            dest_list.Add(request_list);
        }
        blob.Add("v", dest_list);

        // "npf" is one entry per destination, null where no counts exist.
        BlobSaveList numFriends_list = new BlobSaveList();
        for (int i = 0; i < _numGiftsAcceptedPerFriend.Length; i++)
        {
            Dictionary<string, int> friend_dict = _numGiftsAcceptedPerFriend[i];
            if (friend_dict != null && friend_dict.Count > 0)
            {
                numFriends_list.Add(new BlobSaveDictionary(friend_dict.GetEnumerator()));
            }
            else
            {
                numFriends_list.Add((BlobSaveDictionary)null);
            }
        }
        blob.Add("npf", numFriends_list);

        blob.Add("ac", new BlobSaveDictionary(_marketItemAcceptTimestamps.GetEnumerator()));
        // Saved so the new-day check in UpdateLastSessionStartTime still works across restarts.
        blob.Add("lt", _lastSessionStartTime);

        return blob;
    }

    public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
    {
        // Viewed marketIds
        List<List<object>> dest_list = membersAndValues.GetList<List<object>>("v");
        if (dest_list != null)
        {
            // Both bounds are checked, so a blob with fewer or more slots than the current enums
            // fills only the slots they share; slots saved as null keep their current contents.
            for (int i = 0; i < _marketItemViewedTimestamps.GetLength(0) && i < dest_list.Count; i++)
            {
                List<object> reqType_list = dest_list[i];
                for (int j = 0; j < _marketItemViewedTimestamps.GetLength(1) && j < reqType_list.Count; j++)
                {
                    Dictionary<string, object> dict = reqType_list[j] as Dictionary<string, object>;

                    if (dict != null)
                    {
                        Dictionary<string, long> pruned_dict = new Dictionary<string, long>();
                        // Remove any timestamps that wouldn't be in our dicionary from Companion
                        foreach (KeyValuePair<string, object> entry in dict)
                        {
                            long timestamp = dict.GetOrDefault(entry.Key, 0L);
                            // Drops view timestamps older than the server item lifetime. Example:
                            // with a 259200-second lifetime, a view at 1000 is kept only while the
                            // feature time is below 260200.
                            if (timestamp + SocialGiftManager.ServerExpirySeconds > SocialGiftManager.FeatureTime)
                            {
                                pruned_dict.Add(entry.Key, timestamp);
                            }
                        }
                        _marketItemViewedTimestamps[i, j] = pruned_dict;
                    }
                }
            }
        }

        // Accepted gifts per friend
        List<object> numFriends_list = membersAndValues.GetList<object>("npf");
        if (numFriends_list != null)
        {
            for (int i = 0; i < _numGiftsAcceptedPerFriend.Length && i < numFriends_list.Count; i++)
            {
                Dictionary<string, object> friend_dict = numFriends_list[i] as Dictionary<string, object>;
                if (friend_dict != null)
                {
                    // Remove any that wouldn't be in our dicionary from Companion
                    Dictionary<string, int> pruned_dict = new Dictionary<string, int>();
                    foreach (KeyValuePair<string, object> entry in friend_dict)
                    {
                        int numGifts = friend_dict.GetOrDefault(entry.Key, 0);
                        // Zero or unreadable counts are dropped, so only senders who actually gave
                        // gifts are restored.
                        if (numGifts > 0) // If FeatureTime resets before this does, set to zero before then so this rule is in effect.
                        {
                            pruned_dict.Add(entry.Key, numGifts);
                        }
                    }
                    _numGiftsAcceptedPerFriend[i] = pruned_dict;
                }
            }
        }

        // Accepted market times
        Dictionary<string, object> acceptTimes = membersAndValues.GetDictionary<string, object>("ac");
        if (acceptTimes != null)
        {
            foreach (KeyValuePair<string, object> entry in acceptTimes)
            {
                // Accepted market ids follow the same age rule as view timestamps, which is the
                // only place entries are removed from this dictionary.
                long timestamp = acceptTimes.GetOrDefault(entry.Key, 0L);
                if (timestamp + SocialGiftManager.ServerExpirySeconds > SocialGiftManager.FeatureTime)
                {
                    _marketItemAcceptTimestamps.Add(entry.Key, timestamp);
                }
            }
        }
        // Missing "lt" restores 0, which the next UpdateLastSessionStartTime treats as a new day.
        _lastSessionStartTime = membersAndValues.GetOrDefault("lt", 0L);
    }

    private void AppendDebugLog(String msg)
    {
    }
}
