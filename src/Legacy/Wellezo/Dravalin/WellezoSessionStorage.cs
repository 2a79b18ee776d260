/*
 * Holds login sessions in memory, one per ZDKSNID, keyed by the snId converted to a string.
 * WellezoUsersession carries ids, token, expiry and four status flags, and can be rebuilt from or
 * written to a string dictionary. WellezoUsersessionManager is a static singleton that stores the
 * sessions in an SODictionary. It returns a non-anonymous session only once that session is no
 * longer new, has been processed and is not gated. Changing a player id raises a static event, but
 * only for the session the API client holds as current.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Legacy.Wellezo.Dravalin
{
  public static class ZidEx
  {
    //ZID is a valid entity, null string is not, int can't be null, even longs must be positive
    public static bool IsValidZid(this string zid)
    {
      // For example "42" passes, while "", "0", "-7" and "abc" all return false, as does text
      // beyond the long range.
      if (String.IsNullOrEmpty(zid))
      {
        return false;
      }

      long tmp = 0;
      if (Int64.TryParse(zid, out tmp))
      {
        return (tmp > 0);
      }
      return false;
    }
  }

  public class WellezoUsersession
  {
    public static readonly string kZid = "zid";
    public static readonly string kUserId = "userId";
    public static readonly string kAuthToken = "authToken";
    public static readonly string kAuthTokenExpiry = "authTokenExpiry";
    public static readonly string kSnAppId = "snAppId";
    public static readonly string kZLiveAppId = "zLiveAppId";
    public static readonly string kPlayerId = "playerId";

    public static event Action<string, string> PlayerIDChanged;


    private ZDKSNID _snId = ZDKSNID.Anonymous;
    private string _zliveAppId = null;
    private long _zid = 0;
    private string _userId = null;
    private string _sessionToken = null;
    private string _expires = null;
    private string _playerId = null;
    private bool _gated = true;
    private bool _suspended = false;
    private bool _processed = false;
    private bool _new = true;

    public WellezoUsersession(ZDKSNID snId, string appId)
    {
      New = true;
      Gated = true;
      Processed = false;
      Suspended = false;

      // Convert.ToInt32 returns 0 for a null string, so a null appId is rejected here too, while a
      // non-numeric one throws a FormatException.
      if (Convert.ToInt32(appId) == 0)
        throw new System.Exception("AppId cannot be 0");

      _snId = snId;
      _zliveAppId = appId;
    }

    public WellezoUsersession(ZDKSNID snId, Dictionary<string, string> dictionary)
    {
      New = true;
      Gated = true;
      Processed = false;
      Suspended = false;

      // Unlike the appId constructor, this one refuses the anonymous network, so only
      // named-network sessions are rebuilt from stored data.
      if (snId == ZDKSNID.Anonymous)
        throw new System.Exception("SNID cannot be 0");
      _snId = snId;

      string val;
      dictionary.TryGetValue(WellezoUsersession.kZid, out val);
      // A missing zid key leaves val null and Int64.Parse then throws, so the dictionary must hold
      // a numeric zid.
      Zid = Int64.Parse(val);
      dictionary.TryGetValue(WellezoUsersession.kAuthToken, out val);
      SessionToken = val;
      dictionary.TryGetValue(WellezoUsersession.kUserId, out val);
      UserId = val;
      dictionary.TryGetValue(WellezoUsersession.kAuthTokenExpiry, out val);
      Expires = val;

      // The network comes from the snId argument, and a stored kSnAppId entry is not read back.
      dictionary.TryGetValue(WellezoUsersession.kZLiveAppId, out val);
      ZliveAppId = val;
      if (Convert.ToInt32(ZliveAppId) == 0)
        throw new System.Exception("AppId cannot be 0");

      dictionary.TryGetValue(WellezoUsersession.kPlayerId, out val);
      // The old player id is still null at this point, so assigning it during construction never
      // raises PlayerIDChanged.
      PlayerId = val;
    }

    public static void RaisePlayerIDChanged(string newID, string oldID)
    {
      if (PlayerIDChanged != null)
        PlayerIDChanged(newID, oldID);
    }
    public ZDKSNID SnId
    {
      get { return _snId; }
      set { _snId = value; }
    }

    public string ZliveAppId
    {
      get { return _zliveAppId; }
      set { _zliveAppId = value; }
    }

    public long Zid
    {
      get { return _zid; }
      set { _zid = value; }
    }

    public string UserId
    {
      get { return _userId; }
      set { _userId = value; }
    }

    public string SessionToken
    {
      get { return _sessionToken; }
      set { _sessionToken = value; }
    }

    public string Expires
    {
      get { return _expires; }
      set { _expires = value; }
    }

    public string PlayerId
    {
      get { return _playerId; }
      set
      {
        string old = _playerId;
        _playerId = value;

        // The event fires only when a non-empty id is replaced by a different one and this object
        // is the API client's current session. Setting the first id, or the same id again, raises
        // nothing.
        if (!String.IsNullOrEmpty(old) && value != old && this == DapiClientV2.Singleton.CurrentSessionObject)
        {
          // Raise the PlayerIDChanged event AFTER changing _playerId
          RaisePlayerIDChanged(value, old);
        }
      }
    }

    //session flags
    public bool New
    {
      get { return _new; }
      set { _new = value; }
    }

    public bool Processed
    {
      get { return _processed; }
      set { _processed = value; }
    }

    public bool Suspended
    {
      get { return _suspended; }
      set { _suspended = value; }
    }

    public bool Gated
    {
      get { return _gated; }
      set { _gated = value; }
    }

    public string Description
    {
      get {
        string desc = "SNID:" + (int)(this.SnId)
                  + " ZID:" + this.Zid
                  + " PlayerId:" + this.PlayerId
                  + " AppId:" + this.ZliveAppId
                  + " userId:" + this.UserId
                  + " Expires:" + this.Expires
                  + " session:" + this.SessionToken
                  + " New:" + this.New
                  + " Suspended:" + this.Suspended
                  + " Processed:" + this.Processed
                  + " Gated:" + this.Gated;
        return desc;
      }
    }

    /// <summary>
    /// Adds only the fields that are set (a nonzero zid, non-null strings, a named network) and
    /// overwrites those keys, leaving other keys untouched. The player id is not written.
    /// </summary>
    public void FillDictionary(Dictionary<string, string> dictionary)
    {
      if (Zid != 0)
        dictionary[WellezoUsersession.kZid] = WellezoConvert.ToStringInvariant(Zid);

      if (this.SessionToken != null)
        dictionary[WellezoUsersession.kAuthToken] = SessionToken;

      if (this.UserId != null)
        dictionary[WellezoUsersession.kUserId] = UserId;

      if (this.Expires != null)
        dictionary[WellezoUsersession.kAuthTokenExpiry] = Expires;

      if (this.SnId != ZDKSNID.Anonymous)
        dictionary[WellezoUsersession.kSnAppId] = WellezoUsersessionManager.SnIdToString(SnId);

      if (this.ZliveAppId != null)
        dictionary[WellezoUsersession.kZLiveAppId] = ZliveAppId;
    }
  }

  public class WellezoUsersessionManager
  {
    static WellezoUsersessionManager singleton = null;
    DapiClientV2 dapi;

    private WellezoUsersessionManager(DapiClientV2 dapi)
    {
      this.dapi = dapi;
    }

    /// <summary>
    /// The first call creates the singleton, and later calls return it and ignore their dapi
    /// argument.
    /// </summary>
    public static WellezoUsersessionManager Initialize(DapiClientV2 dapi)
    {
      if (singleton == null)
      {
        singleton = new WellezoUsersessionManager(dapi);
      }
      return singleton;
    }

    public static WellezoUsersessionManager Singleton
    {
      get
      {
        return singleton;
      }
    }

    SODictionary<WellezoUsersession> _sessionDictionary = new SODictionary<WellezoUsersession>();
    public SODictionary<WellezoUsersession> SessionDictionary
    {
      get { return _sessionDictionary; }
      set { _sessionDictionary = value; }
    }

    //invalidate, true, the session is considered null
    public WellezoUsersession GetSession(ZDKSNID snId, bool force = false)
    {
      WellezoUsersession session = null;
      _sessionDictionary.TryGetValue(WellezoConvert.ToStringInvariant(snId), out session);

      // Anonymous sessions and forced lookups skip the checks. Any other session is returned only
      // when New is false, Processed is true and Gated is false, and Suspended is not looked at.
      if ((session != null) && !force && snId != ZDKSNID.Anonymous)
      {
        if (session.New)
          session = null;

        else if (!session.Processed)
          session = null;

        else if (session.Gated)
          session = null;
      }
      return session;
    }

    public void ClearSession(ZDKSNID snId)
    {
      // The key stays with a null value instead of being removed, so GetSession then yields null
      // for it.
      _sessionDictionary[WellezoConvert.ToStringInvariant(snId)] = null;
    }

    public WellezoUsersession AddSession(WellezoUsersession session)
    {
      // Replaces any earlier session for the same network, and an anonymous session is also passed
      // to the API client as its user context.
      _sessionDictionary[WellezoConvert.ToStringInvariant(session.SnId)] = session;

      if (session.SnId == ZDKSNID.Anonymous)
      {
        dapi.SetToUserContext(session);
      }

      return session;
    }

    public void Reset()
    {
      // The values are copied to a list first, so clearing entries does not change the collection
      // being iterated.
      List<Object> vals = _sessionDictionary.Values.ToList();
      foreach (Object entry in vals)
      {
        WellezoUsersession session = entry as WellezoUsersession;
        if (null != session)
        {
          ClearSession(session.SnId);    
        }
      }
    }

    public void SetPlayerId(string playerId)
    {
      // This changes the sessions, not the dictionary's entries, so it iterates the dictionary
      // directly, and the cast check skips the null values left by ClearSession.
      foreach (KeyValuePair<string, Object> pair in _sessionDictionary)
      {
        WellezoUsersession session = pair.Value as WellezoUsersession;
        if (session != null)
        {
          session.PlayerId = playerId;
        }
      }
    }

    public static ZDKSNID StringToSnId(string snIdString)
    {
      ZDKSNID snId = ZDKSNID.Anonymous;

      try
      {
        // Enum.Parse accepts a member name or a number, so the integer text from SnIdToString
        // parses back. A number with no defined member, or text that throws ArgumentException,
        // ends up as Anonymous.
        snId = (ZDKSNID)Enum.Parse(typeof(ZDKSNID), snIdString);

        // Make sure it is actually a valid value.
        if (!Enum.IsDefined(typeof(ZDKSNID), snId))
        {
          snId = ZDKSNID.Anonymous;
        }
      }
      catch (ArgumentException)
      {
        snId = ZDKSNID.Anonymous;
      }

      return snId;
    }

    public static string SnIdToString(ZDKSNID snId)
    {
      return WellezoConvert.ToStringInvariant((int)snId);
    }
  }
}
