/*
 * Keeps a static registry of social network channels keyed by ZDKSNID and sends each operation to
 * every channel that implements the matching interface, merging the answers.
 * InitializeWithZLiveAppId must run first, because it registers the channels and loads the saved
 * zid map. Login moves each network's user session through a recursive state machine until it
 * settles, then loads friends and achievements. Friend pages go from a channel into CacheFriends,
 * gain zids and player ids in batches, are cached per network, and are merged into the public
 * friend lists. Achievement progress is reported per network and merged once every channel has
 * answered.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Legacy.Wellezo.Dravalin
{
  // Friend proxy for interfacing with the configured social networks.
  // The results of every channel are merged.
  // A single social network can be "not connected".
  public class WellezoMiSocial
  {
    private const string kLogGroup = "WellezoMiSocial";

    public const int EXPLICITLY_LOGGED_OUT = 1;
    public const int EXPLICITLY_LOGGED_IN = 2;

    /// <summary>
    /// Returns the live registry, not a copy, so changes made through it affect every fan-out
    /// method here.
    /// </summary>
    public static Dictionary<ZDKSNID, object> AllChannels
    {
      get
      {
        return channels;
      }
    }

    /// <summary>
    /// Yields null both when no channel is registered for snid and when the registered object does
    /// not implement T, so callers can test one capability without knowing the concrete channel
    /// class.
    /// </summary>
    private static T GetInterface<T>(ZDKSNID snid) where T : class
    {
      object channel;
      channels.TryGetValue(snid, out channel);
      if (channel == null)
      {
        return null;
      }
      return channel as T;
    }

    /// <summary>
    /// Calls errCb when the lookup fails but still returns the null, so every caller must also
    /// guard on null before using the proxy.
    /// </summary>
    private static T GetInterface<T>(ZDKSNID snid, System.Action errCb) where T : class
    {
      T proxy = GetInterface<T>(snid);
      if (proxy == null)
      {
        if (errCb != null)
        {
          errCb();
        }
        return proxy;
      }
      return proxy;
    }

    public static event System.Action<bool> UnityHidden;

    /// <summary>
    /// Forwards the flag to the UnityHidden subscribers; with none subscribed it does nothing.
    /// </summary>
    public static void RaiseUnityHidden(bool hidden)
    {
      if (UnityHidden != null)
      {
        UnityHidden(hidden);
      }
    }

    #region Channel and Immediate Properties
    /// <summary>
    /// Filled by InitializeWithZLiveAppId with one entry per supported network; each value may
    /// implement any subset of the channel interfaces below.
    /// </summary>
    private static Dictionary<ZDKSNID, object> channels = new Dictionary<ZDKSNID, object>();
    #endregion

    #region Connected Properties

    public static string Gender = string.Empty;
    public static string Email = string.Empty;
    public static int MinAge = 0;
    public static int MaxAge = 0;
    public static string City = string.Empty;

    #endregion

    #region Friends

    /// <summary>
    /// Page size for friend requests; the channel's more callback fetches later pages.
    /// </summary>
    public static int kFriendsToRequest = 50;
    /// <summary>
    /// Cap on each of AppFriends and NonAppFriends; CacheFriends stops paging and
    /// RebuildFriendLists stops adding once a bucket passes it.
    /// </summary>
    public static int kMaxFriendsToCache = 500;
    /// <summary>
    /// Batch sizes CallBatched uses when asking for player ids and zids in CacheFriends.
    /// </summary>
    public static int PlayerIdGetLimit = 50;
    public static int ZidsMapLimit = 50;
    public static System.Action<WellezoUsersession, System.Action, System.Action> ResolveIdentityConflicts;
    public static System.Action ProcessFriends;
    public static System.Action ProcessInvitableFriends;
    /// <summary>
    /// The three public lists are rebuilt from the per-network cache: AppFriends is keyed by
    /// playerId, NonAppFriends by the cached key, and Friends holds both.
    /// </summary>
    public static SODictionary<Dictionary<string, string>> Friends = new SODictionary<Dictionary<string, string>>();
    public static SODictionary<Dictionary<string, string>> AppFriends = new SODictionary<Dictionary<string, string>>();
    public static SODictionary<Dictionary<string, string>> NonAppFriends = new SODictionary<Dictionary<string, string>>();
    public static SODictionary<Dictionary<string, string>> InvitableFriends = new SODictionary<Dictionary<string, string>>();

    /// <summary>
    /// A channel calls this once per page; passing a non-null more lets CacheFriends ask for the
    /// next page, and a null more ends paging.
    /// </summary>
    public delegate void CacheFriendsCallback(ZDKSNID snid, Dictionary<string, Dictionary<string, string>> data, System.Action more);

    public delegate void CacheInvitableFriendsCallback(ZDKSNID snid, Dictionary<string, Dictionary<string, string>> data);

    #endregion

    #region Achievements

    /// <summary>
    /// Maps an id between the shared form and a network's own form; ReportProgress skips a network
    /// when the result is empty, and the IsAchievement checks treat the value "hide" as hidden.
    /// </summary>
    public delegate string MapAchievementDelegate(ZDKSNID snid, string id);
    public static MapAchievementDelegate AchievementIdToCommonId;
    public static MapAchievementDelegate CommonIdToAchievementId;

    #endregion

    public static string PlayerName;
    public static string PictureURL;

    #region Members

    #region State
    /// <summary>
    /// Becomes true only when the aggregate Login has heard back from every channel; IsNotConnected
    /// depends on it.
    /// </summary>
    private static bool loginAttempted;

    #endregion

    #region Connected
    /// <summary>
    /// Raw friend records per network, keyed by zid after CacheFriends finishes; the public lists
    /// are derived from this.
    /// </summary>
    private static Dictionary<ZDKSNID, SODictionary<Dictionary<string, string>>> friends =
        new Dictionary<ZDKSNID, SODictionary<Dictionary<string, string>>>();

    /// <summary>
    /// Last known progress per network, keyed by that network's achievement id, read by
    /// ReportProgress to detect resets.
    /// </summary>
    private static Dictionary<ZDKSNID, SODictionary<float>> achievements =
        new Dictionary<ZDKSNID, SODictionary<float>>();

    /// <summary>
    /// Progress per shared id, written only once all channels have answered a ReportProgress call;
    /// GetProgress reads it.
    /// </summary>
    private static SODictionary<float> coalescedAchievements = new SODictionary<float>();

    #endregion

    #endregion

    #region Channel Interfaces

    public interface IConnectChannel
    {
      /// <summary>
      /// Each method gets the id returned by DRAVALINComponent.RegisterCallback, which stands for
      /// the success and error actions to run later.
      /// </summary>
      void Login(string callbackId);
      void EnsureRead(string callbackId);
      void Logout(string callbackId);
    }

    public interface IFriendChannel : IConnectChannel
    {
      void Friends(int offset, int limit, CacheFriendsCallback cacheFriends);
    }

    public interface IInvitableFriendChannel : IConnectChannel
    {
      void InvitableFriends(int limit, CacheInvitableFriendsCallback cacheInvitableFriends);
    }

    public interface IInviteRequestChannel : IConnectChannel
    {
      void Invite(string[] inviteCodes, string title, string body, Dictionary<string, string> mapOfArgs, System.Action<List<string>> reqCb, System.Action errCb);
    }

    public interface IPauseChannel
    {
      void Pause(bool pause);
    }

    public interface IPostChannel : IConnectChannel
    {
      void EnsurePost(string callbackId);
    }

    public interface IRequestChannel : IConnectChannel
    {
      void Request(string[] snuids, string title, string body, Dictionary<string, string> mapOfArgs, System.Action<List<string>> reqCb, System.Action errCb);
      void GetRequests(System.Action<List<object>> callback);
      void DeleteRequest(string requestId);
    }

    /// <summary>
    /// The callback receives whether the post went through; PostStory ORs these results across
    /// networks.
    /// </summary>
    public interface IStoryChannel : IPostChannel, IConnectChannel
    {
      void PostStory(string actionPath, string objectType, string objectPath, System.Action<bool> callback = null, Dictionary<string, string> optionalArgs = null);
    }

    #endregion

    #region Initialization

    #region Members
    /// <summary>
    /// Null until first assigned; the setter ignores later assignments, so the first key given
    /// stays fixed.
    /// </summary>
    private static string _ZidsMapKey = null;

    // The ZidsMapKey is used to create user specific map for
    // the composed ID and zid
    public static string ZidsMapKey
    {
      get
      {
        return _ZidsMapKey ?? string.Empty;
      }
      // Must be set before InitializeWithZLiveAppId so that LoadZidMap reads the map saved under
      // this key.
      set
      {
        if (_ZidsMapKey == null)
        {
          _ZidsMapKey = value;
        }
      }
    }

    /// <summary>
    /// Per-network cache from network uid to zid, filled by GetZids and saved by SaveZidMap.
    /// </summary>
    private static Dictionary<ZDKSNID, Dictionary<string, string>> sZidMap = new Dictionary<ZDKSNID, Dictionary<string, string>>();
    #endregion

    /// <summary>
    /// Registers the three channels, overwriting any earlier entries for those keys, and resets
    /// loginAttempted so IsNotConnected reports false until a fresh Login completes.
    /// </summary>
    public static void InitializeWithZLiveAppId(string zLiveAppId)
    {
      WellezoAuth.OnLogoutExcept += LogoutExcept;
      channels[ZDKSNID.Facebook] = new WellezoMiSocialFacebook();
      channels[ZDKSNID.GoogleGames] = new WellezoMiSocialGoogleGames();
      channels[ZDKSNID.Google] = new WellezoMiSocialGooglePlay();
      loginAttempted = false;
      // Networks that offer achievements without a connect step need no login, so their
      // achievements load right away; the others load them in Login.
      foreach (KeyValuePair<ZDKSNID, object> channel in channels)
      {
        IConnectChannel connect = channel.Value as IConnectChannel;
        IAchievementChannel achievement = channel.Value as IAchievementChannel;
        if (connect == null && achievement != null)
        {
          LoadAchievements(channel.Key);
        }
      }
      if (ProcessFriends != null)
      {
        ProcessFriends();
      }
      LoadZidMap();
    }

    /// <summary>
    /// Drops the caller hooks and every friend and achievement cache; the channel registry, zid
    /// map, InvitableFriends and loginAttempted are left as they are.
    /// </summary>
    public static void Reset()
    {
      ResolveIdentityConflicts = null;
      ProcessFriends = null;
      PlayerName = null;
      PictureURL = null;
      friends = new Dictionary<ZDKSNID, SODictionary<Dictionary<string, string>>>();
      Friends = new SODictionary<Dictionary<string, string>>();
      AppFriends = new SODictionary<Dictionary<string, string>>();
      NonAppFriends = new SODictionary<Dictionary<string, string>>();
      achievements = new Dictionary<ZDKSNID, SODictionary<float>>();
      coalescedAchievements = new SODictionary<float>();
    }

    /// <summary>
    /// Connection is judged only by whether the session manager returns a session for the network
    /// with the false flag.
    /// </summary>
    public static bool IsConnected(ZDKSNID snid)
    {
      WellezoUsersession userSession = WellezoUsersessionManager.Singleton.GetSession(snid, false);
      return userSession != null;
    }

    public static bool IsNotConnected(ZDKSNID snid)
    {
      bool isConnected = IsConnected(snid);
      // Before any aggregate login has finished this returns false even for networks without a
      // session, so "not connected" means a login was tried and gave no session.
      return loginAttempted && !isConnected;
    }

    public static bool LoginAttempted()
    {
      return loginAttempted;
    }

    /// <summary>
    /// Logs out every network except snid with no-op callbacks, ignoring each result.
    /// </summary>
    public static void LogoutExcept(ZDKSNID snid)
    {
      System.Action noop = () =>
      {
      };
      foreach (KeyValuePair<ZDKSNID, object> channel in channels)
      {
        if (snid == channel.Key)
        {
          continue;
        }
        Logout(channel.Key, noop, noop);
      }
    }
    #endregion

    #region Logout Decorator
    /// <summary>
    /// With no session and force unset it succeeds at once without contacting the channel;
    /// otherwise the caches are only cleared once the channel confirms logout.
    /// </summary>
    public static void Logout(ZDKSNID snid, System.Action reqCb, System.Action errCb, bool force = false)
    {
      bool initiallyConnected = IsConnected(snid);
      if (!initiallyConnected && !force)
      {
        reqCb();
        return;
      }
      // Achievement and friend caches are emptied before the session is cleared; CacheFriends with
      // empty data rebuilds the public lists without this network's friends.
      System.Action logout = () =>
      {
        CacheAchievements(snid, new SODictionary<float>());
        friends[snid] = new SODictionary<Dictionary<string, string>>();
        CacheFriends(snid, new Dictionary<string, Dictionary<string, string>>(), null);
        WellezoUsersessionManager.Singleton.ClearSession(snid);
        reqCb();
      };
      // If the network has no connect channel, errCb runs and the cleanup never happens.
      IConnectChannel channel = GetInterface<IConnectChannel>(snid, errCb);
      if (channel != null)
      {
        channel.Logout(DRAVALINComponent.RegisterCallback(logout, errCb));
      }
    }
    #endregion

    #region Login Decorator
    /// <summary>
    /// Used for a gated session: looks up the player id for the session's own zid, then marks the
    /// session as new and no longer gated so the next Login pass takes another branch.
    /// </summary>
    private static void PopulatePlayerId(ZDKSNID snid, System.Action reqCb, System.Action errCb)
    {
      WellezoUsersession userSession = WellezoUsersessionManager.Singleton.GetSession(snid, true);
      // A missing session or a zero zid fails at once, since the lookup is keyed by the zid
      // string.
      if (userSession == null || userSession.Zid == 0)
      {
        errCb();
        return;
      }
      string zid = WellezoConvert.ToStringInvariant(userSession.Zid);
      Dictionary<string, Dictionary<string, string>> data = new Dictionary<string, Dictionary<string, string>>();
      // One-entry batch keyed by the zid, carrying the zid as a field, in the shape the player id
      // lookup fills in.
      data[zid] = new Dictionary<string, string>();
      data[zid]["zid"] = zid;
      WellezoAuth.GetPlayerIds(data, () =>
      {
        string playerId;
        if (data[zid].TryGetValue("playerId", out playerId))
        {
          userSession.PlayerId = playerId;
        }
        userSession.New = true;
        userSession.Gated = false;
        reqCb();
      }, errCb);
    }

    /// <summary>
    /// Each branch either finishes with callback or changes the session and calls Login again,
    /// until a final state is reached. callback also serves as the error path, so it runs on
    /// success and failure alike.
    /// </summary>
    private static void Login(ZDKSNID snid, System.Action callback)
    {
      if (IsConnected(snid))
      {
        callback();
        return;
      }
      // Reached only when the false-flag lookup in IsConnected returned null; this lookup uses the
      // true flag.
      WellezoUsersession session = WellezoUsersessionManager.Singleton.GetSession(snid, true);
      if (session == null)
      {
        IConnectChannel channel = GetInterface<IConnectChannel>(snid, callback);
        if (channel != null)
        {
          // After the network login succeeds, this method runs again to process the new session,
          // and friend loading for the network starts at the same time.
          channel.Login(DRAVALINComponent.RegisterCallback(() =>
          {
            Login(snid, callback);
            isLoadingFriends[(int)(snid)] = true;
            LoadFriends(snid);
          }, callback));
        }
        return;
      }
      // Gated sessions first receive a player id; PopulatePlayerId sets New and clears Gated, so
      // the next pass goes to the New checks.
      if (session.Gated)
      {
        PopulatePlayerId(snid, () =>
        {
          Login(snid, callback);
        }, callback);
        return;
      }
      if (session.Suspended)
      {
        callback();
        return;
      }
      // Combined with the returning-player case below, the conflict-resolution branch is left for
      // sessions where exactly one of Processed and New is set.
      if (session.Processed && session.New)
      {
        // This is the new player.
        callback();
        return;
      }
      if (!session.Processed && !session.New)
      {
        // This is a returning player.
        session.Processed = true;
        // Public lists are rebuilt from cached friends before the achievements download starts, so
        // the callback may run before achievements arrive.
        RebuildFriendLists();
        LoadAchievements(snid); // Downloading all the players achievements immediately.
        callback();
        return;
      }
      // Without a resolver the session stays unresolved and login simply finishes; with one, Login
      // runs again after resolution.
      if (ResolveIdentityConflicts == null)
      {
        callback();
      }
      else
      {
        ResolveIdentityConflicts(session, () =>
        {
          Login(snid, callback);
        }, callback);
      }
    }

    /// <summary>
    /// Starts a login on every network and counts down completions. With three channels inflight
    /// starts at 3, and loginAttempted is set and reqCb runs on the third completion, whether each
    /// network succeeded or failed.
    /// </summary>
    public static void Login(System.Action reqCb)
    {
      int inflight = channels.Count;
      // With no channels registered the attempt counts as finished at once.
      if (inflight == 0)
      {
        loginAttempted = true;
        reqCb();
        return;
      }
      System.Action connected = () =>
      {
        --inflight;
        if (inflight == 0)
        {
          loginAttempted = true;
          reqCb();
        }
      };
      foreach (KeyValuePair<ZDKSNID, object> channel in channels)
      {
        Login(channel.Key, connected);
      }
    }
    #endregion

    /// <summary>
    /// Acquires the user session.
    /// </summary>
    /// <param name="snid"></param>
    /// <param name="reqCb"></param>
    /// <param name="errCb"></param>
    public static void AcquireUserSession(
        ZDKSNID snid, System.Action reqCb, System.Action errCb)
    {
      // Asks the channel for read access, then runs the per-network login state machine. Because
      // Login's callback runs on failure too, success is decided afterwards by whether a session
      // exists.
      IConnectChannel proxy = GetInterface<IConnectChannel>(snid, errCb);
      if (proxy != null)
      {
        // Read access given, the login makes the network's session and processes it.
        proxy.EnsureRead(DRAVALINComponent.RegisterCallback(() => Login(snid, () =>
        {
          if (IsConnected(snid))
          {
            reqCb();
          }
          else
          {
            errCb();
          }
        }), errCb));
      }
    }

    /// <summary>
    /// Reports true if the current user's identity lists a linked network whose snId equals the
    /// numeric value of snid, false if none matches, and calls errCb when there is no session, a
    /// zero zid, or no response.
    /// </summary>
    private static void IdentityHasSnid(ZDKSNID snid, System.Action<bool> reqCb, System.Action errCb)
    {
      // Steps
      // Get a list of every users identity
      // Look through all the network ids for their identity network values
      // If equal to the one sent in, return true

      if (DapiClientV2.Singleton.CurrentSessionObject == null || DapiClientV2.Singleton.CurrentSessionObject.Zid == 0)
      {
        // No connection or contact with Identity
        errCb();
        return;
      }

      List<string> uids = new List<string>(0);
      uids.Add(WellezoConvert.ToStringInvariant(DapiClientV2.Singleton.CurrentSessionObject.Zid));

      // Get the requesting users network ids
      WellezoIdentityManager.Singleton.GetUserPlayerIdsInNetwork(uids, null, null, false, (Dictionary<string, object> d1, string errorMessage) =>
      {

        if (d1 == null)
        {
          errCb();
          return;
        }

        string response = ZMiniJSON.Json.Serialize(d1);

        List<object> list = (List<object>)(d1["list"]);
        foreach (Dictionary<string, object> dict1 in list)
        {
          if (dict1.ContainsKey("otherNetworkIds"))
          {

            // Entries are compared as invariant strings, so a numeric snId of 1 matches snid value
            // 1 whatever its boxed type.
            List<object> networks = new List<object>((List<object>)dict1["otherNetworkIds"]);
            if (networks == null)
            {
              continue;
            }
            foreach (Dictionary<string, object> networksMap in networks)
            {
              // Find snid

              object identitySnid;
              if (!networksMap.TryGetValue("snId", out identitySnid))
              {
                continue;
              }

              if (WellezoConvert.ToStringInvariant(identitySnid) !=
                WellezoConvert.ToStringInvariant((int)snid))
              {
                // Wrong user
                continue;
              }

              // Found a match
              reqCb(true);
              return;
            }
          }
        }

        reqCb(false);
      });
    }

    /// <summary>
    /// Only channels implementing IPauseChannel receive the flag; the rest are skipped quietly.
    /// </summary>
    public static void Pause(bool pause)
    {
      foreach (KeyValuePair<ZDKSNID, object> channel in channels)
      {
        Pause(channel.Key, pause);
      }
    }

    private static void Pause(ZDKSNID snid, bool pause)
    {
      IPauseChannel proxy = GetInterface<IPauseChannel>(snid);
      if (proxy != null)
      {
        proxy.Pause(pause);
      }
    }

    /// <summary>
    /// True only if some network both offers friend lists and currently has a session.
    /// </summary>
    public static bool AnyFriendChannels()
    {
      foreach (KeyValuePair<ZDKSNID, object> channel in channels)
      {
        if (!(channel.Value is IFriendChannel))
        {
          continue;
        }
        if (WellezoUsersessionManager.Singleton.GetSession(channel.Key, false) == null)
        {
          continue;
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// True if any registered network currently has a session, whatever it supports.
    /// </summary>
    public static bool AnyChannels()
    {
      foreach (KeyValuePair<ZDKSNID, object> channel in channels)
      {
        if (WellezoUsersessionManager.Singleton.GetSession(channel.Key, false) == null)
        {
          continue;
        }
        return true;
      }
      return false;
    }

    #region Friends


    #region Members
    /// <summary>
    /// Keyed by the integer value of the network id; set true when a login starts friend loading
    /// and false when paging ends, fails or gets null data.
    /// </summary>
    public static Dictionary<int, bool> isLoadingFriends = new Dictionary<int, bool>();

    #endregion

    /// <summary>
    /// Starts from offset 0 with one page; further pages come through the more action passed to
    /// CacheFriends. Invitable friends are requested separately with the same limit.
    /// </summary>
    public static void LoadFriends(ZDKSNID snid)
    {
      IFriendChannel proxy = GetInterface<IFriendChannel>(snid);
      if (proxy != null)
      {
        proxy.Friends(0, kFriendsToRequest, CacheFriends);
      }
      IInvitableFriendChannel invites = GetInterface<IInvitableFriendChannel>(snid);
      if (invites != null)
      {
        invites.InvitableFriends(kFriendsToRequest, CacheInvitableFriends);
      }
    }

    /// <summary>
    /// Replaces the three public lists with new instances built from networks that still have a
    /// session. A friend carrying a playerId goes to AppFriends under that id, and any other friend
    /// goes to NonAppFriends under its cached key.
    /// </summary>
    private static void RebuildFriendLists()
    {
      Friends = new SODictionary<Dictionary<string, string>>();
      AppFriends = new SODictionary<Dictionary<string, string>>();
      NonAppFriends = new SODictionary<Dictionary<string, string>>();

      foreach (KeyValuePair<ZDKSNID, SODictionary<Dictionary<string, string>>> snid2friends in friends)
      {
        WellezoUsersession userSession = WellezoUsersessionManager.Singleton.GetSession(snid2friends.Key, false);
        if (userSession == null)
        {
          continue;
        }

        foreach (KeyValuePair<string, object> kv in snid2friends.Value)
        {
          Dictionary<string, string> friend = kv.Value as Dictionary<string, string>;
          bool isApp = friend.ContainsKey("playerId");
          string key = isApp ? friend["playerId"] : kv.Key;
          SODictionary<Dictionary<string, string>> bucket = isApp ? AppFriends : NonAppFriends;
          // Once a bucket holds more than kMaxFriendsToCache entries its further friends are
          // skipped entirely, including from Friends.
          if (bucket.Count > kMaxFriendsToCache)
          {
            continue;
          }
          bucket[key] = friend;
          Friends[key] = friend;
        }
      }
      if (ProcessFriends != null)
      {
        ProcessFriends();
      }
    }

    /// <summary>
    /// Handles one friend page. Non-empty data first gains zids in batches of ZidsMapLimit, is
    /// re-keyed by zid with non-players dropped, gains player ids in batches of PlayerIdGetLimit,
    /// and only then is merged by complete.
    /// </summary>
    private static void CacheFriends(ZDKSNID snid, Dictionary<string, Dictionary<string, string>> data, System.Action more)
    {
      // Merges the page into this network's cache, then asks for another page while either bucket
      // is below the cap. The counts are from the previous rebuild, so the lists are rebuilt only
      // when paging stops.
      System.Action complete = () =>
      {
        if (!friends.ContainsKey(snid))
        {
          friends[snid] = new SODictionary<Dictionary<string, string>>();
        }
        foreach (KeyValuePair<string, Dictionary<string, string>> kv in data)
        {
          friends[snid][kv.Key] = kv.Value;
        }
        if (more != null)
        {
          if (AppFriends.Count < kMaxFriendsToCache ||
            NonAppFriends.Count < kMaxFriendsToCache)
          {
            more();
            return;
          }
        }
        isLoadingFriends[(int)snid] = false;
        RebuildFriendLists();
      };

      // A failed batch stops paging for this network without rebuilding, so the lists keep their
      // earlier contents.
      System.Action fail = () =>
      {

        isLoadingFriends[(int)snid] = false;
        SVDebugLog.SplunkLogDynamicSampled(
          "WellezoMiSocial.CacheFriends failed to get friend data",
          string.Empty, string.Empty, SVDebugLog.SplunkSampleId.WellezoMiSocial_CacheFriends);
      };

      if (data == null)
      {
        isLoadingFriends[(int)snid] = false;
        return;
      }

      // The batch helpers share the inner record dictionaries with data, so zids written by
      // GetZids are visible to KeyOnAndFilterBy here.
      if (data.Count > 0)
      {
        // Populate with ZIDs
        CallBatched(ZidsMapLimit, data, (tmp, cb, err) => GetZids(snid, tmp, cb, err), () =>
          {
            // Remap all of the friends by newly-acquired ZIDs, discarding
            // those that do not play the game.
            Dictionary<string, Dictionary<string, string>> newData = KeyOnAndFilterBy(data, "zid", "installed");
            CallBatched(PlayerIdGetLimit, newData, WellezoAuth.GetPlayerIds, complete, fail);
          }, fail);
      }
      else
      {
        complete();
      }
    }

    /// <summary>
    /// Each call replaces the whole invitable set instead of adding to it, then notifies
    /// ProcessInvitableFriends.
    /// </summary>
    private static void CacheInvitableFriends(ZDKSNID snid, Dictionary<string, Dictionary<string, string>> data)
    {
      InvitableFriends.Clear();
      foreach (KeyValuePair<string, Dictionary<string, string>> kv in data)
      {
        InvitableFriends[kv.Key] = kv.Value;
      }
      if (ProcessInvitableFriends != null)
      {
        ProcessInvitableFriends();
      }
    }
    #endregion

    #region Send Request

    /// <summary>
    /// Sends the request to friends with snuids.
    /// </summary>
    /// <param name="snuids">Snuids.</param>
    /// <param name="snid">Snid.</param>
    /// <param name="msg">Message.</param>
    /// <param name="desc">Desc.</param>
    /// <param name="mapOfArgs">Map of arguments.</param>
    /// <param name="reqCb">Request cb.</param>
    /// <param name="errCb">Error cb.</param>
    public static void SendRequestToFriendsWithSnuids(List<string> snuids,
        ZDKSNID snid,
        string msg,
        string desc,
        Dictionary<string, string> mapOfArgs,
        System.Action<List<string>> reqCb,
        System.Action errCb)
    {
      // A missing request channel calls errCb and sends nothing; a null snuids list is passed on
      // as a null array.
      IRequestChannel proxy = GetInterface<IRequestChannel>(snid, errCb);
      if (proxy != null)
      {
        proxy.Request(snuids != null ? snuids.ToArray() : null, msg, desc, mapOfArgs, reqCb, errCb);
      }
    }

    #endregion

    #region Get Requests

    /// <summary>
    /// Calls complete once per network that returns a non-null list, handing it a delete action
    /// bound to that network.
    /// </summary>
    public static void GetRequests(
        System.Action<List<object>, System.Action<string>> complete)
    {
      foreach (KeyValuePair<ZDKSNID, object> channel in channels)
      {
        // Copied into a local so each delete closure deletes through the network that supplied its
        // requests.
        ZDKSNID key = channel.Key;
        GetRequests(key, data =>
        {
          if (data != null)
          {
            complete(data, id =>
            {
              DeleteRequest(key, id);
            });
          }
        });
      }
    }

    #endregion

    #region Delete Requests

    private static void DeleteRequest(ZDKSNID snid, string requestId)
    {
      IRequestChannel proxy = GetInterface<IRequestChannel>(snid);
      if (proxy != null)
      {
        proxy.DeleteRequest(requestId);
      }
    }

    #endregion

    #region Get Request

    /// <summary>
    /// A missing request channel answers the callback with null, which the public GetRequests then
    /// skips.
    /// </summary>
    private static void GetRequests(ZDKSNID snid, System.Action<List<object>> callback)
    {
      IRequestChannel proxy = GetInterface<IRequestChannel>(snid, () =>
        {
          if (callback != null)
          {
            callback(null);
          }
        });
      if (proxy != null)
      {
        proxy.GetRequests(callback);
      }
    }

    #endregion
    #region Share

    /// <summary>
    /// Asks the network for publish permission; the callbacks run through the registered callback
    /// id.
    /// </summary>
    public static void EnsurePost(ZDKSNID snid, System.Action reqCb, System.Action errCb)
    {
      IPostChannel proxy = GetInterface<IPostChannel>(snid, errCb);
      if (proxy != null)
      {
        proxy.EnsurePost(DRAVALINComponent.RegisterCallback(reqCb, errCb));
      }
    }

    /// <summary>
    /// Posts to every network and calls complete once with the OR of all results. With three
    /// networks answering true, false, false, complete gets true after the third answer; networks
    /// without a story channel answer false.
    /// </summary>
    public static void PostStory(string actionPath, string objectType, string objectPath, System.Action<bool> complete = null, Dictionary<string, string> optionalArgs = null)
    {
      int inflight = channels.Count;
      bool ret = false;
      if (inflight == 0)
      {
        if (complete != null)
        {
          complete(ret);
        }
        return;
      }
      System.Action<bool> received = posted =>
      {
        ret |= posted;
        --inflight;
        if (inflight == 0 && complete != null)
        {
          complete(ret);
        }
      };
      foreach (KeyValuePair<ZDKSNID, object> channel in channels)
      {
        PostStory(channel.Key, actionPath, objectType, objectPath, received, optionalArgs);
      }
    }

    private static void PostStory(ZDKSNID snid, string actionPath,
      string objectType, string objectPath, System.Action<bool> callback = null,
      Dictionary<string, string> optionalArgs = null)
    {
      IStoryChannel story = GetInterface<IStoryChannel>(snid, () =>
      {
        if (callback != null)
        {
          callback(false);
        }
      });
      if (story != null)
      {
        story.PostStory(actionPath, objectType, objectPath, callback, optionalArgs);
      }
    }
    #endregion

    #region Achievements

    public interface IAchievementChannel
    {
      void LoadAchievements(System.Action<SODictionary<float>> callback);
      void ReportProgress(string id, float oldProgress, float progress);
      void ResetProgress(List<string> oldKeys, System.Action<bool> callback);
    }

    /// <summary>
    /// True as soon as any achievement-capable network maps the id to "hide"; without a mapper the
    /// raw id is compared.
    /// </summary>
    public static bool IsAchievementHidden(string id)
    {
      foreach (KeyValuePair<ZDKSNID, object> channel in channels)
      {
        IAchievementChannel proxy = channel.Value as IAchievementChannel;
        if (proxy == null)
        {
          continue;
        }
        string mutatedId = CommonIdToAchievementId != null ? CommonIdToAchievementId(channel.Key, id) : id;
        if (!string.IsNullOrEmpty(mutatedId) && mutatedId == "hide")
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// True if any achievement-capable network maps the id to a non-empty value other than "hide";
    /// without a mapper any non-empty id other than "hide" counts.
    /// </summary>
    public static bool IsAchievementSystem(string id)
    {
      foreach (KeyValuePair<ZDKSNID, object> channel in channels)
      {
        IAchievementChannel proxy = channel.Value as IAchievementChannel;
        if (proxy == null)
        {
          continue;
        }
        string mutatedId = CommonIdToAchievementId != null ? CommonIdToAchievementId(channel.Key, id) : id;
        if (!string.IsNullOrEmpty(mutatedId) && mutatedId != "hide")
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Reports to every network and writes the shared cache only after the last one calls back, so
    /// GetProgress keeps the old value until then. With no channels the cache is updated at once.
    /// </summary>
    public static void ReportProgress(string id, float oldProgress, float newProgress, System.Action callback)
    {
      int inflight = channels.Count;
      if (inflight == 0)
      {
        coalescedAchievements[id] = newProgress;
        if (callback != null)
        {
          callback();
        }
        return;
      }
      foreach (KeyValuePair<ZDKSNID, object> channel in channels)
      {
        ReportProgress(channel.Key, id, oldProgress, newProgress, () =>
        {
          --inflight;
          if (inflight == 0)
          {
            coalescedAchievements[id] = newProgress;
            if (callback != null)
            {
              callback();
            }
          }
        });
      }
    }

    /// <summary>
    /// Unknown ids read as 0.
    /// </summary>
    public static float GetProgress(string id)
    {
      float retVal = 0;
      coalescedAchievements.TryGetValue(id, out retVal);
      return retVal;
    }

    /// <summary>
    /// Networks without an achievement channel, or where the id maps to empty, count as answered
    /// without reporting. claimedProgress is passed to the channel as the old progress.
    /// </summary>
    private static void ReportProgress(ZDKSNID snid, string id, float claimedProgress, float newProgress, System.Action callback)
    {
      IAchievementChannel proxy = GetInterface<IAchievementChannel>(snid);
      if (proxy == null)
      {
        if (callback != null)
        {
          callback();
        }
        return;
      }
      string mutatedId = CommonIdToAchievementId != null ? CommonIdToAchievementId(snid, id) : id;
      if (string.IsNullOrEmpty(mutatedId))
      {
        if (callback != null)
        {
          callback();
        }
        return;
      }
      // Cached progress defaults to 0 when this network has no entry for the mapped id.
      float progress = 0;
      SODictionary<float> thisAchievements;
      achievements.TryGetValue(snid, out thisAchievements);
      if (thisAchievements == null)
      {
        thisAchievements = new SODictionary<float>();
        achievements[snid] = thisAchievements;
      }
      thisAchievements.TryGetValue(mutatedId, out progress);

      // The second condition prevents reset loops.
      if (newProgress <= 0 && progress >= 100)
      {

        // The cache is replaced before collecting keys, but thisAchievements still points at the
        // old dictionary, so oldKeys lists every previously cached id.
        CacheAchievements(snid, new SODictionary<float>());
        List<string> oldKeys = new List<string>(0);
        foreach (KeyValuePair<string, object> kv in thisAchievements)
        {
          oldKeys.Add(kv.Key);
        }
        // The network's achievements are reloaded whether or not the reset succeeded, and only
        // then is the caller told.
        ResetProgress(snid, oldKeys, (bool success) =>
        {
          LoadAchievements(snid);
          if (callback != null)
          {
            callback();
          }
        });
      }
      else
      {
        proxy.ReportProgress(mutatedId, claimedProgress, newProgress);
        // The local cache records the new value right after the report is sent, without waiting
        // for the network to confirm.
        thisAchievements[mutatedId] = newProgress;

        if (callback != null)
        {
          callback();
        }
      }
    }

    // This function process async.
    private static void LoadAchievements(ZDKSNID snid)
    {
      // Replaces this network's cache when the channel answers; with no achievement channel
      // nothing happens.
      IAchievementChannel proxy = GetInterface<IAchievementChannel>(snid);
      if (proxy != null)
      {
        proxy.LoadAchievements((SODictionary<float> data) =>
        {
          CacheAchievements(snid, data);
        });
      }
    }

    private static void ResetProgress(ZDKSNID snid, List<string> oldKeys, System.Action<bool> callback)
    {
      // A missing achievement channel reports failure through the callback.
      IAchievementChannel proxy = GetInterface<IAchievementChannel>(snid, () =>
        {
          callback(false);
        });
      if (proxy != null)
      {
        proxy.ResetProgress(oldKeys, callback);
      }
    }

    private static void CacheAchievements(ZDKSNID snid, SODictionary<float> data)
    {
      achievements[snid] = data;
    }

    #endregion

    #region helpers


    // Re-key a data set on a better identifier such as zid which have unique values.
    // Also drop records that lack the filter key, and remove that key from the rest.

    private static Dictionary<string, Dictionary<string, string>> KeyOnAndFilterBy(Dictionary<string,
        Dictionary<string, string>> data, string field, string filter)
    {
      // Example: {"abc": {zid: "123", installed: ""}} becomes {"123": {zid: "123"}}. Records whose
      // zid is empty or "0" are dropped, and with duplicate zids the later record wins.
      Dictionary<string, Dictionary<string, string>> newData = new Dictionary<string, Dictionary<string, string>>();
      string compare;
      foreach (KeyValuePair<string, Dictionary<string, string>> kv in data)
      {
        if (!kv.Value.ContainsKey(filter))
        {
          continue;
        }
        if (!kv.Value.TryGetValue(field, out compare))
        {
          continue;
        }
        if (string.IsNullOrEmpty(compare) || compare == "0")
        {
          continue;
        }
        newData[compare] = kv.Value;
        // Removing the filter key changes the shared record, so the original data loses it as
        // well.
        kv.Value.Remove(filter);
      }
      return newData;
    }

    /// <summary>
    /// Splits data into groups of at most limit entries and calls call for each group. reqCb runs
    /// once after every group succeeds, errCb at most once on the first failure, and after a
    /// failure reqCb never runs.
    /// </summary>
    private static void CallBatched(int limit, Dictionary<string, Dictionary<string, string>> data,
      System.Action<Dictionary<string, Dictionary<string, string>>, System.Action, System.Action> call,
      System.Action reqCb, System.Action errCb)
    {
      if (data.Count <= 0)
      {
        if (reqCb != null)
        {
          reqCb();
        }
        return;
      }
      bool done = false;
      // Batches are rounded up: 120 entries with limit 50 give 2 + 1 = 3 batches of 50, 50 and 20.
      int batches = data.Count / limit + (data.Count % limit == 0 ? 0 : 1);
      System.Action failed = () =>
      {
        if (!done && errCb != null)
        {
          errCb();
        }
        done = true;
      };
      System.Action succeeded = () =>
      {
        --batches;
        if (batches == 0)
        {
          if (!done && reqCb != null)
          {
            reqCb();
          }
          done = true;
        }
      };
      // Batch dictionaries hold the same inner record instances as data, so writes made by call
      // land in data too.
      Dictionary<string, Dictionary<string, string>> batch = new Dictionary<string, Dictionary<string, string>>();
      foreach (KeyValuePair<string, Dictionary<string, string>> kv in data)
      {
        batch[kv.Key] = kv.Value;
        if (batch.Count >= limit)
        {
          call(batch, succeeded, failed);
          batch = new Dictionary<string, Dictionary<string, string>>();
        }
      }
      if (batch.Count > 0)
      {
        call(batch, succeeded, failed);
      }
    }

    /// <summary>
    /// Replaces each "&amp;#x" hex sequence ending in ";" with its character, so "A&amp;#x41;B"
    /// becomes "AAB". Sections without ";" or with unparsable hex keep their text but lose the
    /// "&amp;#x" prefix, since the join uses an empty separator.
    /// </summary>
    public static string DecodeHtmlChars(string source)
    {
      if (source == null)
      {
        return source;
      }
      string[] sections = source.Split(new string[] { "&#x" }, System.StringSplitOptions.None);
      for (int i = 1; i < sections.Length; ++i)
      {
        int end = sections[i].IndexOf(";");
        if (end < 0)
        {
          continue;
        }
        string unicode = sections[i].Substring(0, end);
        try
        {
          int character = System.Convert.ToInt32(unicode, 16);
          sections[i] = ((char)(character)) + sections[i].Substring(end + 1);
        }
        catch
        {
        }
      }
      return string.Join(string.Empty, sections);
    }

    #endregion

    /// <summary>
    /// Known uids get their zid from the per-network cache right away; only unknown uids go to
    /// zids.map, and if none remain reqCb runs without a request.
    /// </summary>
    public static void GetZids(ZDKSNID snid, Dictionary<string, Dictionary<string, string>> data, System.Action reqCb, System.Action errCb)
    {
      Dictionary<string, string> zidMap = null;
      if (!sZidMap.TryGetValue(snid, out zidMap))
      {
        zidMap = new Dictionary<string, string>();
        sZidMap[snid] = zidMap;
      }

      List<string> uids = new List<string>(0);
      foreach (KeyValuePair<string, Dictionary<string, string>> kv in data)
      {
        string zid;
        if (!zidMap.TryGetValue(kv.Key, out zid))
        {
          uids.Add(kv.Key);
        }
        else
        {
          kv.Value["zid"] = zid;
          kv.Value["snZid"] = zid;
        }
      }

      if (uids.Count <= 0)
      {
        reqCb();
        return;
      }

      Dictionary<string, object> options = new Dictionary<string, object>();
      // The source network is sent as its numeric value in invariant string form.
      options.Add("fromNetwork", WellezoConvert.ToStringInvariant((int)snid));
      options.Add("uids", uids);
      DapiClientV2.Singleton.Call("zids.map", string.Empty, options, true, (DapiResponse dresponse) =>
      {

        if (dresponse.Error)
        {
          errCb();
          return;
        }

        // Each response key is a network uid whose value maps numeric network ids to ids; the
        // entry under ZDKSNID.Wellezo is taken as the zid when it is a string or long.
        Dictionary<string, object> dictionary = dresponse.Data as Dictionary<string, object>;
        foreach (KeyValuePair<string, object> kvp in dictionary)
        {
          string key = kvp.Key;
          Dictionary<string, object> networkIds = kvp.Value as Dictionary<string, object>;
          if (networkIds == null)
          {
            continue;
          }
          object zid; ;
          if (networkIds.TryGetValue(WellezoConvert.ToStringInvariant((int)ZDKSNID.Wellezo), out zid))
          {
            if (zid is string || zid is long)
            {
              data[key]["zid"] = WellezoConvert.ToStringInvariant(zid);
              data[key]["snZid"] = WellezoConvert.ToStringInvariant(zid);
              zidMap[key] = WellezoConvert.ToStringInvariant(zid);
            }
          }
        }
        // The whole map for every network is written after each successful response.
        SaveZidMap();
        reqCb();
      });
    }

    // Use names and snids to populate player ids.
    public static void GetPlayerIds(Dictionary<string, Dictionary<string, string>> data, System.Action reqCb, System.Action errCb)
    {
      if (DapiClientV2.Singleton.CurrentSessionObject == null)
      {
        SVDebugLog.SplunkLogDynamicSampled(
          "WellezoMiSocial.GetPlayerIds DapiClientV2.Singleton.CurrentSessionObject == null",
          string.Empty, string.Empty, SVDebugLog.SplunkSampleId.WellezoMiSocial_GetPlayerIds_Session);
        errCb();
        return;
      }

      if (data.Count <= 0)
      {
        reqCb();
        return;
      }

      // This function will match zids as keys sent into the proxy
      List<string> uids = data.Keys.ToList();
      WellezoIdentityManager.Singleton.GetUserPlayerIdsInNetwork(uids, null, null, false, (Dictionary<string, object> d1, string errorMessage) =>
      {
        try
        {
          if (d1 == null)
          {
            errCb();
            return;
          }

          // Some clients User Sessions are already disposed
          if (DapiClientV2.Singleton == null || DapiClientV2.Singleton.CurrentSessionObject == null)
          {
            errCb();
            return;
          }

          List<object> list = d1.GetList<object>("list");
          if (list != null)
          {
            foreach (object i in list)
            {
              Dictionary<string, object> dict1 = i as Dictionary<string, object>;
              if (dict1 == null)
              {
                continue;
              }
              Dictionary<string, object> networkId = dict1.GetDictionary("networkId");
              object snZidValue;
              if (networkId == null ||
                !networkId.TryGetValue("zid", out snZidValue))
              {
                continue;
              }
              string snZid = snZidValue == null ? null : WellezoConvert.ToStringInvariant(snZidValue);
              if (string.IsNullOrEmpty(snZid) ||
                !data.ContainsKey(snZid))
              {
                continue;
              }
              Dictionary<string, object> playerIts = dict1.GetDictionary("playerIds");
              if (playerIts == null)
              {
                continue;
              }
              Dictionary<string, object> playerIdApps = playerIts.GetDictionary(WellezoConstants.AppId);
              if (playerIdApps == null ||
                !playerIdApps.ContainsKey(snZid))
              {
                continue;
              }
              string playerIdSmallest = null;
              string playerIdZid = null;
              // Example: entries 111 with player id B and 222 with A, for snZid 111, give smallest
              // A and own B, so needsAssignment is set and A is used.
              foreach (KeyValuePair<string, object> pKv in playerIdApps)
              {
                Dictionary<string, object> playerIdInfo = pKv.Value as Dictionary<string, object>;
                if (playerIdInfo == null)
                {
                  continue;
                }
                string playerId = playerIdInfo.GetOrDefault("playerId", (string)null);
                if (!string.IsNullOrEmpty(playerId))
                {
                  if (string.IsNullOrEmpty(playerIdSmallest) ||
                    string.Compare(playerIdSmallest, playerId) > 0)
                  {
                    playerIdSmallest = playerId;
                  }
                  if (pKv.Key == snZid)
                  {
                    playerIdZid = playerId;
                  }
                }
              }
              if (playerIdSmallest != playerIdZid)
              {
                data[snZid]["needsAssignment"] = "true";
                playerIdZid = playerIdSmallest;
              }

              // Need to double-check sessions state.  This call is async from the start.
              if (DapiClientV2.Singleton == null || DapiClientV2.Singleton.CurrentSessionObject == null)
              {
                continue;
              }

              if (string.IsNullOrEmpty(playerIdZid))
              {
                continue;
              }
              data[snZid]["playerId"] = playerIdZid;
            }
          }
          reqCb();
        }
        catch (System.Exception e)
        {
          SVDebugLog.SplunkLogDynamicSampled(
            "WellezoMiSocial.GetPlayerIds Exception: " + WellezoConvert.ToStringInvariant(e),
            string.Empty, string.Empty, SVDebugLog.SplunkSampleId.WellezoMiSocial_GetPlayerIds_Exception);
          errCb();
        }
      });
    }

    /// <summary>
    /// Marks each zid in data that the server lists as having played this app by adding a played
    /// key with an empty value; the key's presence is the signal.
    /// </summary>
    private static void GetPlayed(ZDKSNID snid, Dictionary<string, Dictionary<string, string>> data, System.Action reqCb, System.Action errCb)
    {
      if (DapiClientV2.Singleton.CurrentSessionObject == null)
      {
        SVDebugLog.SplunkLogDynamicSampled("DapiClientV2.Singleton.CurrentSessionObject == null",
          string.Empty, string.Empty, SVDebugLog.SplunkSampleId.WellezoMiSocial_GetPlayed_Session);
        errCb();
        return;
      }

      if (data.Count <= 0)
      {
        reqCb();
        return;
      }

      // This includes an appid as a string on the API.
      Dictionary<string, object> optionalArgs = new Dictionary<string, object>();

      // The app id is sent as a string in includedApps, and the response is keyed by the same app
      // id.
      optionalArgs.Add("snid", (int)snid);
      optionalArgs.Add("includedApps", WellezoConstants.AppId);
      optionalArgs.Add("zids", data.Keys.ToList());
      DapiClientV2.Singleton.CallImmediate("userData.getFriendsByApp", optionalArgs, (DapiResponse response) =>
      {

        if (response.Error)
        {
          SVDebugLog.SplunkLogDynamicSampled("WellezoMiSocial.GetPlayed " +
            string.Format("Dapi Error: {0} type: {1}", response.ErrorMessage, response.ErrorType),
            string.Empty, string.Empty, SVDebugLog.SplunkSampleId.WellezoMiSocial_GetPlayed_Error);
          errCb();
          return;
        }

        Dictionary<string, object> dict = response.Data as Dictionary<string, object>;
        if (dict == null)
        {
          errCb();
          return;
        }

        object appPlayers;
        if (!dict.TryGetValue(WellezoConstants.AppId, out appPlayers))
        {
          errCb();
          return;
        }

        List<object> appPlayerList = appPlayers as List<object>;
        if (appPlayerList == null)
        {
          errCb();
          return;
        }

        foreach (object appPlayer in appPlayerList)
        {
          string zid = WellezoConvert.ToStringInvariant(appPlayer);
          data[zid]["played"] = string.Empty;
        }
        reqCb();
      });
    }

    #region Zid Map

    /// <summary>
    /// Merges the saved map into sZidMap, keeping existing entries unless the saved data overrides
    /// them. Network keys are parsed with Enum.Parse, which accepts a member name or its numeric
    /// value, and empty zids are skipped.
    /// </summary>
    private static void LoadZidMap()
    {
      string jsonData = Preferences.GetString("zidsMap" + ZidsMapKey, string.Empty);
      if (string.IsNullOrEmpty(jsonData))
      {
        return;
      }

      Dictionary<string, object> data = ZMiniJSON.Json.Deserialize(jsonData) as Dictionary<string, object>;
      if (data == null)
      {
        return;
      }

      foreach (KeyValuePair<string, object> snKv in data)
      {
        ZDKSNID snid = (ZDKSNID)System.Enum.Parse(typeof(ZDKSNID), snKv.Key);

        Dictionary<string, string> zidMap = null;
        if (!sZidMap.TryGetValue(snid, out zidMap))
        {
          zidMap = new Dictionary<string, string>();
          sZidMap[snid] = zidMap;
        }

        Dictionary<string, object> zidData = snKv.Value as Dictionary<string, object>;
        if (zidData == null)
        {
          continue;
        }

        foreach (KeyValuePair<string, object> zidKv in zidData)
        {
          string zid = WellezoConvert.ToStringInvariant(zidKv.Value);
          if (string.IsNullOrEmpty(zid))
          {
            continue;
          }
          zidMap[zidKv.Key] = zid;
        }
      }
    }

    /// <summary>
    /// Serializes every network's map under the current ZidsMapKey and saves it at once.
    /// </summary>
    private static void SaveZidMap()
    {
      // Perform only one write
      string jsonData = ZMiniJSON.Json.Serialize(sZidMap);
      Preferences.SetString("zidsMap" + ZidsMapKey, jsonData);
      Preferences.Save();
    }
    #endregion
  }
}
