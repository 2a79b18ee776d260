using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin;
using UnityEngine;

namespace Legacy.Wellezo.Dravalin
{
	/**
	* Provides access to native Installtracker APIs. Makes it easy to install and use the native Installtracker APIs. The apps using this SDK is tracked for Installs.
	* Optimizing traffic sources to the App is done to target User acquisition.
	*/
	public class WellezoInstalltracker
	{
		private const string kInstallPublish = "installtracker.publish"; 
		private const string kCasperSalt = "YOUR_CASPER_SALT";
		private const string kCastper_zLive_App_Id = "YOUR_ZLIVE_APP_ID";
		private const string kCasper_SNID = "24";
		private const string kFirstLaunchPreference = "app_first_fire";
		private const string kFTUECompletePreference = "ftue_complete";
		private const string kAdNetworkConfirmDownload = "installTracker.adNetworkConfirmDownload";
		private const string kAdNetworkOptimize = "installTracker.adNetworkOptimize";
		private const string INSTALL_TRACKER_VERSION = "Unity-1.0";

		private static WellezoInstalltracker instance = null;

		// Public DAPI
		/** @ignore */
		private DapiClientV2 publicDapiInstance;
	
		/**	 
		 * @ignore
		 **/
		private WellezoInstalltracker()
		{
			WellezoAuth.OnNetworkMapForUser += new WellezoAuth.NetworkMapForUserHandler(this.NetworkMapForUserHandler);
			
			if(publicDapiInstance == null)
			{
				publicDapiInstance = new DapiClientV2();
				// Track first launch
				FirstLaunch();
			}
		}

		//
		// BEGIN C# callbacks from native API
		//

		/**	Android Id of the current device*/
		public static String AndroidId
		{
			get;
			private set;
		}

		private static Dictionary<string, object> argumentsFromNativeCode;

		//uses the context to fetch device id on Android
		/** @ignore */
		private static void _FetchAndroidId(string callbackKey)
		{
			#if UNITY_ANDROID
			JavaVM.AttachCurrentThread();
			AndroidJavaObject WellezoInstallTrackerBridge = new AndroidJavaObject("com.wellezo.WellezoInstalltracker.WellezoInstalltracker");
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			WellezoInstallTrackerBridge.CallStatic("GetAndroidId", new object[]{currentActivity, callbackKey});
			#endif
		}
		
		/** @ignore */
		public static string DecodeAndroidId(Dictionary<string, object> data, string errorMessage)
		{
			if(data != null)
			{
				AndroidId = data["data"] != null ? data["data"] as string : null;
			}
			
			return WellezoInstalltracker.AndroidId;
		}
		
		/**	Fetch the device Id
		 * @param[in] BFCallback Callback function to get the device Id, else uses the default decodeAndroidId function
		 **/
		/** @ignore */
		public static void FetchAndroidId(BFCallback callback = null)
		{
			if(callback == null)
			{
				callback = delegate(Dictionary<string, object> data, string errorMessage)
				{
					DecodeAndroidId(data, errorMessage);
				};
			}
			
			string cbKey = WellezoCallbackHelper.AddCallbackObjectToCallbackDictionary(callback);
			_FetchAndroidId(cbKey);
		}
		
		//gets parameters from native code
		/** @ignore */
		private static void _GetDefaultArgsFromNativeCode(string callbackKey)
		{
			#if UNITY_ANDROID
			AndroidJavaObject WellezoInstallTrackerBridge = new AndroidJavaObject("com.wellezo.WellezoInstalltracker.WellezoInstalltracker");
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			JavaVM.AttachCurrentThread();
			WellezoInstallTrackerBridge.CallStatic("_GetDefaultArgsFromNativeCode", new object[]{currentActivity, callbackKey});
			#endif
		}
		//
		//END C# Callbacks from native API
		//

		/**
		 * Accessor method for the Installtracker singleton instance
		 * @return WellezoInstalltracker instance 
		 */
		/** @ignore */
		public static WellezoInstalltracker Singleton
		{
			get
			{
				if(instance == null)
				{
					instance = new WellezoInstalltracker();
				}
				
				return instance;
			}
		}
		
		/**
		 * Accessor method the InstallTracker DapiClientV2 instance
		 * @return DapiClientV2 instance 
		 */
		/** @ignore */
		public DapiClientV2 PublicDapiInstance
		{
			get { return publicDapiInstance; }
		}

		// Track app fire & first fire events
		/** @ignore */
		public void FirstLaunch()
		{
			if(PlayerPrefs.GetInt(kFirstLaunchPreference, 0) != 0)
			{
				return;
			}
			
			GetDefaultArgs("AppFireFirstTime", delegate(Dictionary<string, object> arguments, string errorMessage)
			{

				if(arguments != null && errorMessage == null)
				{
					this.PublicDapiInstance.CallImmediate(kInstallPublish, arguments, delegate(DapiResponse response)
                    {
        	            if(response.Error)
        	            {
		                }
        	            else
        	            {
							PlayerPrefs.SetInt(kFirstLaunchPreference, 1);
							PlayerPrefs.Save();
						}
                    });
				}
				
			});


		}

		// Track network mapping events
		/** @ignore */
		public void NetworkMapForUserHandler(string networkUserId, ZDKSNID networkId)
		{
			WellezoInstalltracker.Singleton.NetworkMapForUser(networkUserId, networkId);
		}

		
		/** @ignore */
		public void NetworkMapForUser(string networkUserId, ZDKSNID networkId)
		{
			try
			{
				GetDefaultArgs("networkMap", delegate(Dictionary<string, object> arguments, string errorMessage)
				{
					if(arguments != null && errorMessage == null)
					{
						// Add network ID and user id
						arguments.Add("gameNetworkId", (int)networkId);
						arguments.Add("gameNetworkUserId", networkUserId);

						this.PublicDapiInstance.CallImmediate(kInstallPublish, arguments, delegate(DapiResponse response)
		        		{
						});
					}
					
				});
			}
			catch(Exception)
			{
			}
		}
		
		// Track ad link clicks
		/** @ignore */
		public void ReportAdClick(int targetGameId, string targetGame, string source, string affiliate, string creative, string campaign)
		{
			GetDefaultArgs("AdClick", delegate(Dictionary<string, object> arguments, string errorMessage)
			{
				if(arguments != null && errorMessage == null)
				{
					// Add cross promo specific params
					arguments["targetGameId"] = targetGameId;
					arguments["targetGame"] = targetGame;
					arguments["source"] = source;
					arguments["affiliate"] = affiliate;
					arguments["creative"] = creative;
					arguments["campaign"] = campaign;

					this.PublicDapiInstance.CallImmediate(kInstallPublish, arguments, delegate(DapiResponse response)
					{
					});
				}
			});
		}
		
		/** @ignore */
		public void AdNetworkConfirmDownload()
		{
			try
			{
				if(PlayerPrefs.GetInt(kAdNetworkConfirmDownload, 0) != 0)
				{
					return;
				}

				AdNetworkOptimize("conversion");
			}
			catch(Exception)
			{
			}
		}
		
		/** @ignore */
		public void AdNetworkOptimize(string userAction)
		{
			GetDefaultArgs(userAction, delegate(Dictionary<string, object> arguments, string errorMessage)
			{
				if(arguments != null && errorMessage == null)
				{	
					this.PublicDapiInstance.CallImmediate(kAdNetworkOptimize, arguments, delegate(DapiResponse response)
					{
						if(response.Error)
						{
						}
						else if(userAction == "conversion")
						{
							PlayerPrefs.SetInt(kAdNetworkConfirmDownload, 1);
							PlayerPrefs.Save();
						}
					});
				}
			});
		}

		private static string GetSaltedMac()
		{
			return null;
		}
		
		/** @ignore */
		private void GetDefaultArgs(string userAction, BFCallback callback)
		{
			if(WellezoInstalltracker.argumentsFromNativeCode != null && argumentsFromNativeCode != null)
			{
				WellezoInstalltracker.argumentsFromNativeCode["userAction"] = userAction;
				callback(WellezoInstalltracker.argumentsFromNativeCode, null);
			}
			else
			{
				Dictionary<string, object> arguments = new Dictionary<string, object>();
				
				// Add tracking specific parameters
				arguments["snId"] = kCasper_SNID;
				arguments["sourceGameId"] = WellezoConstants.AppId;
				arguments["clientId"] = (int)WellezoConstants.ClientId;
				arguments["userAction"] = userAction;
				arguments["itVersion"] = INSTALL_TRACKER_VERSION;
				arguments["appVersion"] = WellezoConstants.GameSkuVersion;
				
				BFCallback argumentsFromNativeCodeCallback = delegate(Dictionary<string, object> data, string errorMessage)
				{
					if(data != null)
					{
						try
						{
							Dictionary<string, object> hash = data;
							if(data.ContainsKey("data"))
							{
								hash = (Dictionary<string, object>)data["data"];                
							}
							
							// Add native provided params
							foreach (KeyValuePair<string, object> entry in hash)
							{
								arguments[entry.Key] = entry.Value;
							}
						}
						catch(Exception)
						{
						}
					}
					
					callback(arguments, errorMessage);
				};
				
				string argumentsFromNativeCodeCallbackKey = WellezoCallbackHelper.AddCallbackObjectToCallbackDictionary(argumentsFromNativeCodeCallback);
				_GetDefaultArgsFromNativeCode(argumentsFromNativeCodeCallbackKey);
			}
		}

		/**
		 * Returns the DeviceId
		 * @return Device id
		 */
		public static string GetDeviceId()
		{
			return WellezoInstalltracker.AndroidId;
		}

		/**
		 * Returns the IDFA for iOS devices
		 * @return IDFA of the current device
		 */
		public static string GetIDFA()
		{
			return null;    
		}
	}
}
