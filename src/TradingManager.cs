/*
 * Acts as the scene's single entry point for trading. It keeps a static instance, owns a lazily
 * created TradingService, and forwards offer actions to that service, wrapping each caller's
 * failure callback. Once StartupInitializer has run, the service's cache holds the shared state:
 * the advertise cooldown, the last sync time and the cached advertised list. Advertised offers
 * come from one AdvertisedOffersSearch at a time. On completion the cache is replaced and sellers
 * missing from the new list are released. A coroutine then waits out the refresh interval, fetches
 * again and passes the results to BackgroundFoundOffersNotification.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// limit the scope of references to DRAVALIN to the purchasing service to limit having to replace DRAVALIN at a later date.


public class TradingManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null before the first and after the second.
    /// </summary>
    private static TradingManager _instance = null;
    
    /// <summary>
    /// Default segment count. A runtime value under ZRT_KEY_NUM_SEARCH_SEGMENTS overrides it, both
    /// for offer placement in GetSegment and for the search windows.
    /// </summary>
    public const int NUM_SEARCH_SEGMENTS = 128;

    // can't pull the number of items per search or the refresh rate at init
    // server side considers this when returning items for the advertised offer bucket call
    private const int NUM_ITEMS_RETURNED_PER_SEARCH = 17;
    /// <summary>
    /// These defaults, in seconds, apply when the matching runtime keys below hold no value.
    /// </summary>
    private const int ADVERTISED_OFFER_REFRESH_SECONDS = 120;
    private const int ADVERTISE_COOLDOWN_SECONDS = 120;

    public const string ZRT_KEY_NUM_SEARCH_SEGMENTS = "Auction_Num_Search_Segments";
    private const string ZRT_KEY_NUM_ITEMS_RETURNED_PER_SEARCH = "Auction_Num_Items_Returned_Per_Search";
    private const string ZRT_KEY_ADVERTISED_OFFER_REFRESH_SECONDS = "Auction_Advertised_Offer_Refresh_Seconds";
    private const string ZRT_KEY_ADVERTISE_COOLDOWN_SECONDS = "Auction_Advertise_Cooldown_Seconds";

    public delegate void FoundOffers(List<TradingOffer> offers);
    /// <summary>
    /// Receives the results of refreshes started by CountdownToNextRefresh rather than by a direct
    /// caller.
    /// </summary>
    public FoundOffers BackgroundFoundOffersNotification;

    private TradingService _service;
    /// <summary>
    /// Null until StartupInitializer runs. Methods that check it do nothing before then, while
    /// CloseAllOffers, the fetch methods and ReleaseAdvertisedList read it without a check.
    /// </summary>
    private TradingService.TradingCache _cacheData;
    /// <summary>
    /// The search in flight, if any. While it is non-null, new fetch requests join it instead of
    /// starting another search.
    /// </summary>
    private AdvertisedOffersSearch _search;

    public static TradingManager Instance
    {
        get
        {
            return _instance;
        }
        private set
        {
            _instance = value;
        }
    }

    private void SendBackgroundFoundOffersNotification(List<TradingOffer> offers) {
        if (BackgroundFoundOffersNotification != null) {
            BackgroundFoundOffersNotification.Invoke(offers);
        }
    }

    private TradingService Service
    {
        get
        {
            // Created on first use, so reads before Awake or after OnDestroy still get a service.
            if(_service == null)
            {
                _service = new TradingService();
            }
            return _service;
        }
        set
        {
            _service = value;
        }
    }

    // to be used outside of trading instead of Service.
    public TradingService service
    {
        get
        {
            return Service;
        }
    }

    private int advertiseOfferRefreshSeconds {
        get {
            return SVZRuntime.GetOrDefault(ZRT_KEY_ADVERTISED_OFFER_REFRESH_SECONDS, ADVERTISED_OFFER_REFRESH_SECONDS);
        }
    }

    private int sizePerSearch {
        get {
            return SVZRuntime.GetOrDefault(ZRT_KEY_NUM_ITEMS_RETURNED_PER_SEARCH, NUM_ITEMS_RETURNED_PER_SEARCH);
        }
    }

    private void Awake()
    {
        Instance = this;
        Service = new TradingService();
        // Service setup and the cache lookup wait until the startup manager runs
        // StartupInitializer with these dependency types.
        SVStartupManager.AddInitializer(StartupInitializer, GetDependencies());
    }

    private void OnDestroy()
    {
        // clean up the singleton
        Instance = null;
        // clean up sub-objects (since this class is instanced as a hierarchy)
        if(Service != null)
        {
            Service.Destroy();
            Service = null;
        }
        if (_search != null)
        {
            // Disposing the search drops its callbacks, so a late completion has nothing to call
            // on this destroyed object.
            _search.Dispose();
            _search = null;
        }
    }

    public Dictionary<string, TradingOffer>.ValueCollection GetPendingCreateOffers()
    {
        return Service.GetPendingCreateOffers();
    }

    public TradingOffer CreateOffer(string itemId, int quantity, int price, string costItem,
        bool allianceOnly, bool advertise, bool autoBuy, int autobuyTime, Action<TradingOffer, TradingService.AuctionError> failCallback = null)
    {
        string id = Service.GetNextOfferID();
        List<string> buyerZids = new List<string>();
        // Offers start with no buyers and a random segment from the same space that the advertised
        // search scans.
        TradingOffer newOffer = TradingOffer.CreateOffer(
            id, itemId, buyerZids, quantity, price, costItem, allianceOnly, advertise, autoBuy, autobuyTime, GetSegment());
        PostOffer(newOffer, advertise, "simple", null, failCallback);
        return newOffer;
    }

    public static int GetSegment()
    {
        // Unity's integer Range excludes the max, so with the default of 128 this yields 0 to 127.
        return UnityEngine.Random.Range(0, SVZRuntime.GetOrDefault(ZRT_KEY_NUM_SEARCH_SEGMENTS, NUM_SEARCH_SEGMENTS));
    }

    public void PostOffer(TradingOffer offer, bool advertise, string style, TradingService.UserProc onSuccess, Action<TradingOffer, TradingService.AuctionError> failCallback = null)
    {
        if(offer == null || offer.id.IsNullOrEmpty()) return;
        // Always returns false after forwarding the failure. If the post was advertised, the
        // cooldown is first reset to 0 so advertising is open again.
        TradingService.HandleOfferFailure failure = (failedOffer, error) => {
            // if the failure to post to the open market changed our local idea of the advertise cooldown, reset that cooldown
            if (advertise)
            {
                ResetNextPostAdvertiseCooldown();
            }
            if (failCallback != null)
            {
                failCallback(failedOffer, error);
            }
            return false;
        };
        Service.PostOffer(offer, onSuccess, failure, style);
        // The cooldown starts as soon as the post is sent, not when it succeeds.
        if (advertise)
        {
            StartNextPostAdvertiseCooldown();
        }
    }

    public void CollectOffer(TradingOffer offer, TradingService.UserProc onSuccess, Action<TradingOffer, TradingService.AuctionError> failCallback = null)
    {
        if(offer == null || offer.id.IsNullOrEmpty()) return;
        TradingService.HandleOfferFailure failure = (failedOffer, error) => {
            if (failCallback != null)
            {
                failCallback(failedOffer, error);
            }
            return false;
        };
        Service.CollectOffer(offer, onSuccess, failure);
    }

    public void BuyOffer(TradingOffer offer, Action<TradingOffer, TradingService.AuctionError> failCallback = null, TradingService.UserProc onSuccess = null)
    {
        if (offer == null) return;
        if (offer.itemId == null) return;
        TradingService.HandleOfferFailure failure = (failedOffer, error) => {
            if (failCallback != null)
            {
                failCallback(failedOffer, error);
            }
            return false;
        };
        Service.BuyOffer(offer, failure, onSuccess);
    }

    public void CloseAllOffers()
    {
        List<TradingOffer> offerList = null;
        if (_cacheData.zidToOfferList.TryGetValue(TradingService.PlayerId, out offerList))
        {
            // Iterating from the end keeps the remaining indices valid if an entry is removed from
            // offerList while the loop runs.
            for (int i=offerList.Count -1; i >=0; i--)
            {
                TradingOffer eachOffer = offerList[i];
                if (eachOffer != null)
                {
                    // Purchased offers are collected and the rest are closed, with no success or
                    // failure callbacks.
                    if (eachOffer.IsPurchased)
                    {
                        CollectOffer(eachOffer, null, null);
                    }
                    else
                    {
                        Service.CloseOffer(eachOffer, null, null);
                    }
                }
            }
        }
    }

    public void CloseOffer(TradingOffer offer, TradingService.UserProc onSuccess, Action<TradingOffer, TradingService.AuctionError> failCallback = null)
    {
        TradingService.HandleOfferFailure failure = (failedOffer, error) => {
            if (failCallback != null)
            {
                failCallback(failedOffer, error);
            }
            return false;
        };
        Service.CloseOffer(offer, onSuccess, failure);
    }

    public void CancelOffer(TradingOffer offer, TradingService.UserProc onSuccess, Action<TradingOffer, TradingService.AuctionError> failCallback = null)
    {
        TradingService.HandleOfferFailure failure = (failedOffer, error) => {
            if (failCallback != null)
            {
                failCallback(failedOffer, error);
            }
            return false;
        };
        Service.CancelOffer(offer, onSuccess, failure);
    }

    public void ClaimOffer(TradingOffer offer, TradingService.UserProc onSuccess, Action<TradingOffer, TradingService.AuctionError> failCallback = null)
    {
        TradingService.HandleOfferFailure failure = (failedOffer, error) => {
            if (failCallback != null)
            {
                failCallback(failedOffer, error);
            }
            return false;
        };
        Service.ClaimOffer(offer, onSuccess, failure);
    }

    public void AdvertiseOffer(TradingOffer offer, bool advertise, int duration = 10800)
    {
        // Any failure clears the advertise cooldown. Nothing else reaches the caller, since this
        // method takes no failure callback.
        TradingService.HandleOfferFailure failure = (failedOffer, error) => {
            ResetNextPostAdvertiseCooldown();
            return false;
        };
        // advertising market items is part of the post limit
        if (advertise)
        {
            // Posting an advertised offer counts against the same cooldown, started before the
            // request is sent.
            StartNextPostAdvertiseCooldown();
        }
        Service.AdvertiseOffer(offer, advertise, duration, failure);
    }

    public void FetchAdvertisedOffers(TradingManager.FoundOffers callback, Action error = null, bool force = false, int size = -1)
    {
        // A size of -1 means the configured number of items per search.
        if(size == -1) size = sizePerSearch;
        // A running search also takes this callback, whatever the cache age or the force flag.
        if (_search != null)
        {
            _search.AddCompleteCallback(callback);
        }
        else if (_cacheData.lastAdvertisedListSyncTime + advertiseOfferRefreshSeconds < SVTime.CurrentUnix() || force 
            || _cacheData.advertisedOffers.Count == 0)
        {
            // AdvertisedSearchComplete is added first, so the cache, sync time and _search are
            // updated before the caller's callback sees the list.
            FoundOffers proc = new FoundOffers(AdvertisedSearchComplete);
            proc += callback;
            _search = new AdvertisedOffersSearch(SVLevelManager.Instance.Level, 
                size, SVZRuntime.GetOrDefault(ZRT_KEY_NUM_SEARCH_SEGMENTS, NUM_SEARCH_SEGMENTS), 
                proc
            );
            // Failure clears _search so the next fetch starts a new search instead of joining one
            // that has ended.
            Action<ITradingSearch> failure = (s) => {
                if (error != null)
                {
                    error();
                }
                _search = null;
            };
            Service.Search(_search, failure, false);
        }
        else if (callback != null)
        {
            // Reached only when the cache is fresh. With a last sync of 1000 and a 120 second
            // interval, a call at 1120 lands here, while a call at 1121 starts a search.
            callback(_cacheData.advertisedOffers);
        }
    }

    /// <summary>
    /// Follows the same flow as FetchAdvertisedOffers and shares its _search, cache and sync time,
    /// so either method may join or be answered by the other; only the service call differs.
    /// </summary>
    public void FetchRandomGlobalOffers(TradingManager.FoundOffers callback, Action error = null, bool force = false, int size = -1) {
        if (size == -1) size = sizePerSearch;
        if (_search != null) {
            _search.AddCompleteCallback(callback);
        } else if (_cacheData.lastAdvertisedListSyncTime + advertiseOfferRefreshSeconds < SVTime.CurrentUnix() || force
            || _cacheData.advertisedOffers.Count == 0) {
            FoundOffers proc = new FoundOffers(AdvertisedSearchComplete);
            proc += callback;
            _search = new AdvertisedOffersSearch(SVLevelManager.Instance.Level,
                size, SVZRuntime.GetOrDefault(ZRT_KEY_NUM_SEARCH_SEGMENTS, NUM_SEARCH_SEGMENTS),
                proc
            );
            Action<ITradingSearch> failure = (s) => {
                if (error != null) {
                    error();
                }
                _search = null;
            };
            Service.SearchRandomOffers(_search, failure, false);
        } else if (callback != null) {
            callback(_cacheData.advertisedOffers);
        }
    }

    public void SpeedUpNextGlobalOfferTime()
    {
        if(_cacheData != null)
        {
            // A value of -1 places the last sync far in the past, so the next fetch searches and
            // SecondsUntilNextSync returns 0.
            _cacheData.lastAdvertisedListSyncTime = -1;
        }
    }

    public void UpdateNextGlobalOfferTime()
    {
        if(_cacheData != null)
        {
            _cacheData.lastAdvertisedListSyncTime = SVTime.CurrentUnix();
        }
    }

    public long GetNextPostAdvertiseTime()
    {
        // Returns -1 before the cache is set and 0 after a reset.
        return _cacheData == null ? -1 : _cacheData.nextAdvertisePostTime;
    }

    public void StartNextPostAdvertiseCooldown()
    {
        if(_cacheData != null)
        {
            // For example, now 5000 with the default cooldown of 120 gives 5120.
            _cacheData.nextAdvertisePostTime = SVTime.CurrentUnix() + SVZRuntime.GetOrDefault(ZRT_KEY_ADVERTISE_COOLDOWN_SECONDS, ADVERTISE_COOLDOWN_SECONDS);
        }
    }

    public void ResetNextPostAdvertiseCooldown()
    {
        if (_cacheData != null)
        {
            _cacheData.nextAdvertisePostTime = 0;
        }
    }

    public int SecondsUntilNextSync()
    {
        long now = SVTime.CurrentUnix();
        // Clamped at 0 once overdue: last sync 1000, interval 120 and now 1050 give 70, while now
        // 1200 gives 0. Returns 0 before startup.
        return _cacheData != null ? Mathf.Max(0, (int)(_cacheData.lastAdvertisedListSyncTime + advertiseOfferRefreshSeconds - now)) : 0;
    }

    private void AdvertisedSearchComplete(List<TradingOffer> offers)
    {
        if (offers != null)
        {
            // Sellers of old offers missing from the new list are released before the cache takes
            // the new list. A null result leaves the cached list as it was but still counts as a
            // sync.
            ReleaseAdvertisedList(offers);
            if (_cacheData != null)
            {
                _cacheData.advertisedOffers = offers;
            }
        }
        UpdateNextGlobalOfferTime();
        _search = null;
        // Each completed search starts a new countdown, which keeps the periodic refresh going.
        StartCoroutine(CountdownToNextRefresh());
    }

    private void ReleaseAdvertisedList(List<TradingOffer> offers)
    {
        if (_cacheData.advertisedOffers != null)
        {
            // find any users which do not exist in the new search and release them
            for (int i = 0, nOldSegments = _cacheData.advertisedOffers.Count; i < nOldSegments; i++)
            {
                var oldOffer = _cacheData.advertisedOffers[i];
                // Matching uses List.Contains, so an offer that is still in the new results is
                // skipped and its seller is not released.
                if(offers != null && offers.Contains(oldOffer))
                {
                    continue;
                }
                Service.ReleaseUnreservedUser(oldOffer.sellerZid);
            }
        }
        // Cleared here; when _cacheData exists, AdvertisedSearchComplete stores the new list right
        // after.
        _cacheData.advertisedOffers = null;
    }

    public IEnumerator StartupInitializer()
    {
        // The service is initialized before CacheData is read, and the rest of the class depends
        // on that cache.
        Service.Initialize(DRAVALINPackageManager.ServicesCommon.Client);
        _cacheData = Service.CacheData;
        
        // Start listening for server side notifications
        TradingNotifications.SendStartedNotification();

        // Ends after a single step, with all its work done synchronously.
        yield break;
    }

    public IEnumerator CountdownToNextRefresh()
    {
        // Polls once per frame until the refresh interval has passed.
        while (SecondsUntilNextSync() > 0)
        {
            yield return null;
        }        
        // By now the cache is stale, so this either starts a search or joins a running one, and
        // the results go to the background listeners.
        FetchAdvertisedOffers(new FoundOffers((offers) => { SendBackgroundFoundOffersNotification(offers); }), null);
    }

    public Type[] GetDependencies()
    {
        // Passed to the startup manager with StartupInitializer as its dependency list.
        return new[] { typeof(SVZRuntime), typeof(SVZDKInitializer), typeof(SVWellezoAuthInitializer) };
    }
}
