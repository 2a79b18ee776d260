using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using Legacy.Wellezo.Dravalin;
using Solid.State;

/// <summary>
/// Manager in charge of managing/initializing/tracking various things related
/// to Market V2 and the Marketplace in general.
/// </summary>
public class MarketV2Manager : MonoBehaviour
{
   // Singleton.
   private static MarketV2Manager _instance = null;
   /// <summary>
   /// Reference count per followed player id. A key exists only while its count is at least 1; the
   /// server is called only when a key is first added or its last use is released.
   /// </summary>
   private static Dictionary<string, int> _followedPlayerCounts = new Dictionary<string, int>();
   /// <summary>
   /// Reference count per watched item id, with the same rule as the followed players: at least 1
   /// while present, and only the first and last use reach the server.
   /// </summary>
   private static Dictionary<string, int> _watchedItemCounts = new Dictionary<string, int>();
   private static SVZoomClient _zoomClient = null;
   private static bool _startupInitializationComplete = false;
   private static SolidMachine<StateTransitions> _initMachine = null;
   /// <summary>
   /// Waits until three things are true: the network is online, the startup initializer has run,
   /// and a DRAVALIN session exists. Any of the three can become true last, so each one's event re-runs
   /// the check.
   /// </summary>
   public class StateStartup : CommonStateBase<SolidMachine<StateTransitions>>
   {
      protected override void DoEntering()
      {
         NetStatus.ConnectionUpdated += CheckForCompletion;
         OnStartupInitializationComplete += CheckForCompletion;
         TormeVexNotifications.Authenticate += OnAuthenticated;
         // Checks at once on entry, because all three conditions may already hold and none of the
         // events would fire again.
         CheckForCompletion();
      }
      
      protected override void DoExiting()
      {
         NetStatus.ConnectionUpdated -= CheckForCompletion;
         OnStartupInitializationComplete -= CheckForCompletion;
         TormeVexNotifications.Authenticate -= OnAuthenticated;
      }
      
      private void OnAuthenticated(WellezoUsersession session, bool autoFlag)
      {
         CheckForCompletion();
      }
      
      private void CheckForCompletion()
      {
         bool isNetworkReady = NetStatus.IsOnline();
         bool isStartupInitializationComplete = _startupInitializationComplete;
         bool isDRAVALINReady = DapiClientV2.Singleton != null && DapiClientV2.Singleton.CurrentSessionObject != null;
         
         if (isNetworkReady && isStartupInitializationComplete && isDRAVALINReady)
         {
            // Clears every server-side follow before going idle. The local counts are kept, so the
            // follows can be restored from them later.
            _context.Trigger(StateTransitions.UnfollowAll);
         }
      }
   }
   /// <summary>
   /// Retries through the base class. Leaving this state needs a successful UnfollowAll; a failure
   /// only calls failureCallback.
   /// </summary>
   public class StateUnfollowAll : CommonStateRetryNetworkAction<SolidMachine<StateTransitions>>
   {
      protected override void ExecuteNetworkAction(Action failureCallback)
      {
         Legacy.Wellezo.Dravalin.MarketV2.Track.UnfollowAllPlayers(cba =>
         {
            if (cba.Result == Legacy.Wellezo.Dravalin.MarketV2.Result.Success)
            {
               _context.Trigger(StateTransitions.Idle);
            }
            else if (failureCallback != null)
            {
               failureCallback.Invoke();
            }
         });
      }
   }
   public class StateIdle : CommonStateBase<SolidMachine<StateTransitions>>
   {
      protected override void DoEntering()
      {
         AllianceManager.CurrentAllianceChanged += OnCurrentAllianceChanged;
         // Entering Idle raises OnFullyInitialized, which calls RefollowAll. This happens on the
         // first startup and again after each ReInitialize.
         RaiseOnFullyInitialized();
      }
      protected override void DoExiting()
      {
         AllianceManager.CurrentAllianceChanged -= OnCurrentAllianceChanged;
      }
      private void OnCurrentAllianceChanged()
      {
         // A change of alliance sends the machine back to Startup. That clears the follows on the
         // server and then restores them from the local counts.
         _context.Trigger(StateTransitions.ReInitialize);
      }
   }
   public enum StateTransitions
   {
      UnfollowAll,
      Idle,
      ReInitialize
   }
   
   ///
   /// Notification when the market system has been initialized via Startup Initializer.
   ///
   private static event Action OnStartupInitializationComplete;
   
   /// <summary>
   /// Notification when the market system has fully initialized.
   /// 
   /// Use CRUD API's to deal with interacting with market data after this fires.
   /// </summary>
   public static event Action OnFullyInitialized;
   
   private static void RaiseOnFullyInitialized()
   {
      if (OnFullyInitialized != null)
      {
         OnFullyInitialized();
         
      }
   }
   
   public static event Action LostFollowers;
   
   private static void RaiseLostFollowers()
   {
      if (LostFollowers != null)
      {
         LostFollowers();
      }
   }

   public static event Action<string, string, Dictionary<string, object>> OnZoomUpdatedItem;
   
   public static event Action<Legacy.Wellezo.Dravalin.MarketV2Entity.MarketV2EntityType, Legacy.Wellezo.Dravalin.MarketV2Model.MarketDataModel> OnZoomCreatedItem;

   ///
   /// True only when our network connection is online and we have an established
   /// session from DRAVALIN.
   ///
   private static bool IsNetworkReady
   {
      get
      {
         return NetStatus.IsOnline() &&
                Legacy.Wellezo.Dravalin.DapiClientV2.Singleton != null &&
                Legacy.Wellezo.Dravalin.DapiClientV2.Singleton.CurrentSessionObject != null;
      }
   }
   
   #region Unity MonoBehaviour Functions
   private void Awake()
   {
      // The machine and the counts are static. A second instance replaces _instance and builds a
      // new machine without stopping the old one.
      _instance = this;
      SetupInitStateMachine();
      
      SVEntityChunkManager.LoadAddedEntitiesCompleteLate += OnEntitiesLoaded;
      
      OnFullyInitialized += RefollowAll;
      
      // The other initializers are passed as dependencies, so StartupInitializer runs only after
      // those have finished.
      SVStartupManager.AddInitializer(new SVInitializerCoroutine(StartupInitializer),
                                      new object[] {typeof(SVZRuntime), typeof(SVZDKInitializer), typeof(SVWellezoAuthInitializer) });
   }

   /// <summary>
   /// Allows two attempts in total. For example, 2 fails, then 1 fails, and only then are the
   /// counts cleared.
   /// </summary>
   private void RefollowAll() { RefollowAll(2); }
   private void RefollowAll(int retryCount)
   {
      if (retryCount <= 0) { return; }

      Legacy.Wellezo.Dravalin.MarketV2.Track.FollowPlayers(
         new List<string>(_followedPlayerCounts.Keys),
         cba =>
      {
         if (cba.Result != Legacy.Wellezo.Dravalin.MarketV2.Result.Success)
         {
            if (retryCount <= 1)
            {
               // When the last attempt fails, the local counts no longer match the server. They
               // are dropped and listeners are told through LostFollowers.
               _followedPlayerCounts.Clear();
               RaiseLostFollowers();
            }
            else
            {
               RefollowAll(retryCount - 1);
            }
            
         }
      });
   }
   
   public IEnumerator StartupInitializer()
   {
      // The flag is set before the event is raised, so CheckForCompletion sees it as true when it
      // runs from this event.
      _startupInitializationComplete = true;
      
      if (OnStartupInitializationComplete != null)
      {
         OnStartupInitializationComplete();
         
      }
      
      yield break;
   }
   
   private void OnDestroy()
   {
      _instance = null;
      CleanupInitStateMachine();
      
      SVEntityChunkManager.LoadAddedEntitiesCompleteLate -= OnEntitiesLoaded;
   }
   #endregion
   
   /// <summary>
   /// Fired after entitties finished loaded.
   /// </summary>
   public void OnEntitiesLoaded()
   {
      // The client is looked up every time entities finish loading, and MessageReceived is moved
      // from the previous client to this one, so each message is delivered once.
      if (_zoomClient != null) { _zoomClient.MessageReceived -= OnZoomMessageReceived; }
      _zoomClient = SVZoomClient.Instance;
      if (_zoomClient != null)
      {
         // Join appropriate zoom accounts.
         _zoomClient.AddFriend("AuctionService", false);
         
         // Hook to Zoom Messaging and hook our market update message.
         _zoomClient.MessageReceived += OnZoomMessageReceived;
      }
   }
   
   #region Public API
   
   /// <summary>
   /// Generic function to follow a single Player with a Callback.
   /// </summary>
   /// <param name="playerId">Player ID.</param>
   /// <param name="callback">Callback.</param>
   public static void FollowPlayer(string playerId, Action<bool> callback = null)
   {
      if (string.IsNullOrEmpty(playerId))
      {
         if (callback != null) { callback(false); }
         return;
      }
      
      // If this player is already followed, just register usage and leave.
      if (_followedPlayerCounts.ContainsKey(playerId))
      {
         RegisterFollowedPlayer(playerId);
         
         if (callback != null) { callback(true); }
         return;
      }
      
      Legacy.Wellezo.Dravalin.MarketV2.Track.FollowPlayer(playerId, cba =>
      {
         bool success = cba.Result == Legacy.Wellezo.Dravalin.MarketV2.Result.Success;
         
         // Only register market v2 tracking if the tracking was successful.
         if (success)
         {
            // The count is added only after the server succeeds. Two calls made before the first
            // reply both reach the server, and each adds 1.
            RegisterFollowedPlayer(playerId);
         }
         
         if (callback != null) { callback(success); }
      });
   }
   
   /// <summary>
   /// Generic function to follow multiple Players with a Callback.
   /// </summary>
   /// <param name="playerIds">Player IDs.</param>
   /// <param name="callback">Callback.</param>
   public static void FollowPlayers(IEnumerable<string> playerIds, Action<bool> callback = null)
   {
      List<String> pidsToFollow = new List<string>(0);
      if (playerIds != null)
      {
         foreach (var pid in playerIds)
         {
            // Empty ids and duplicates are dropped, so each id is sent once and counted once.
            if (!string.IsNullOrEmpty(pid) && !pidsToFollow.Contains(pid))
            {
               pidsToFollow.Add(pid);
            }
         }
      }
      
      if (pidsToFollow.Count <= 0)
      {
         if (callback != null) { callback(false); }
         return;
      }
      
      Legacy.Wellezo.Dravalin.MarketV2.Track.FollowPlayers(pidsToFollow, cba =>
                                                    {
         bool success = cba.Result == Legacy.Wellezo.Dravalin.MarketV2.Result.Success;
         
         // Only register market v2 tracking if the tracking was successful.
         if (success)
         {
            // A successful batch adds 1 for every id, including ids already counted. A later
            // UnfollowPlayers of the same batch then only lowers those counts back.
            foreach (var pid in pidsToFollow)
            {
               RegisterFollowedPlayer(pid);
            }
         }
         
         if (callback != null) { callback(success); }
      });
   }
   
   /// <summary>
   /// Generic function to unfollow a single Player with a Callback.
   /// </summary>
   /// <param name="playerId">Player ID.</param>
   /// <param name="callback">Callback.</param>
   public static void UnfollowPlayer(string playerId, Action<bool> callback = null)
   {
      if (string.IsNullOrEmpty(playerId))
      {
         if (callback != null) { callback(false); }
         return;
      }
      
      // If we're registered multiple times to track this player,
      // just reduce our usage count.
      if (_followedPlayerCounts.ContainsKey(playerId) &&
          _followedPlayerCounts[playerId] > 1)
      {
         UnregisterFollowedPlayer(playerId);
         
         if (callback != null) { callback(true); }
         return;
      }
      
      Legacy.Wellezo.Dravalin.MarketV2.Track.UnfollowPlayer(playerId, cba =>
      {
         bool success = cba.Result == Legacy.Wellezo.Dravalin.MarketV2.Result.Success;
         
         // Only unregister market v2 tracking if the call was successful.
         if (success)
         {
            UnregisterFollowedPlayer(playerId);
         }
         
         if (callback != null) { callback(success); }
      });
   }
   
   /// <summary>
   /// Generic function to unfollow multiple Players with a Callback.
   /// </summary>
   /// <param name="playerIds">Player IDs.</param>
   /// <param name="callback">Callback.</param>
   public static void UnfollowPlayers(IEnumerable<string> playerIds, Action<bool> callback = null)
   {
      List<String> pidsToUnfollow = new List<string>(0);
      List<String> pidsReduced = new List<string>(0);
      if (playerIds != null)
      {
         foreach (var pid in playerIds)
         {
            if (!string.IsNullOrEmpty(pid) && !pidsToUnfollow.Contains(pid) && !pidsReduced.Contains(pid))
            {
               // Ids used more than once only have their usage count reduced.
               if (_followedPlayerCounts.ContainsKey(pid) && _followedPlayerCounts[pid] > 1)
               {
                  UnregisterFollowedPlayer(pid);
                  pidsReduced.Add(pid);
               }
               else
               {
                  pidsToUnfollow.Add(pid);
               }
            }
         }
      }
      
      if (pidsToUnfollow.Count <= 0)
      {
         if (callback != null) { callback(pidsReduced.Count > 0); }
         return;
      }
      
      Legacy.Wellezo.Dravalin.MarketV2.Track.UnfollowPlayers(pidsToUnfollow, cba =>
                                                      {
         bool success = cba.Result == Legacy.Wellezo.Dravalin.MarketV2.Result.Success;
         
         // Only unregister market v2 tracking if the call was successful.
         if (success)
         {
            foreach (var pid in pidsToUnfollow)
            {
               // A successful batch removes 1 for every id sent, each of which had count 1.
               UnregisterFollowedPlayer(pid);
            }
         }
         
         if (callback != null) { callback(success); }
      });
   }
   
   /// <summary>
   /// Generic function to unfollow all Players with a Callback.
   /// </summary>
   /// <param name="callback">Callback.</param>
   public static void UnfollowAllPlayers(Action<bool> callback = null)
   {
      Legacy.Wellezo.Dravalin.MarketV2.Track.UnfollowAllPlayers(cba =>
      {
         bool success = cba.Result == Legacy.Wellezo.Dravalin.MarketV2.Result.Success;
         
         // Only unregister market v2 tracking if the call was successful.
         if (success)
         {
            // Clears all local counts, whatever they were. Listeners that still hold follows are
            // not told.
            _followedPlayerCounts.Clear();
         }
         
         if (callback != null) { callback(success); }
      });
   }
   
   /// <summary>
   /// Given an item ID, subscribes us to that item so that we get notified via an
   /// event when it's updated.
   /// </summary>
   /// <param name="itemId">Item ID</param>
   /// <param name="callback">Callback</param>
   public static void WatchItem(string itemId, Action<bool> callback = null)
   {
      if (string.IsNullOrEmpty(itemId))
      {
         if (callback != null) { callback(false); }
         return;
      }
      
      // If this item is already watched, just register usage and leave.
      if (_watchedItemCounts.ContainsKey(itemId))
      {
         RegisterWatchedItem(itemId);
         
         if (callback != null) { callback(true); }
         return;
      }
      
      Legacy.Wellezo.Dravalin.MarketV2.Track.WatchItem(itemId, cba =>
      {
         bool success = cba.Result == Legacy.Wellezo.Dravalin.MarketV2.Result.Success;
         
         // Only register market v2 tracking if the tracking was successful.
         if (success)
         {
            RegisterWatchedItem(itemId);
         }
         
         if (callback != null) { callback(success); }
      });
   }
   
   /// <summary>
   /// Given an item ID, unsubscribes us from that item so that we no longer get
   /// notified when the item is updated.
   /// </summary>
   /// <param name="itemId">Item ID</param>
   /// <param name="callback">Callback</param>
   public static void UnwatchItem(string itemId, Action<bool> callback = null)
   {
      // An unknown item fails without calling the server. This differs from UnfollowPlayer, which
      // calls the server anyway.
      if (string.IsNullOrEmpty(itemId) ||
          !_watchedItemCounts.ContainsKey(itemId))
      {
         if (callback != null) { callback(false); }
         return;
      }
      
      // If this item is watched multiple times, just reduce our counter.
      if (_watchedItemCounts[itemId] > 1)
      {
         UnregisterWatchedItem(itemId);
         
         if (callback != null) { callback(true); }
         return;
      }
      
      Legacy.Wellezo.Dravalin.MarketV2.Track.UnwatchItem(itemId, cba =>
      {
         bool success = cba.Result == Legacy.Wellezo.Dravalin.MarketV2.Result.Success;
         
         // Only unregister market v2 tracking if the call was successful.
         if (success)
         {
            UnregisterWatchedItem(itemId);
         }
         
         if (callback != null) { callback(success); }
      });
   }

    #region Zoom Messaging
    /// <summary>
    /// Processes auction messages from Zoom. A 'marketCreated' event from another player
    /// is loaded into a market model and announced; any other operation is forwarded as an update.
    /// </summary>
    /// <param name="from">Sender of the message.</param>
    /// <param name="message">Raw JSON info from Zoom.</param>
    public static void OnZoomMessageReceived(string from, string message)
    {
        // Any exception while decoding or parsing is swallowed, so a bad message is silently
        // dropped.
        try
        {
            // Ensure the message is both from zoom well formed.
            if (from != "zoom" || string.IsNullOrEmpty(message))
            {
                return;
            }
            
            Dictionary<string, object> decodedMessage = Legacy.Wellezo.Dravalin.ZMiniJSON.Json.Deserialize(message) as Dictionary<string, object>;
            if (decodedMessage == null)
            {
                return;
            }
            
            string source = decodedMessage.GetOrDefault("source", string.Empty);
            if (source != "auction")
            {
                return;
            }
            
            Dictionary<string, object> data = decodedMessage.GetDictionary("data");
            if (data == null)
            {
                return;
            }
            
            // Appid check the json and marketId.
            string requestAppid = data.GetOrDefault("appId", string.Empty);
            if (string.IsNullOrEmpty(requestAppid) || requestAppid != WellezoConstants.AppId)
            {
                return;
            }
            
            string marketId = data.GetOrDefault("marketId", string.Empty);
            if (string.IsNullOrEmpty(marketId))
            {
                return;
            }
            
            string operationType = decodedMessage.GetOrDefault("type", string.Empty);
            // The buyerId field is read into itemId. Here it holds the owner of the created
            // listing.
            string itemId = data.GetOrDefault("buyerId", string.Empty);
            if (operationType == "marketCreated") 
            {
                // A listing created by the local player is not announced.
                if (itemId != WellezoConvert.ToStringInvariant(SVGameManager.PlayerID)) // Covering the one corner case where it's us and we just don't care.
                {
                    if (data.ContainsKey("entityMap"))
                    {
                        // If it's the base new doc model, we reference entity data differently than in queries.
                        data["entity"] = data["entityMap"];
                    }
                    
                    if (data.ContainsKey("buyerId"))
                    {
                        // It's remapped as ownerId in model objects.
                        data["ownerId"] = data["buyerId"];
                    }
                    
                    if (decodedMessage.ContainsKey("timestamp"))
                    {
                        // Timestamp is redirected to StartTime.
                        data["startTime"] = decodedMessage["timestamp"];
                    }
                    
                    // Load into model.
                    Legacy.Wellezo.Dravalin.MarketV2Model.MarketDataModel newMarketItem = new Legacy.Wellezo.Dravalin.MarketV2Model.MarketDataModel();
                    newMarketItem.LoadJson(data);
                    
                    // Notify that something was made.
                    if (OnZoomCreatedItem != null) { OnZoomCreatedItem(newMarketItem.GetEntityType(), newMarketItem); }
                }
            }
            else
            {
                // Every type other than marketCreated, including an empty type, is sent on as an
                // update with the raw data dictionary.
                if (OnZoomUpdatedItem != null) { OnZoomUpdatedItem(operationType, marketId, data); }
            }
        }
        catch (Exception)
        {
            // Protection against bad encoding from an external party.
        }
    }
    #endregion
    #endregion
    
    #region Helpers

    public static bool IsFollowingPlayer(string playerid)
    {
        return _followedPlayerCounts.ContainsKey(playerid);
    }

    private static void RegisterFollowedPlayer(string playerId)
    {
      if (string.IsNullOrEmpty(playerId))
      {
         return;
      }

      if (_followedPlayerCounts.ContainsKey(playerId))
      {
         _followedPlayerCounts[playerId] += 1;
      }
      else
      {
         _followedPlayerCounts[playerId] = 1;
      }
   }

    private static void UnregisterFollowedPlayer(string playerId)
    {
       if (string.IsNullOrEmpty(playerId))
       {
          return;
       }

       if (_followedPlayerCounts.ContainsKey(playerId))
       {
          _followedPlayerCounts[playerId] -= 1;
          if (_followedPlayerCounts[playerId] <= 0)
          {
             _followedPlayerCounts.Remove(playerId);
          }
       }
    }

    private static void RegisterWatchedItem(string itemId)
    {
      if (string.IsNullOrEmpty(itemId))
      {
         return;
      }

      if (_watchedItemCounts.ContainsKey(itemId))
      {
         _watchedItemCounts[itemId] += 1;
      }
      else
      {
         _watchedItemCounts[itemId] = 1;
      }
   }

   private static void UnregisterWatchedItem(string itemId)
   {
      if (string.IsNullOrEmpty(itemId))
      {
         return;
      }

      if (_watchedItemCounts.ContainsKey(itemId))
      {
         _watchedItemCounts[itemId] -= 1;
         if (_watchedItemCounts[itemId] <= 0)
         {
            _watchedItemCounts.Remove(itemId);
         }
      }
   }
   
   #region Initializing State Machine
   /// <summary>
   /// Gives the class name of the current state, with any "InitState" text removed.
   /// </summary>
   public static string GetStateName()
   {
      if (_initMachine == null || _initMachine.CurrentState == null)
      {
         return "Undefined";
      }
      return _initMachine.CurrentState.GetType().Name.Replace("InitState", string.Empty);
   }
   
   public static bool IsInitialized()
   {
      return _initMachine != null && _initMachine.CurrentState != null && _initMachine.CurrentState is StateIdle;
   }
   
   private static void SetupInitStateMachine()
   {
      _initMachine = new SolidMachine<StateTransitions>();
      // The cycle is Startup, then UnfollowAll, then Idle, and back to Startup on ReInitialize.
      // There is no other exit from each state.
      _initMachine.State<StateStartup>().IsInitialState().On(StateTransitions.UnfollowAll).GoesTo<StateUnfollowAll>();
      _initMachine.State<StateUnfollowAll>().On(StateTransitions.Idle).GoesTo<StateIdle>();
      _initMachine.State<StateIdle>().On(StateTransitions.ReInitialize).GoesTo<StateStartup>();
      
      _initMachine.Transitioned += OnInitializationMachineTransitioned;
      _initMachine.Start();
   }
   
   private static void CleanupInitStateMachine()
   {
      if (_initMachine != null)
      {
         _initMachine.Stop();
         _initMachine.Transitioned -= OnInitializationMachineTransitioned;
      }
   }
   
   private static void OnInitializationMachineTransitioned(object sender, TransitionedEventArgs eventArgs)
   {
   }
   #endregion
   #endregion
}
