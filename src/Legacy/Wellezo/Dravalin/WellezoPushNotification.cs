/*
 * Sets up push notifications for this player and sends them through a messaging HTTP service.
 * Registration starts in `RegisterForRemoteNotifications`, which stores the sender id and hands a
 * callback key to an Android Java bridge (GCM or ADM). When a device token comes back,
 * `RegisterDeviceToken` PUTs it under the session zid. Sends go out either directly or wrapped in
 * a forward envelope for a localization service. Every request passes through `ServiceCallJson`
 * and `ServiceCall`, which build the URI and headers from the current session; responses pass
 * through `CommonCallback` and `ParseResponseContainer`. Static fields keep the sender id between
 * those steps and the last request and response text for debugging.
 */
using System;
using System.Collections.Generic;
using HTTP;
using UnityEngine;

namespace Legacy.Wellezo.Dravalin
{
    public class WellezoPushNotification
    {
        /// <summary>
        /// Key names used when `ToDictionary` builds the per-platform bodies.
        /// </summary>
        public static class PushNotificationKeys
        {
            // Meta keys
            public static readonly string kMessage = "message";
            public static readonly string kSandbox = "sandbox";
            public static readonly string kAppData = "appData";
            public static readonly string kBadgeCount = "badgeCount";
            public static readonly string kSound = "sound";
            public static readonly string kVars = "vars";

            // Platform keys
            public static readonly string kPlatformIOS = "ios";
            public static readonly string kPlatformAndroid = "android";
            public static readonly string kPlatformWP8 = "windows";
            
            public static readonly string kTitle = "title";
            public static readonly string kType = "type";
            public static readonly string kTransportWindows = "wns";
            public static readonly string kTransportWP8 = "mpns";
            public static readonly string kWindowsText1 = "Text1";
            public static readonly string kWindowsText2 = "Text2";
            public static readonly string kWindowsInner = "binding";
            public static readonly string kWindowsBindingTemplate = "template";
            public static readonly string kWindowsBindingText = "text";
            public static readonly string kWindowsBindingTextInner1 = "1";
            public static readonly string kWindowsBindingTextInner2 = "2";
        }

        /// <summary>
        /// A value type, so `GetCommonMessageBody` assigning `appData` changes the instance it was
        /// called on, and later calls see that dictionary.
        /// </summary>
        public struct PushNotification
        {
            public string message;
            public bool isLocalized;
            public string localeString;
            public bool sandbox;
            public Dictionary<string, string> appData;
            public Dictionary<string, Dictionary<string, Dictionary<string, string>>> meta;
            public string badgeCount;
            public string sound;
            public Dictionary<string, string> vars;
            public string title;
            public string type;
            public string transportwindows;
            public string transportwp8;
            public int templateID;

            /// <summary>
            /// Maps `message`, `title` and `type` to `contents`, `subject` and `name`; both send
            /// paths use this as the `params` object.
            /// </summary>
            public Dictionary<string, object> GetParamsDictionary()
            {
                return new Dictionary<string, object>
                {
                    { "contents", message },
                    { "subject", title },
                    { "name", type }
                };
            }

            /// <summary>
            /// Adds only non-empty values, so a notification without badge, sound, title or
            /// `appData` yields an empty body.
            /// </summary>
            private Dictionary<string, object> GetCommonMessageBody()
            {
                Dictionary<string, object> body = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(badgeCount))
                {
                    body.Add(PushNotificationKeys.kBadgeCount, badgeCount);
                }
                if (!string.IsNullOrEmpty(sound))
                {
                    body.Add(PushNotificationKeys.kSound, sound);
                }
                if (!string.IsNullOrEmpty(title))
                {
                    // When `title` is set, it is copied into `appData` unless that key already
                    // exists. All three platform bodies then hold the same `appData` dictionary
                    // object.
                    if (appData == null) appData = new Dictionary<string, string>();
                    if (!appData.ContainsKey(PushNotificationKeys.kTitle)) appData.Add(PushNotificationKeys.kTitle, title);
                }
                if (appData != null && appData.Count > 0)
                {
                    body.Add(PushNotificationKeys.kAppData, appData);
                }
                return body;
            }

            /// <summary>
            /// Result shape: `ios`, `android` and `windows` bodies, plus `vars` when non-empty.
            /// Every body starts from the shared common keys.
            /// </summary>
            public Dictionary<string, object> ToDictionary()
            {
                Dictionary<string, object> result = new Dictionary<string, object>();
                Dictionary<string, object> iosBody = GetCommonMessageBody();
                Dictionary<string, object> androidBody = GetCommonMessageBody();
                Dictionary<string, object> windowsBody = GetCommonMessageBody();
                Dictionary<string, string> windowsToast = new Dictionary<string, string>();
                Dictionary<string, string> wp8Message = new Dictionary<string, string>();
                Dictionary<string, string> wp8Text = new Dictionary<string, string>();
                Dictionary<string, object> windowsVisual = new Dictionary<string, object>();
                Dictionary<string, object> windowsBinding = new Dictionary<string, object>();
                Dictionary<string, string> windowsBindingText = new Dictionary<string, string>();

                // With an empty message, no platform gets a message key, and `windows` holds only
                // the common keys plus `type`.
                if (!string.IsNullOrEmpty(message))
                {
                    if (!isLocalized)
                    {
                        iosBody.Add(PushNotificationKeys.kMessage, message);
                        androidBody.Add(PushNotificationKeys.kMessage, message);
                        wp8Text.Add(PushNotificationKeys.kWindowsText1, WellezoConstants.gameTitle);
                        wp8Text.Add(PushNotificationKeys.kWindowsText2, message);

                        // In this branch both Windows transports carry JSON text as a string under
                        // `message`, not nested dictionaries. `title` and `message` are inserted
                        // directly into the toast string.
                        string wp8Json = ZMiniJSON.Json.Serialize(wp8Text);
                        string toastJson = "{\"visual\":{\"binding\":{\"_attribute\":{\"template\":\"ToastText02\"}, \"text1\":{\"_attribute\":{\"id\":\"1\"},\"_value\":\"" + title
                            + "\"}, \"text2\":{\"_attribute\":{\"id\":\"2\"}, \"_value\":\"" + message + "\"}}}}";

                        wp8Message.Add(PushNotificationKeys.kMessage, wp8Json);
                        windowsToast.Add(PushNotificationKeys.kMessage, toastJson);
                        windowsBody.Add(PushNotificationKeys.kTransportWP8, wp8Message);
                        windowsBody.Add(PushNotificationKeys.kTransportWindows, windowsToast);
                    }
                    else
                    {
                        // Localized text is filled in by the service in place of "~return"
                        iosBody.Add(PushNotificationKeys.kMessage, "~return");
                        androidBody.Add(PushNotificationKeys.kMessage, "~return");
                        // In the localized branch the Windows transports hold nested dictionaries
                        // in place of the JSON strings used above.
                        wp8Text.Add(PushNotificationKeys.kWindowsText1, WellezoConstants.gameTitle);
                        wp8Text.Add(PushNotificationKeys.kWindowsText2, "~return");

                        windowsBindingText.Add(PushNotificationKeys.kWindowsBindingTextInner1, string.Empty);
                        windowsBindingText.Add(PushNotificationKeys.kWindowsBindingTextInner2, "~return");
                        windowsBinding.Add(PushNotificationKeys.kWindowsBindingTemplate, "ToastText02");
                        windowsBinding.Add(PushNotificationKeys.kWindowsBindingText, windowsBindingText);
                        windowsVisual.Add(PushNotificationKeys.kWindowsInner, windowsBinding);

                        windowsBody.Add(PushNotificationKeys.kTransportWP8, wp8Text);
                        windowsBody.Add(PushNotificationKeys.kTransportWindows, windowsVisual);
                    }
                }

                // `sandbox` goes only into the iOS body, and only when true.
                if (sandbox)
                {
                    iosBody.Add(PushNotificationKeys.kSandbox, sandbox);
                }

                // Added even when `type` is null or empty.
                windowsBody.Add(PushNotificationKeys.kType, type);

                result.Add(PushNotificationKeys.kPlatformIOS, iosBody);
                result.Add(PushNotificationKeys.kPlatformAndroid, androidBody);
                result.Add(PushNotificationKeys.kPlatformWP8, windowsBody);

                if (vars != null && vars.Count > 0)
                {
                    result.Add(PushNotificationKeys.kVars, vars);
                }

                return result;
            }
        }
        
        /// <summary>
        /// Computed once, at static initialization, from `ServerUrl`.
        /// </summary>
        public static string ServiceUrl = WellezoConstants.ServerUrl + "/messaging/v1";

        // Debug to track the push notification request & Response
        public static string DBG_PUSH_DBG_REGISTER_STR= string.Empty;
        /// <summary>
        /// Payload of the last request and text of the last response, overwritten on every call.
        /// </summary>
        public static string pnrequest= string.Empty;
        public static string pnresponse= string.Empty;

        // GCM manager object references
        private static AndroidJavaObject WellezoGCMManagerBridge  = new AndroidJavaObject("com.wellezo.GCM.WellezoGCMManager");
        private static AndroidJavaObject WellezoADMManagerBridge  = new AndroidJavaObject("com.wellezo.ADM.WellezoADMManager");

        private static AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        private static AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        private static readonly string kDeviceToken = "deviceToken";
		
		// Used by the Register Remote Notification call first.
        private static string androidSenderIdPassed = null;

        #region GCM manager methods

        /// <summary>
        /// `senderId` is not passed on; the ADM bridge gets only the activity and the callback key.
        /// The thread is attached before each Java call.
        /// </summary>
        private static void _RegisterForADM(string senderId, string callbackKey) {
            JavaVM.AttachCurrentThread ();
            WellezoADMManagerBridge.CallStatic("_RegisterForADM", currentActivity, callbackKey);
        }
        
        private static void _RegisterForGCM(string senderId, string callbackKey) {
            JavaVM.AttachCurrentThread ();
            WellezoGCMManagerBridge.CallStatic("_RegisterForGCM", currentActivity, senderId, callbackKey);
        }

        #endregion

        #region Push Notification
        
        /// <summary>
        /// Register for local test notifications on device.
        /// </summary>
        public static void RegisterForLocalNotifications()
        {
        }

        /// <summary>
        /// Register device to receive remote notifications.
        /// <param name="androidSenderId">Returned when creating a new Google API project for GCM
        /// (in form of number i.e. "23654823". Required to receive push notifications on the device.</param>
        /// <param name="isKindle">Boolean flag for kindle devices.</param>
        /// <param name="callback"> Call back received with deviceToken after registration
        /// succeeds else null.</param>
        /// </summary>
        public static void RegisterForRemoteNotifications(string androidSenderId = "", BFCallback callback = null, bool isKindle = false)
        {
            // Stored before the native call so that the later token callback can read it.
            androidSenderIdPassed = androidSenderId;

            // Runs when the native side reports back. Errors go to the caller unchanged. On
            // success, `transport` defaults to ADM or GCM from `isKindle` unless the data supplies
            // one.
            BFCallback cb = delegate(Dictionary<string, object> data, string errorMessage) {
                // Get DeviceTokenToRegisterForPN.
                if (errorMessage != null) 
                {
                    if(callback != null) {
                        callback(data,errorMessage);
                    }
                }
				else 
                {
                    var deviceToken = data.GetOrThrow<string>(kDeviceToken);
                    string transport = null;
                    transport = isKindle ? "ADM" : "GCM";
                    if(data.ContainsKey("transport")) {
                        transport = data.GetOrThrow<string>("transport");
                    }
                    RegisterDeviceToken(deviceToken, callback, transport);
                }
            };

            // This key is what the Java side is given to find `cb` again.
            string key = WellezoCallbackHelper.AddCallbackObjectToCallbackDictionary(cb);

			// Only an empty string throws; a null sender id passes here. The default `""` makes a
			// call with no arguments throw.
			if(androidSenderId != null && androidSenderId.Length < 1) {
				throw new System.Exception("Registering for Pushnotfications for Android requires the android senderId");
			}
			
            if(isKindle) 
                _RegisterForADM(androidSenderId, key);
            else
                _RegisterForGCM(androidSenderId, key);            
        }

        /// <summary>
        /// Registers for remote device token which will be used to send
        /// push notifications to this device.
        /// <param name="deviceToken">Required to receive push notifications on the device.</param>
        /// <param name="transport"> transport notifications received over "ADM" / "GCM"/ "OS" / "APN"/ "WNS".</param>
        /// </summary>
        private static void RegisterDeviceToken(string deviceToken, BFCallback callback, string transport = null)
		{
			// Without a client or session, the caller gets a failure message and nothing is sent.
			if (DapiClientV2.Singleton == null || DapiClientV2.Singleton.CurrentSessionObject == null)
			{
				string failMsg = string.Format ("Failed: Registering for remote notifications, dapi/session is null");

				if (callback != null) {
					callback (null, failMsg);
				}
			}
			else
			{
				// A null token sends nothing and does not invoke the callback.
				if( deviceToken != null )
				{
					string transportRD = deviceToken;
	                string id = GetPushNotifID();
	                string token = transportRD;
	                string deviceId = WellezoUserKeyStore.Singleton.Userkey;

	                // A null user key is reported both ways: the callback gets the message, then
	                // the same message is thrown.
	                if (deviceId == null)
	                {
	                    string failMsg = string.Format ("Failed: Registering for push notifications, userKey is empty");
						if (callback != null) {
							callback (null, failMsg);
						}

						throw new Exception(failMsg);
	                }

	                string cid = WellezoConvert.ToStringInvariant((int)WellezoConstants.ClientId);
					// `BundleId` is always overwritten: `product_id` ends as the stored sender id,
					// or empty, which throws.
					string product_id = WellezoConstants.BundleId;
					if(androidSenderIdPassed != null && androidSenderIdPassed.Length > 0) {
						product_id = androidSenderIdPassed;
					}
					else {
						product_id = string.Empty;
					}

					if(product_id.Length < 1) {
						throw new System.Exception("Android senderId cannot be empty. Probably was dropped from the previous method. Please check.");
					}

	                Dictionary<string, object> postBody = new Dictionary<string, object>
	                {
	                    {"client_id", cid},
	                    {"token", token},
	                    // normally this would require a user to be logged in, but we set the device key as a workaround
	                    {"device_id", deviceId},
	                    {"product_id", product_id},
	                    {"platform", WellezoConstants.PNClientPlatform}
	                };
					
					string debugStr = string.Empty;
	                foreach(string key in postBody.Keys)	debugStr = debugStr+key + "=" + postBody[key] +"\n";
					
	                // `id` is the session zid as text, or "0" without a session. Example: zid 123
	                // gives `channel/pn/id/123`.
	                string pathAndQuery = string.Format("channel/pn/id/{0}", id);
	                // A non-Ok result gives the callback an error. Otherwise the inner `Data` must
	                // be a dictionary, or the callback gets an "unexpected result" message. The
	                // returned debug text is kept in `DBG_PUSH_DBG_REGISTER_STR`.
	                string reslt= ServiceCallJson("PUT", pathAndQuery, postBody, false, request => CommonCallback<LeaderboardsV2Model.GenericDataModel>(request, result =>
													{
														if (callback == null) return;
														if (result.Result != LeaderboardsV2.Result.Ok) {
															callback( null , "Unsuccessful result from RegisterDeviceToken: " + result);
														} else {
				                                        	var dict = result.ResponseContainer.Data.Data as Dictionary<string, object>;
				                                        	if (dict != null) callback(dict, null);
				                                        	else callback(null, "Unexpected result from PN registration service call: " + result);
														}

				                                    }));
					
					DBG_PUSH_DBG_REGISTER_STR= reslt;
				}
				else
				{
				}
			}
		}
	
        /// <summary>
        /// Gets the PushNotificationZid for the user
        /// <returns>long PushNotificationZid for the user</returns>
        public static long GetPushNotifIDLong()
        {
            // Returns 0 when there is no client or session.
            return (DapiClientV2.Singleton == null || DapiClientV2.Singleton.CurrentSessionObject == null)
                ? 0
                : DapiClientV2.Singleton.CurrentSessionObject.Zid;
        }

        /// <summary>
        /// Gets the PushNotificationZid for the user
        /// <returns>String PushNotificationZid for the user</returns>
        public static string GetPushNotifID()
        {
            return GetPushNotifIDLong().ToString();
        }

        /// <summary>
        /// Builds `{payload:{locale, package, key, forward, replacements?, objects?}}`. `forward`
        /// describes a `SendPushNotification` call to the messaging service, with headers, URL
        /// parameters and the template payload. Returns null without a session.
        /// </summary>
        public static Dictionary<string, object> GetLocalizedPushNotificationToZidPayload(long zid, int eventType, PushNotification pushNotification, string locale, 
            string package, string key, Dictionary<string, object>replacements, Dictionary<string, object> objects) {
            if (DapiClientV2.Singleton != null && DapiClientV2.Singleton.CurrentSessionObject != null)
			{
                // Each entry pairs a placeholder with a comma-separated path: `~token` with the
                // `Authorization` header, `~return` with `payload,params,contents`.
                Dictionary<string, object> replacePATpayload = new Dictionary<string, object>(){{"~token", "header,Authorization"}};
                Dictionary<string, object> replaceReturn = new Dictionary<string, object>(){{"~return", "payload,params,contents"}};

                Dictionary<string, object> headers = new Dictionary<string, object>{
                    { "Authorization", "~token" }                    
                };

                Dictionary<string, object> urlParams = new Dictionary<string, object>{
                    { "appId", WellezoConstants.AppId },
                    { "id", zid }
                };

                Dictionary<string, object> pnLocalizedPayload = new Dictionary<string, object>{
                    { "locale", pushNotification.localeString },
                    { "params", pushNotification.GetParamsDictionary() },
                    { "template_id", pushNotification.templateID },
                };

                Dictionary<string, object> forwardField = new Dictionary<string, object>{
                    {"replace", new Dictionary<string, object>[]{ replacePATpayload, replaceReturn}},
                    {"service", "messaging"},
                    {"api", "SendPushNotification"},
                    {"header", headers},
                    {"url-params", urlParams},
                    {"payload", pnLocalizedPayload}
                };

                List<object> replacementsList = new List<object>(0);
                // `replacements` and `objects` must not be null, since `foreach` over null throws.
                // Each pair goes to `ParamsToHash` as a two-element array and is listed in
                // enumeration order.
                foreach (KeyValuePair<string, object> replacement in replacements)
                {
                    Dictionary<string, object> replacementHash = DapiClientV2.ParamsToHash(new object[] { replacement.Key, replacement.Value });
                    replacementsList.Add(replacementHash);
                }

                List<object> objectsList = new List<object>(0);
                foreach (KeyValuePair<string, object> myObject in objects)
                {
                    Dictionary<string, object> objectHash = DapiClientV2.ParamsToHash(new object[] { myObject.Key, myObject.Value });
                    objectsList.Add(objectHash);
                }

                // Alternating name and value entries, turned into one dictionary by
                // `ParamsToHash`.
                List<object> payloadParamsList = new List<object>{"locale", locale,
                                "package", package,
                                "key", key,
                                "forward", forwardField};
                // The lists are never null; they are added only when non-empty, so empty inputs
                // leave out the `replacements` and `objects` keys.
                if(replacementsList != null && replacementsList.Count > 0) {
                    payloadParamsList.Add("replacements");
                    payloadParamsList.Add(replacementsList);
                }
                if(objectsList != null && objectsList.Count > 0) {
                    payloadParamsList.Add("objects");
                    payloadParamsList.Add(objectsList);
                }

                Dictionary<string, object> payloadParams = DapiClientV2.ParamsToHash(payloadParamsList.ToArray());
                Dictionary<string, object> fullPayload = DapiClientV2.ParamsToHash(new object[] { "payload", payloadParams});

                return fullPayload;
            }
            return null;
        }

        public static void SendPushNotificationToZidThroughLocalization(long zid, int eventType, PushNotification pushNotification, string locale, 
            string package, string key, Dictionary<string, object>replacements, Dictionary<string, object> objects, LeaderboardsV2.Callback<LeaderboardsV2Model.GenericDataModel> callback)
        {
            // Without a session nothing is sent and `callback` is never invoked.
            if (DapiClientV2.Singleton != null && DapiClientV2.Singleton.CurrentSessionObject != null)
			{
                Dictionary<string, object> fullPayload = GetLocalizedPushNotificationToZidPayload(zid, eventType, pushNotification, locale, 
                    package, key, replacements, objects);

                // With `throughLocalization` true, the empty path is ignored and the URI is built
                // from `LocalizationUrl` and the app version.
                ServiceCallJson("POST", string.Empty, 
                    fullPayload, true, request => CommonCallback<LeaderboardsV2Model.GenericDataModel>(request, callback));
            }
            else
            {
            }
        }

        /// <summary>
        /// Sends push notification to a specific zid.
        /// <param name="zid">Zid.</param>
        /// <param name="eventType">Event type.</param>
        /// <param name="callback">Callback invoked when we receive successful/failed response
		/// form the dapi server.</param>        
        /// </summary>
        public static void SendPushNotificationToZid(long zid, int eventType, PushNotification pushNotification, LeaderboardsV2.Callback<LeaderboardsV2Model.GenericDataModel> callback)
        {
            if (DapiClientV2.Singleton != null && DapiClientV2.Singleton.CurrentSessionObject != null)
			{
                    // The same locale, params and template body that the localized path nests
                    // under `forward.payload`, posted straight to the messaging service.
                    Dictionary<string, object> postBody = new Dictionary<string, object>
                    {
                        { "locale", pushNotification.localeString },
                        { "params", pushNotification.GetParamsDictionary() },
                        { "template_id", pushNotification.templateID }
                    };
                                
                    // Example: zid 42 gives `channel/pn/id/42/send` under
                    // `ServiceUrl/app/{AppId}`.
                    var pathAndQuery = string.Format("channel/pn/id/{0}/send", zid);
                    ServiceCallJson("POST", pathAndQuery, postBody, false, request => CommonCallback<LeaderboardsV2Model.GenericDataModel>(request, callback));
			}
			else
			{
			}
        }

        /// <summary>
        /// A missing or empty response gives an empty container with `StatusCode` "1" in place of
        /// parsed JSON. The raw text, or null, is recorded in `pnresponse` first.
        /// </summary>
        private static LeaderboardsV2Model.ResponseContainer<T> ParseResponseContainer<T>(Request request) where T : ILoadJson, new()
        {
            // We typically return an empty collection with no data when a network error occurs
            pnresponse = request.response == null ? null : request.response.Text;
            if (request.response == null || string.IsNullOrEmpty(request.response.Text))
            {
                return new LeaderboardsV2Model.ResponseContainer<T> { StatusCode = "1" };
            }

            return LeaderboardsV2Model.ResponseContainer<T>.FromJson(request.response.Text);
        }

        /// <summary>
        /// Logs the raw response, parses it, and passes the request and container together to the
        /// callback, if one is given.
        /// </summary>
        private static void CommonCallback<T>(Request request, LeaderboardsV2.Callback<T> callback, params LeaderboardsV2.ResultCode[] silentFailures) where T : ILoadJson, new()
        {
            Debug.Log("PN callback: " + (request.response == null ? "null" : request.response.Text));
            var container = ParseResponseContainer<T>(request);
            var args = new LeaderboardsV2.CallbackArgs<T>(request, container);

            if (callback != null)
            {
                callback(args);
            }
        }

        /// <summary>
        /// Registers a non-ziggy email for an authenticated player
        /// </summary>
        /// <param name="email">The email to register for Push Notifications on for Stat Cards and other campaigns</param>        
        /// <param name="callback">Called after a response has been received from the server</param>
        public static void RegisterEmail(string email, LeaderboardsV2.Callback<LeaderboardsV2Model.GenericDataModel> callback)
        {
            // An empty or null email returns without calling `callback`.
            if (string.IsNullOrEmpty(email))
            {
                return;
            }
            
			if (DapiClientV2.Singleton != null && DapiClientV2.Singleton.CurrentSessionObject != null)
			{
				Dictionary<string, object> postBody = new Dictionary<string, object>
                {
                    {"email", email}
                };

                // Registers the email under the current session's zid.
                var pathAndQuery = string.Format("channel/email/id/{0}", DapiClientV2.Singleton.CurrentSessionObject.Zid);
                ServiceCallJson("PUT", pathAndQuery, postBody, false, request => CommonCallback<LeaderboardsV2Model.GenericDataModel>(request, callback));
			}
			else
			{
			}
        }
	
		private static string ServiceCallJson(string method, string pathAndQuery, System.Collections.IDictionary payload, bool throughLocalization,
			Action<Request> callback)
        {
            // A null payload stays null, so `ServiceCall` adds no body and no `Content-Type`.
            var json = payload == null ? null : ZMiniJSON.Json.Serialize(payload);
            return ServiceCall(method, pathAndQuery, json, throughLocalization, callback);
        }
		
        private static string ServiceCall(string method, string pathAndQuery, string payload, bool throughLocalization, Action<Request> callback)
        {
            string uri;
            if(!throughLocalization) {
                // Example: path `channel/pn/id/7` gives
                // `{ServiceUrl}/app/{AppId}/channel/pn/id/7`.
                uri = string.Format("{0}/app/{1}/{2}", ServiceUrl, WellezoConstants.AppId, pathAndQuery);
            } else {
                uri = string.Format("{0}/{1}", WellezoConstants.LocalizationUrl, WellezoConstants.AppVersionForLocalizationService);
            }

            Request request = new Request(method, uri);
           
            // `DapiClientV2.Singleton` is used without a null check, so callers must make sure it
            // exists. Each public caller here checks it first.
            WellezoUsersession session = DapiClientV2.Singleton.CurrentSessionObject;
            if (session == null)
            {
                // Without a session, the callback gets the unsent request right away, and an empty
                // debug string is returned.
                callback(request);
                return string.Empty;
            }
		
            request.headers.Add("app-id", WellezoConstants.AppId);
            // URIs containing the host checked here get a token `Authorization` header. All others
            // get user identity headers built from the session zid and player id, with a fixed
            // network id.
            if(uri.Contains("api.pushservice.example")) {
                request.headers.Add("Authorization", "Token " + session.SessionToken);
            } else {
                request.headers.Add("auth-type", "user");
                request.headers.Add("network-id", "24");
                request.headers.Add("network-player-id", session.Zid.ToString());
                request.headers.Add("zid", session.Zid.ToString());
                request.headers.Add("player-id", session.PlayerId);
            }

            if (payload != null)
            {
                request.headers.Add("Content-Type", "application/json");
                request.bytes = System.Text.Encoding.UTF8.GetBytes(payload);
            }
			
			// The returned text lists the URI, every header, and the payload.
			string debugStr = "PN Full request: " + request.uri;
			debugStr = debugStr + "\nRequest headers: ";
			var dict = request.headers.ToDictionary();
			foreach(string key in dict.Keys)	debugStr = debugStr+"\n    "+ key + "=" + dict[key];
			if(payload!= null	)	debugStr = debugStr +"\nBytes: "+ payload;
            
            request.Send(callback);
			
			// Recorded after `Send` starts the request, so `pnrequest` holds the payload of the
			// last request sent.
			pnrequest = payload;
			
			return debugStr;
        }

		public static void RemoveDeviceContactForZid(DapiResponseCallback onSuccess)
        {
        }

        #endregion
    }
}
