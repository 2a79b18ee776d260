using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Legacy.Wellezo.Dravalin;

using Wellezo.Core.CustomCoroutines;
using Wellezo.Core.Util;
using Wellezo.Core.ZLogger;
using Wellezo.Payments.IAP;
using Wellezo.Dravalin.Services.Common;

/// <summary>
/// This component initializes the IAP library when a player authenticates.
/// </summary>
public class InAppPurchaseInitializer : MonoBehaviour
{
    private const string ZRT_KEY_IAP_RETRY_DELAY = "Iap_Retry_Delay";
    
    private static Wellezo.Core.ZLogger.Logger logger = null;
    
    public static bool Initialized = false;

    private ServiceSession serviceSession;
    
    /////////////////////////////
    // Properties
    /////////////////////////////
    
    /// <summary>Get a reference to the InAppPurchaser set in the InAppPurchasePackage</summary>
    private InAppPurchaserBase InAppPurchaser
    {
        get 
        { 
            return InAppPurchasePackage.Instance == null ? null : InAppPurchasePackage.instance.InAppPurchaser;
        }
    }

    void Start ()
    {
        // The logger is static, so each instance's Start replaces it.
        logger = new Wellezo.Core.ZLogger.Logger(typeof(InAppPurchaseInitializer));
    }

    /////////////////////////////
    // MonoBehaviour methods
    /////////////////////////////

    void Awake()
    {
        // Subscribing in Awake catches a sign-in that fires before Start. OnDestroy removes the
        // handler so a destroyed component is never called back.
        DRAVALINPackageManager.ServicePackageAuthenticate += HandleAuthenticate;
    }

    void OnDestroy()
    {
        DRAVALINPackageManager.ServicePackageAuthenticate -= HandleAuthenticate;
    }
    
	void OnApplicationPause(bool pause)
    {
		// Only resuming (pause false) is forwarded. The purchaser may be null before the package
		// exists.
		if(!pause && InAppPurchaser != null)
		{
	        InAppPurchaser.OnResume();
		}
    }

    /////////////////////////////
    // Methods
    /////////////////////////////

    private void HandleAuthenticate(ServiceSession session, bool autoFlag)
	{
        serviceSession = session;
        
        //Initializing GameMECOmanager as zLocalisation keys may refer to arcane keys and this would be the first instance when we would have to to call GameMecoManager 
        GameMECOManager.Singleton.Initialize();
        
        //set the flag to true , so that Iap calls can be initialised
        Initialized = true;
        // The remote delay is read here, at sign-in, and the coroutine is started a frame later;
        // Initialized is already true by the time it runs.
        DRAVALINPackageManager.Coroutines.CallDelayActionNextFrame(() => DRAVALINPackageManager.CoroutineStarter.StartCoroutine(InitializeWithDelay(PackageProvider.Instance.RemoteSettings.GetInt(ZRT_KEY_IAP_RETRY_DELAY))));
    }
    
    /// <summary>
    /// The delay is in whole seconds. A delay of zero still waits once before initializing.
    /// </summary>
    private IEnumerator InitializeWithDelay(int delay)
    {
        // Give the game a chance to progress before the IAP Services slow it down
        yield return new WaitForSeconds((float)delay); 
        // The purchaser is read again after the wait, so it must still be set in
        // InAppPurchasePackage when the delay ends.
        yield return InAppPurchaser.Initialize();
    }
}
