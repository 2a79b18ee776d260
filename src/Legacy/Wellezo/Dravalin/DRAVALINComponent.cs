/*
 * Keeps one persistent DRAVALIN game object. Its component builds a DRAVALIN from static config in
 * Awake, exposes that object's Dapi client, key store and session manager, and relays Unity's
 * per-frame Update and pause messages to subscribers. Initialize creates the object once, together
 * with a separate callbacks object, and later calls return the same instance. The Singleton
 * property calls Initialize on first read. A static table maps string keys to pending
 * success/error pairs, so code that holds only a key can later finish the call through
 * CallbackComplete or CallbackError.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZMiniJSON;
using Wellezo.Core.ZLogger;

namespace Legacy.Wellezo.Dravalin
{
	public class DRAVALINComponent : MonoBehaviour
	{
		/// <summary>
		/// Static, so subscribers need no reference to the instance; it is raised from Update once
		/// per frame while the component exists.
		/// </summary>
		public static event Action PerFrameUpdate = null;
		public event Action<bool> OnAppPaused = null;
		public static Dictionary<string, object> DRAVALINConfig;

		public DRAVALINComponent()
		{
		}

		public static Type DRAVALINType = typeof(DRAVALIN);

		/// <summary>
		/// If Initialize has not been called yet, the first read creates the objects with whatever
		/// DRAVALINConfig already holds.
		/// </summary>
		public static DRAVALINComponent Singleton
		{
			get
			{
				if (singleton == null)
				{
					singleton = Initialize ();
				}

				return singleton;
			}
		}

		public static DRAVALINComponent Initialize()
		{
			return Initialize(null);
		}

		public static DRAVALINComponent Initialize(Dictionary<string, object> dravalinConfig)
		{
			return Initialize(null, dravalinConfig);
		}

		public static DRAVALINComponent Initialize(Type dravalinType, Dictionary<string, object> dravalinConfig)
		{
			// Repeated calls ignore their type and config arguments and return the existing
			// instance, so the GameDidLoad subscription below is made only once.
			if (singleton != null)
			{
				return singleton;
			}

			TormeVexNotifications.GameDidLoad += OnGameLoaded;

			// Types not derived from DRAVALIN are ignored, and the current DRAVALINType stays.
			if (dravalinType != null && dravalinType.IsSubclassOf(typeof(DRAVALIN)))
			{
				DRAVALINType = dravalinType;
			}

			// DRAVALINConfig must be set before the AddComponent below. Awake runs inside that call and
			// builds the DRAVALIN from it.
			if (dravalinConfig != null)
			{
				DRAVALINConfig = dravalinConfig;
			}
			
			GameObject callbacks = new GameObject("WellezoUnityCallbacks");
			callbacks.AddComponent<WellezoUnityCallbacks>();
			DontDestroyOnLoad(callbacks);

			GameObject go = new GameObject("DRAVALIN");
			singleton = go.AddComponent<DRAVALINComponent>();
			go.AddComponent<NetStatus>();
			DontDestroyOnLoad(go);

			return singleton;
		}
		
		public void SetProfilerConfig(Dictionary<string, object> config)
		{
			mProfilerConfig = config;
		}
		
		private static void OnGameLoaded()
		{
			// A StackTraceLogType setting above zero turns on the null-callback logging in
			// RegisterCallback.
			int stackTrace = (int)PelneVexDatabase.GetSetting("StackTraceLogType");
			_debug = stackTrace > 0 ? true : false;
		}

		/// <summary>
		/// These pass through to the DRAVALIN built in Awake, so they can be used once AddComponent
		/// in Initialize has returned.
		/// </summary>
		public DapiClientV2 Dapi
		{
			get { return dravalin.Dapi; }
		}

		public WellezoUserKeyStore KeyStore
		{
			get { return dravalin.KeyStore; }
		}

		public WellezoUsersessionManager SessionManager
		{
			get { return dravalin.SessionManager; }
		}
		
		public bool ProfilerEnabled
		{
			get
			{
				return false;
			}
			set
			{
				if (value && mProfilerConfig == null)
				{
					mProfilerConfig = new Dictionary<string, object>();
					mProfilerConfig.Add("CiproToProd", true);
				}
			}
		}
		
		public void StartProfilerLogging()
		{
		}

		protected virtual void Awake()
		{
			if(dravalin == null)
			{
				dravalin = new DRAVALIN(this, DRAVALINConfig);
				dravalin.SetUp();
			}
		}
		
		private void OnDestroy()
		{
			TormeVexNotifications.GameDidLoad -= OnGameLoaded;
		}

		protected virtual void Update()
		{
			if (PerFrameUpdate != null)
			{
				PerFrameUpdate();
			}
		}

		private const float MINIMUM_UPDATE_DELAY = 0.1f;
		private const float MAXIMUM_UPDATE_DELAY = 1.7014117e+38f;

		private static DRAVALINComponent singleton = null;

		private DRAVALIN dravalin = null;
		private Dictionary<string, object> mProfilerConfig = null;
		private static bool _debug = false;		

		#region Callbacks
		private static Dictionary<string, object> _callbacks = new Dictionary<string, object>();
		private static int callbackKey = 0;
		/// <summary>
		/// Wraps the two actions into one Action&lt;bool&gt; under a fresh key: the first call gets
		/// "0", the next "1", and so on. CallbackComplete with that key runs callback and
		/// CallbackError runs error; a null action on the chosen side is skipped.
		/// </summary>
		public static string RegisterCallback(Action callback, Action error)
		{
			if (_debug)
			{
				if (callback == null)
				{
					SVDebugLog.SplunkLogSampled("DRAVALINComponent.RegisterCallback success callback is null ", "DEBUG", Environment.StackTrace);
				}
				
				if (error == null)
				{
					SVDebugLog.SplunkLogSampled("DRAVALINComponent.RegisterCallback error callback is null ", "DEBUG", Environment.StackTrace);
				}
			}
			
			string key = (callbackKey++).ToStringInvariant();
			Action<bool> cb = delegate(bool ok)
			{
				if (ok && callback != null)
				{
					callback.Invoke();
				}
				else if (!ok && error != null)
				{
					error.Invoke();
				}
			};

			_callbacks[key] = cb;
			return key;
		}

		/// <summary>
		/// The entry is removed before the handler runs, so each key fires at most once; an empty,
		/// unknown or already used key does nothing.
		/// </summary>
		private void HandleCallback(string key, bool payload)
		{
			if (string.IsNullOrEmpty(key))
			{
				return;
			}

			object callback;
			if (_callbacks.TryGetValue(key, out callback))
			{
				_callbacks.Remove(key);
			}

			if (callback == null)
			{
				return;
			}

			Action<bool> handler = callback as Action<bool>;
			if (handler == null)
			{
				return;
			}

			handler(payload);
		}

		public void CallbackComplete(string key)
		{
			HandleCallback(key, true);
		}

		public void CallbackError(string key)
		{
			HandleCallback(key, false);
		}
		#endregion

		/// <summary>
		/// Unity sends this when the application pauses (true) or resumes (false); the value is
		/// forwarded to OnAppPaused.
		/// </summary>
		void OnApplicationPause(bool pause)
		{
			if (OnAppPaused != null)
			{
				OnAppPaused(pause);
			}
		}
	}
}
