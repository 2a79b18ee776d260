/*
 * Wraps a remote experiment service behind a singleton, so that each public method becomes one
 * named remote call made through the shared DapiClientV2. Every method builds a parameter
 * dictionary in the same way. Required values always go in, and optional ones go in only when they
 * differ from their defaults of 0 or an empty string. The method then hands the dictionary to the
 * client with a response lambda that calls the caller's callback with either (result, null) or
 * (null, errorMessage). Initialize must run before Singleton is read. Some requests go through
 * Call with a caller-chosen sendImmediately flag, while the rest always use CallImmediate.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZMiniJSON;
using UnityEngine;

namespace Legacy.Wellezo.Dravalin
{
	public class WellezoExperimentManager
	{
		
		/// <summary>
		/// Set once in the constructor and used by every request method, so all calls share one
		/// client.
		/// </summary>
		private DapiClientV2 dapi;		
		/// <summary>
		/// Filled by the first Initialize call and never replaced afterwards.
		/// </summary>
		private static WellezoExperimentManager instance = null;
				
		/// <summary>
		/// On success the data argument carries the result and errorMessage is null; on failure
		/// data is null and errorMessage holds the response's error text.
		/// </summary>
		public delegate void WellezoExperimentManagerCallback(string data, string errorMessage);

		private WellezoExperimentManager (DapiClientV2 dapi)
		{			
			this.dapi = dapi;
		}

		/// <summary>
		/// The first call decides the client: after Initialize(a) and then Initialize(b), both
		/// calls return the manager bound to a, and b is ignored.
		/// </summary>
		public static WellezoExperimentManager Initialize(DapiClientV2 dapi) {
			if (instance == null)
			{
				instance = new WellezoExperimentManager(dapi);
			}

			return instance;
		}


		public static WellezoExperimentManager Singleton
		{
			get {
				// Reading Singleton before any Initialize throws instead of returning null.
				if (instance == null)
				{
					throw new Exception("You must call WellezoExperimentManager.Initialize() beforeinvoking WellezoExperimentManager.Singleton");
				}

				return instance;
			}
		}

		public void GetExperimentStatus(
			string experimentName,
			int clientId = 0,
			string zid = "",
			bool sendImmediately = false,
			string experimentVersion = "",
			string overrideAppId = "",
			string overrideSnid = "",
			string overrideLookupAppId = "",
			int partitionId = 0,
			WellezoExperimentManagerCallback callback = null)
		{
			// Keys added here become the request parameters; each key is added at most once, so
			// Add never meets a duplicate.
			var parameters = new Dictionary<string, object>();

			parameters.Add("experimentName", experimentName);
			// A value of 0 means "omit", so a clientId of 0 can never be sent explicitly; the
			// server sees no clientId key at all.
			if (clientId != 0) {
				parameters.Add("clientId", clientId);
			}
			// The check is against the empty string only, so a null zid is added with a null value
			// rather than being left out.
			if (zid != String.Empty) {
				parameters.Add("zid", zid);
			}
			if (experimentVersion != String.Empty) {
				// The request key is "experimentVer", not the parameter name.
				parameters.Add("experimentVer", experimentVersion);
			}
			if (overrideAppId != String.Empty) {
				parameters.Add("overrideAppId", overrideAppId);
			}
			if (overrideSnid != String.Empty) {
				parameters.Add("overrideSnid", overrideSnid);
			}
			if (overrideLookupAppId != String.Empty) {
				parameters.Add("overrideLookupAppId", overrideLookupAppId);
			}
			if (partitionId != 0)
			{
				parameters.Add("partitionId", partitionId);
			}
			// The lambda runs when the response arrives, not before Call returns. The callback is
			// optional: with a null callback the request is still sent, but its result is dropped.
			dapi.Call("experiment.get", string.Empty, parameters, sendImmediately, response =>
				{
					if (!response.Error)
					{					
						// Whatever type Data has, it is flattened to a string before it reaches
						// the callback.
						string experimentResult = WellezoConvert.ToStringInvariant(response.Data);
						if (callback != null)
						{
							callback(experimentResult, null);
						}
					}
					else
					{
						if (callback != null)
						{
							callback(null, response.ErrorMessage);
						}				
					}
				});
		}

		/// <summary>
		/// Takes the same parameters and applies the same omission rules as GetExperimentStatus;
		/// only the remote method name "experiment.logAndGet" differs.
		/// </summary>
		public void LogAndGet(
			string experimentName,
			int clientId = 0,
			string zid = "",
			bool sendImmediately = false,
			string experimentVersion = "",
			string overrideAppId = "",
			string overrideSnid = "",
			string overrideLookupAppId = "",
			int partitionId = 0,
			WellezoExperimentManagerCallback callback = null)
		{
			var parameters = new Dictionary<string, object>();

			parameters.Add("experimentName", experimentName);
			if (clientId != 0) {
				parameters.Add("clientId", clientId);
			}
			if (zid != String.Empty) {
				parameters.Add("zid", zid);
			}
			if (experimentVersion != String.Empty) {
				parameters.Add("experimentVer", experimentVersion);
			}
			if (overrideAppId != String.Empty) {
				parameters.Add("overrideAppId", overrideAppId);
			}
			if (overrideSnid != String.Empty) {
				parameters.Add("overrideSnid", overrideSnid);
			}
			if (overrideLookupAppId != String.Empty) {
				parameters.Add("overrideLookupAppId", overrideLookupAppId);
			}
			if (partitionId != 0)
			{
				parameters.Add("partitionId", partitionId);
			}
			dapi.Call("experiment.logAndGet", string.Empty, parameters, sendImmediately, response =>
				{
					if (!response.Error)
					{
						// get the variant assigned to player
						string experimentResult = WellezoConvert.ToStringInvariant(response.Data);
						if (callback != null)
						{
							callback(experimentResult, null);
						}
					}
					else
					{
						if (callback != null)
						{
							callback(null, response.ErrorMessage);
						}				
					}
				});
		}

		/// <summary>
		/// The parameter order differs from the single-experiment methods, with sendImmediately
		/// placed after partitionId, and there is no experimentVersion. The result is delivered as
		/// a dictionary rather than a string.
		/// </summary>
		public void LogAndGetMultiWithVariantName(string[] experiments,
			int clientId = 0,
			string zid = "",
			string overrideAppId = "",
			string overrideSnid = "",
			string overrideLookupAppId = "",
			int partitionId = 0,
			bool sendImmediately = false,
			Action<Dictionary<string, object>, string> callback = null)
		{
			var parameters = new Dictionary<string, object>();

			// The whole array is stored under one key, with no check for null or empty input.
			parameters.Add("experiments", experiments);
			if (clientId != 0) {
				parameters.Add("clientId", clientId);
			}
			if (zid != String.Empty) {
				parameters.Add("zid", zid);
			}
			if (overrideAppId != String.Empty) {
				parameters.Add("overrideAppId", overrideAppId);
			}
			if (overrideSnid != String.Empty) {
				parameters.Add("overrideSnid", overrideSnid);
			}
			if (overrideLookupAppId != String.Empty) {
				parameters.Add("overrideLookupAppId", overrideLookupAppId);
			}
			if (partitionId != 0)
			{
				parameters.Add("partitionId", partitionId);
			}
			dapi.Call("experiment.logAndGetMultiWithVariantName", string.Empty, parameters, sendImmediately, response =>
				{
					if (!response.Error)
					{
						// get the variant assigned to player
						if (callback != null)
						{
							// The "as" cast yields null when Data is not a Dictionary<string,
							// object>, so in that case the callback receives null for both
							// arguments even though no error occurred.
							var experimentResult = response.Data as Dictionary<string, object>;
							callback(experimentResult, null);
						}
					}
					else
					{
						if (callback != null)
						{
							callback(null, response.ErrorMessage);
						}
					}
				});
		}

		/// <summary>
		/// Has no zid, partitionId or sendImmediately; the request always goes through
		/// CallImmediate.
		/// </summary>
		public void ExperimentExists(
			string experimentName,
			int clientId = 0,
			string overrideAppId = "",
			string overrideSnid = "",
			string overrideLookupAppId = "",
			WellezoExperimentManagerCallback callback = null)
		{
			var parameters = new Dictionary<string, object>();

			parameters.Add("experimentName", experimentName);
			if (clientId != 0) {
				parameters.Add("clientId", clientId);
			}
			if (overrideAppId != String.Empty) {
				parameters.Add("overrideAppId", overrideAppId);
			}
			if (overrideSnid != String.Empty) {
				parameters.Add("overrideSnid", overrideSnid);
			}
			if (overrideLookupAppId != String.Empty) {
				parameters.Add("overrideLookupAppId", overrideLookupAppId);
			}

			// CallImmediate takes only the method name, the parameters and the handler, with no
			// empty-string argument and no send flag.
			dapi.CallImmediate("experiment.exists", parameters, response =>
				{
					if (!response.Error) {
						string experimentResult = WellezoConvert.ToStringInvariant(response.Data);
						if (callback != null)
						{							
							callback(experimentResult, null);
						}
					} else {
						if (callback != null) {
							callback(null, response.ErrorMessage);
						}				
					}
				});
		}

		/// <summary>
		/// Both experimentName and goal are always sent; unlike the lookup methods, there is no
		/// overrideLookupAppId or partitionId.
		/// </summary>
		public void LogGoal(
			string experimentName,
			string goal,
			int clientId = 0,
			string zid = "",
			string valueOfTheGoal = "",
			string overrideAppId = "",
			string overrideSnid = "",
			WellezoExperimentManagerCallback callback = null)
		{
			var parameters = new Dictionary<string, object>();

			parameters.Add("experimentName", experimentName);
			parameters.Add("goal", goal);
			if (clientId != 0) {
				parameters.Add("clientId", clientId);
			}
			if (zid != String.Empty) {
				parameters.Add("zid", zid);
			}
			if (valueOfTheGoal != String.Empty) {
				// The request key is "value", not the parameter name.
				parameters.Add("value", valueOfTheGoal);
			}
			if (overrideAppId != String.Empty) {
				parameters.Add("overrideAppId", overrideAppId);
			}
			if (overrideSnid != String.Empty) {
				parameters.Add("overrideSnid", overrideSnid);
			}

			// Logging a goal always uses CallImmediate, so it cannot be held back the way a Call
			// with sendImmediately false can.
			dapi.CallImmediate("experiment.logGoal", parameters, response =>
				{
					if (!response.Error) {
						string experimentResult = WellezoConvert.ToStringInvariant(response.Data);
						if (callback != null)
						{							
							callback(experimentResult, null);
						}
					} else {
						if (callback != null) {
							callback(null, response.ErrorMessage);
						}				
					}
				});
		}			

		/// <summary>
		/// Takes the same optional parameters as ExperimentExists but calls
		/// "experiment.getMetaData" and formats the result differently.
		/// </summary>
		public void ExperimentGetMetaData(
			string experimentName,
			int clientId = 0,
			string overrideAppId = "",
			string overrideSnid = "",
			string overrideLookupAppId = "",
			WellezoExperimentManagerCallback callback = null)
		{
			var parameters = new Dictionary<string, object>();

			parameters.Add("experimentName", experimentName);
			if (clientId != 0) {
				parameters.Add("clientId", clientId);
			}
			if (overrideAppId != String.Empty) {
				parameters.Add("overrideAppId", overrideAppId);
			}
			if (overrideSnid != String.Empty) {
				parameters.Add("overrideSnid", overrideSnid);
			}
			if (overrideLookupAppId != String.Empty) {
				parameters.Add("overrideLookupAppId", overrideLookupAppId);
			}

			dapi.CallImmediate("experiment.getMetaData", parameters, response =>
				{
					if (!response.Error) {
						// A dictionary response is re-serialized to JSON text, so a map holding a
						// key "a" with value 1 reaches the callback as {"a":1}; any other type
						// goes through the plain string conversion.
						string experimentResult = response.Data is Dictionary<string, object> ? Json.Serialize(response.Data) : WellezoConvert.ToStringInvariant(response.Data);
						if (callback != null)
						{							
							callback(experimentResult, null);
						}
					} else {
						if (callback != null) {
							callback(null, response.ErrorMessage);
						}				
					}
				});
		}

		/// <summary>
		/// The type argument is always sent, even when empty, because only the optional values are
		/// filtered.
		/// </summary>
		public void ExperimentGetDate(
			string experimentName,
			string type,
			int clientId = 0,
			string overrideAppId = "",
			string overrideSnid = "",
			string overrideLookupAppId = "",
			WellezoExperimentManagerCallback callback = null)
		{
			var parameters = new Dictionary<string, object>();

			parameters.Add("experimentName", experimentName);
			parameters.Add("type", type);
			if (clientId != 0) {
				parameters.Add("clientId", clientId);
			}
			if (overrideAppId != String.Empty) {
				parameters.Add("overrideAppId", overrideAppId);
			}
			if (overrideSnid != String.Empty) {
				parameters.Add("overrideSnid", overrideSnid);
			}
			if (overrideLookupAppId != String.Empty) {
				parameters.Add("overrideLookupAppId", overrideLookupAppId);
			}

			// Uses the same success and error handling as ExperimentExists, returning the
			// converted Data as a string.
			dapi.CallImmediate("experiment.getDate", parameters, response =>
				{
					if (!response.Error) {
						string experimentResult = WellezoConvert.ToStringInvariant(response.Data);
						if (callback != null)
						{							
							callback(experimentResult, null);
						}
					} else {
						if (callback != null) {
							callback(null, response.ErrorMessage);
						}				
					}
				});
		}		
	}
}
