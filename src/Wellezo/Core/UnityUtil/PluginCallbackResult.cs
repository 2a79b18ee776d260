using System;
using System.Collections.Generic;
using Wellezo.Core;
using Wellezo.Core.JsonUtil;
using Wellezo.Core.Util;

namespace Wellezo.Core.UnityUtil
{
	/// <summary>
	/// Holds a parsed plugin reply. The data and error fields keep whatever type the JSON gave,
	/// such as string, dictionary or list, and each view below returns null when the type does not
	/// match.
	/// </summary>
	public class PluginCallbackResult
	{
		/// <summary>
		/// Response data from the 3rd party plugin via JSON deserialization.
		/// </summary>
		object data;
		
		/// <summary>
		/// Response error from the 3rd party plugin via JSON deserialization.
		/// </summary>
		object error;
		
		/// <summary>
		/// Callback ID returned from the plugin matching the callback registered with Unity.
		/// </summary>
		public string CallbackId { get; private set; }
		
		/// <summary>
		/// String representation of the data callback result.
		/// </summary>
		public string Data { get { return data as string; } }
		
		/// <summary>
		/// String representation of the error callback result.
		/// </summary>
		public string Error { get { return error as string; } }
		
		/// <summary>
		/// String representation of the data.
		/// </summary>
		public string DataAsString { get { return data as string; } }
		
		/// <summary>
		/// Dictionary representation of data.
		/// </summary>
		public Dictionary<string,object> DataAsDictionary { get { return data as Dictionary<string,object>; } }
		
		/// <summary>
		/// List representation of data.
		/// </summary>
		public List<object> DataAsList { get { return data as List<object>; } }
		
		/// <summary>
		/// String representation of the error.
		/// </summary>
		public string ErrorAsString { get { return error as string; } }
		
		/// <summary>
		/// Dictionary representation of the error.
		/// </summary>
		public Dictionary<string,object> ErrorAsDictionary { get { return error as Dictionary<string,object>; } }
		
		/// <summary>
		/// List representation of the error.
		/// </summary>
		public List<object> ErrorAsList { get { return error as List<object>; } }
		
		/// <summary>
		/// Returns callback results with data/error data for the developer, in case they wish to perform
		/// the data.deserialize() method themselves (for low memory situations where the 3rd party plugin may need to do that).
		/// </summary>
		public string AsJsonString { get {
				// If serialization fails, the error is logged and an empty string is returned
				// rather than an exception being thrown.
				string output = string.Empty; 
				try {
					// Only string data and errors appear here. Dictionary or list payloads become
					// null because Data and Error use an "as string" cast.
					output = Json.Serialize(new Dictionary<string,object>() { 
						{"callbackId", CallbackId},
						{"data", Data},
						{"error", Error}
					});
				} catch(Exception e) {
					ZLogger.Log<PluginCallbackBridge>.Error (e, "PluginCallbackResult AsJsonString serialize failed");
				}
                return output;
			} 
		}

		/// <summary>
		/// This will return the JSON string version of the deserialized dictionary.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/>
		/// </returns>
		public override string ToString ()
		{
			return AsJsonString;
		}

		/// <summary>
		/// Constructor for data supplied within the PluginCallbackResult..
		/// </summary>
		/// <param name='callbackId'>
		/// Callback identifier.
		/// </param>
		/// <param name='data'>
		/// Data response from plugin API.
		/// </param>
		/// <param name='error'>
		/// Error response from plugin API.
		/// </param>
		public PluginCallbackResult(string callbackId, object data, object error = null)
		{
			CallbackId = callbackId;
			this.data = data;
			this.error = error;
		}
	}
}
