/*
 * Sets up the legacy client from a host MonoBehaviour and an optional config dictionary, and SetUp
 * does the work only once per instance. SetUp first lets the config override the static constants.
 * It then registers the web request type and the preference provider. Only after that does it get
 * the API client, key store and session manager, and hand all three to WellezoAuth. The key store
 * and session manager come from static Initialize calls that return any existing instance, so a
 * second DRAVALIN shares them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Legacy.Wellezo.Dravalin
{
  public class DRAVALIN
  {
    protected bool setup = false;
    protected MonoBehaviour runner = null;
    protected Dictionary<string, object> config = null;
    private Type webRequestType = null;
    private IPreferenceProvider preferences = null;

    public DRAVALIN(MonoBehaviour runner, Dictionary<string, object> config = null)
    {
      this.runner = runner;
      // A null config becomes an empty dictionary, so SetConstants can look up keys without
      // checking for null.
      this.config = (config != null) ? config : new Dictionary<string, object>();
    }

    //properties
    public virtual DapiClientV2 Dapi { get; protected set; }
    public virtual WellezoUserKeyStore KeyStore { get; protected set; }
    public virtual WellezoUsersessionManager SessionManager { get; protected set; }

    public virtual void SetUp()
    {
      if (!setup)
      {
        // The flag is never cleared, so a repeated call returns at once and the steps below run
        // once per instance.
        setup = true;

        SetConstants();
  
        WebService.SetRequestFactory(WebRequestType);
        Preferences.Initialize(PreferenceProvider);
  
        this.Dapi = DapiClientV2.Singleton;

        this.KeyStore = WellezoUserKeyStore.Initialize();
        // The session manager needs Dapi, which is why Dapi is assigned just above.
        this.SessionManager = WellezoUsersessionManager.Initialize(Dapi);
        WellezoAuth.Initialize(Dapi, SessionManager, KeyStore);
      }
    }

    public virtual void TearDown()
    {
    }

    public virtual void Update()
    {
    }


    protected virtual void SetConstants()
    {
      // This looks odd, but it allows for unit testing in a separate and settable config
      WellezoConstants.AppId = config.GetOrDefault("appId", WellezoConstants.AppId);
      WellezoConstants.DapiUrl = config.GetOrDefault("dapiUrl", WellezoConstants.DapiUrl);
      WellezoConstants.DeviceName = config.GetOrDefault("deviceName", WellezoConstants.DeviceName);
      WellezoConstants.UserkeyLabel = config.GetOrDefault("userkeyLabel", WellezoConstants.UserkeyLabel);
      // The config holds the client id as an int, so a stored 3, for example, is cast to the
      // DRAVALINClientID with value 3.
      WellezoConstants.ClientId = (DRAVALINClientID)config.GetOrDefault("clientId", (int)WellezoConstants.ClientId);
      WellezoDebug.showDebugMessages = config.GetOrDefault("showDebug", WellezoDebug.showDebugMessages);
    }

    /// <summary>
    /// Created lazily, with one provider per DRAVALIN instance. Subclasses can override it to supply
    /// test storage.
    /// </summary>
    protected virtual IPreferenceProvider PreferenceProvider
    {
      get
      {
        if (preferences == null)
        {
          preferences = new UnityPreferences();
        }

        return preferences;
      }
    }

    protected virtual Type WebRequestType
    {
      get
      {
        if (webRequestType == null)
        {
          // The first access also hands the runner to UnityWebRequest as its coroutine runner.
          webRequestType = typeof(UnityWebRequest);
          UnityWebRequest.CoroutineRunner = runner;
        }

        return webRequestType;
      }
    }
  }
}
