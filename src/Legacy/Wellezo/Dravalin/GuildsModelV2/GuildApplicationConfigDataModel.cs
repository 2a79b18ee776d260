using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Legacy.Wellezo.Dravalin.GuildsModelV2 {
	/// <summary>
	/// App-wide guild settings, read from the server and also sent back by ToJson.
	/// </summary>
	public class GuildApplicationConfigDataModel : ILoadJson {
		public string AppId;
		public bool? RequireUniqueGuildNames;
		public Dictionary<string, object> UserGuildRules;
		public Dictionary<string, object> GuildRules;
		public Dictionary<int, int> MaxMembersPerLevel;
		public int? AdministrativeRank;
		public Dictionary<string, object> UserRules;
		public List<string> Conversations;

		public GuildApplicationConfigDataModel()
		{
		}

		/// <summary>
		/// See ILoadJson.LoadJson().
		/// </summary>
		public bool LoadJson(object obj) {
			var values = obj as Dictionary<string, object>;
			if (values == null) {
				return false;
			}
				
			// NOTE: Unlike in many other similarly-organized data models, LoadJson() here responds to
			// "the server would omit values that were not set during the creation of the object" by
			// essentially ignoring it. Bugs or weirdness resulting from a JO API that doesn't return a value
			// should be addressed through updates to the server, not by compensation in the DRAVALIN.
			
			AppId = values.GetOrDefault("appId", AppId);
			RequireUniqueGuildNames = values.GetNullableBoolean("requireUniqueGuildNames", default(bool?));
			UserGuildRules = values.GetDictionary("userGuildRules");
			GuildRules = values.GetDictionary("guildRules");
			
			// JSON object keys are always strings, so the level keys must be converted to int one
			// entry at a time.
			var maxMembersPerLevel = values.GetDictionary("maxMembersPerLevel");
			if (maxMembersPerLevel != null) {
				// Can't do a direct assignment - default conversion is from string to string rather than from string to int
				MaxMembersPerLevel = new Dictionary<int, int>();
				foreach (KeyValuePair<string, object> keyVal in maxMembersPerLevel) {
					// Values that are numeric strings such as "5" convert as well. A key that is
					// not numeric, or a level that appears twice, throws and ends up in the catch
					// below.
					try {
						int key = Convert.ToInt32(keyVal.Key);
						int value = Convert.ToInt32(keyVal.Value);
						MaxMembersPerLevel.Add(key, value);
					}
					catch {
						Debug.LogError("GuildApplicationConfigDataModel: Problem parsing maxMembersPerLevel - please investigate.");
						// Parsing stops at the first bad entry. Entries added before it stay, so
						// the map may be partial; it is not cleared.
						break;
					}
				} // foreach
			} // if
			
			// A missing rank is stored as null, and ToJson then leaves the key out.
			AdministrativeRank = values.GetNullableInt32("administrativeRank", default(int?));
			UserRules = values.GetDictionary("userRules");
			Conversations = values.GetList<string>("conversations");
			return true;
		}
		
		/// <summary>
		/// Converts an instance of this class to a dictionary suitable for use in a JSON HTTP transaction.
		/// </summary>
		/// <returns>The JSON dictionary.</returns>
		public Dictionary<string, object> ToJson()
		{
			var jsonDict = new Dictionary<string, object>();
			
			// This key is written in lowercase, "appid", while LoadJson reads "appId", so loading
			// what ToJson produces would not restore AppId.
			if (AppId != null) {
				jsonDict["appid"] = AppId;
			}
			if (RequireUniqueGuildNames != null) {
				jsonDict["requireUniqueGuildNames"] = RequireUniqueGuildNames.Value;
			}
			if (UserGuildRules != null) {
				jsonDict["userGuildRules"] = UserGuildRules;
			}
			if (GuildRules != null) {
				jsonDict["guildRules"] = GuildRules;
			}
			if (MaxMembersPerLevel != null) {
				// The int keys are sent as they are; the serializer must be able to handle a map
				// that is not keyed by string.
				jsonDict["maxMembersPerLevel"] = MaxMembersPerLevel;
			}
			if (AdministrativeRank != null) {
				jsonDict["administrativeRank"] = AdministrativeRank.Value;
			}
			if (UserRules != null) {
				jsonDict["userRules"] = UserRules;
			}
			if (Conversations != null) {
				jsonDict["conversations"] = Conversations;
			}
			return jsonDict;
		}
	}
}
