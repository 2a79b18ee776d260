/*
 * Keeps one anonymous user record in the preference store as a JSON string under a single key,
 * through a singleton created by Initialize. Storing writes every field at once and saves at once.
 * The Userkey property reads the stored key lazily and caches it. A device-based key is produced
 * only when a caller asks for generation, and deleting removes the whole record.
 */
using System;
using System.Text;


namespace Legacy.Wellezo.Dravalin
{
  public class WellezoUserKeyStore
  {
    const string kAnonKeyDataPlayerPrefKey = "anonkey";

    static WellezoUserKeyStore instance = null;

    string _userkey = null;

    private WellezoUserKeyStore()
    {
    }

    [System.Diagnostics.Conditional("DIAG")]
    private static void Diag(string formatStr, params object[] args)
    {
    }

    public static WellezoUserKeyStore Initialize()
    {
      if (instance == null)
      {
        instance = new WellezoUserKeyStore();
      }
      return instance;
    }

    public static WellezoUserKeyStore Singleton
    {
      get
      {
        // Singleton throws until Initialize has run once, whereas Initialize creates the instance
        // when needed.
        if (instance == null)
          throw new System.Exception("You must call WellezoUserKeyStore.Initialize() beforeinvoking WellezoUserKeyStore.Singleton");
        return instance;
      }
    }

    public string Userkey
    {
      get 
      {
        // The key is loaded without generating one, so with nothing stored it stays null and the
        // store is read again on each access until a key is stored or assigned.
        if (null == _userkey)
        {
          _userkey = RetrieveStoredUserKey(false);
        }

        return _userkey;
      }
      set { _userkey = value; }
    }

    public void StoreAppUserKeyUserIdAndZid(string label, 
                                                 string userkey, 
                                                 string userId,
                                                 long zid,
                                                 string token,
                                                 string playerId,
                                                 string expires,
                                                 ZDKSNID snid)
    {
      UserKeyData data = new UserKeyData();
      data.label = label;
      data.userkey = userkey;
      data.userId = userId;
      data.zid = zid;
      data.token = token;
      data.playerId = playerId;
      data.expires = expires;
      data.snid = snid;

      // Replaces any earlier record whole, then saves straight away.
      Preferences.SetString(kAnonKeyDataPlayerPrefKey, ZMiniJSON.Json.Serialize(data.ToJson()));
      Preferences.Save();
    }

    public string RetrieveStoredUserKey(bool generateIfNotPresent)
    {
      string userkey = null;
      if (Preferences.HasKey(kAnonKeyDataPlayerPrefKey))
      {
        string json = Preferences.GetString(kAnonKeyDataPlayerPrefKey, string.Empty);
        UserKeyData data = UserKeyData.FromJson(ZMiniJSON.Json.Deserialize(json));
        // A generated key is returned but not stored, so each call that asks for generation makes
        // it again.
        userkey = (data.userkey != null) ? data.userkey : ((generateIfNotPresent) ? GenerateUserKey() : null);
      }
      else
      {
        userkey = generateIfNotPresent ? GenerateUserKey() : null;
      }

      return userkey;
    }

    public UserKeyData RetrieveStoredUserKeyData()
    {
      if (Preferences.HasKey(kAnonKeyDataPlayerPrefKey))
      {
        string json = Preferences.GetString(kAnonKeyDataPlayerPrefKey, string.Empty);
        return UserKeyData.FromJson(ZMiniJSON.Json.Deserialize(json));
      }

      // With no record, callers get a new default object instead of null.
      return new UserKeyData(); // default anonymous state
    }

    public void DeleteStoredUserKeyData()
    {
      Preferences.DeleteKey(kAnonKeyDataPlayerPrefKey);
      Preferences.Save();
    }

    string GenerateUserKey()
    {
      // Use device unique id to consistently identify the device
      string userKey = SVSystemInfo.deviceUniqueIdentifier;

      return userKey;
    }
  }
}
