using System;
using System.Collections.Generic;
using Wellezo.Core;
using Wellezo.Core.JsonUtil;
using Wellezo.Core.Util;
using UnityEngine;

namespace Wellezo.Core.UnityUtil
{
	/// <summary>
	/// Callback bridging helper methods to help make Unity API -> 3rd party plugin API.
	/// </summary>
	/// <example>
	/// Sample Android 3rd party plugin call:
	/// <code>
	///		string callbackId = PluginCallbackBridge.RegisterCallback(delegate(PluginCallbackData callbackData) {
	///			MyCallbackMethod(callbackData);
	///		});
	///		androidJavaObject.Call("MyJavaMethod", callbackId);
	///	</code>
	/// Example Unity callback method:
	/// <code>
	///		void MyCallbackMethod(PluginCallbackData callbackData) {
	///			string data = callbackData.Data;
	///			string error = callbackData.Error;
	///			
	///			if(error == null) {
	///				// Handle data
	///			}
	///			else {
	///				// Handle error
	///			}
	///		}
	/// </code>
	/// </example>
	public class PluginCallbackBridge : MonoBehaviour
	{
		/// <summary>
		/// The bridge object is renamed to this, so native code can send messages to it by this
		/// name.
		/// </summary>
		public const string GameObjectName = "PluginCallbackBridge";
		
		private struct PluginCallback
		{
			public readonly bool KeepRegisteredOnCallback;
			public readonly Action<PluginCallbackData> Callback;
			
			public PluginCallback(bool keepRegisteredOnCallback, Action<PluginCallbackData> callback)
			{
				KeepRegisteredOnCallback = keepRegisteredOnCallback;
				Callback = callback;
			}
		}
		
		private static PluginCallbackBridge instance;
		
		/// <summary>
		/// Made lazily on first use, hidden, and kept across scene loads so pending callbacks
		/// survive scene changes.
		/// </summary>
		private static PluginCallbackBridge Instance {
			get
			{
				if(instance == null) {
					GameObject go = new GameObject();
					PluginCallbackBridge bridge = go.AddComponent<PluginCallbackBridge>();
					
					DontDestroyOnLoad(bridge);
					bridge.hideFlags = HideFlags.HideAndDontSave;
					bridge.SetInstance ();
				}
				
				return instance;
			}
		}
		
		private int callbackIndex = 0;
		private Dictionary<string,PluginCallback> callbacks = new Dictionary<string, PluginCallback>();

		private void Awake ()
		{
			SetInstance ();
		}

		/// <summary>
		/// Keeps one bridge. A second instance, whether from Awake or a scene copy, destroys its
		/// own GameObject.
		/// </summary>
		private void SetInstance ()
		{
			if(instance == this) { return; }
			
			if(instance == null) {
				instance = this;
				name = GameObjectName;
			}
			else {
				Destroy(gameObject);
			}
		}
		
		/// <summary>
		/// When this is the live bridge, clears the static so the next access to Instance makes a new bridge.
		/// </summary>
		void OnDestroy ()
		{
			if(instance == this) {
				instance = null;
			}
		}
		
		/// <summary>
		/// Registers a callback method so that a plugin can reference a callback when finished.
		/// </summary>
		/// <returns>
		/// The unique callback ID that can be referenced from the 3rd party plugin.
		/// </returns>
		/// <param name='callback'>
		/// Method to map a callback to.
		/// </param>
		/// <param name='keepRegisteredOnCallback'>
		/// If this value is false, then the callback is auto unregistered when the callback
		/// is returned. 
		/// </param>
		public static string RegisterCallback(Action<PluginCallbackData> callback, bool keepRegisteredOnCallback = false)
		{
			// IDs are a rising counter ("1", "2", ...), unique for the life of this instance, so
			// Dictionary.Add does not hit a duplicate key.
			Instance.callbackIndex++;
			
			string callbackId = Instance.callbackIndex.ToString();
			
			Instance.callbacks.Add(callbackId, new PluginCallback(keepRegisteredOnCallback, callback));
			
			return callbackId;
		}
		
		/// <summary>
		/// Removes a callback method mapping.
		/// </summary>
		/// <returns>
		/// Returns true if removal was successful, and false otherwise (callback not found in collection).
		/// </returns>
		/// <param name='callbackId'>
		/// Callback ID.
		/// </param>
		public static bool UnregisterCallback(string callbackId)
		{
			// Returns false for an unknown ID, including a one-shot callback that has already
			// fired.
			bool result = Instance.callbacks.Remove(callbackId);
			
			return result;
		}
		/// <summary>
		/// Invokes the callback method from a 3rd party plugin when they request a callback.
		/// </summary>
		/// <param name='rawResponse'>
		/// Raw response via Json from 3rd party plugin.
		/// </param>
		/// <example>
		/// Sample callback JSON Response from 3rd party plugin.
		/// <code>
		///		unityObject.Send("InvokeCallback", "{ \"callbackId\": \"some callback ID\", \"data\": \"Some data response.\" }");
		///	</code>
		/// Sample Error callback JSON response:
		/// <code>
		///		unityObject.Send("InvokeCallback", "{ \"callbackId\": \"some callback ID\", \"error\": \"Some error here.\" }");
		/// </code>
		/// </example>
		private void InvokeCallback(string rawResponse)
		{
			Dictionary<string,object> responseDict = Json.Deserialize(rawResponse) as Dictionary<string,object>;
			
			if(responseDict == null)
			{
				ZLogger.Log<PluginCallbackBridge>.Error("Could not deserialize to JSON.");
				return;
			}
			
			string callbackId = responseDict.GetString("callbackId");
			
			if(callbackId == null)
			{
				ZLogger.Log<PluginCallbackBridge>.Error("CallbackId was null.");
				return;
			}
			
			object callbackIdObj;
			responseDict.TryGetValue("data", out callbackIdObj);
			
			object errorObj;
			responseDict.TryGetValue("error", out errorObj);
			
			PluginCallback pluginCallback;
			if(callbacks.TryGetValue(callbackId, out pluginCallback))
			{
				// The entry is removed before the handler runs, so a handler that throws or
				// registers again does not leave a stale entry.
				if(!pluginCallback.KeepRegisteredOnCallback) {
					callbacks.Remove(callbackId);
				}
				
				pluginCallback.Callback(new PluginCallbackData(callbackId, callbackIdObj, errorObj));
			}
		}
	}
}
