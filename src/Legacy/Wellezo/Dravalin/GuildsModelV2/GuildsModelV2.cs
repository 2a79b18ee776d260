using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Legacy.Wellezo.Dravalin.ZMiniJSON;

namespace Legacy.Wellezo.Dravalin.GuildsModelV2 {
	//
	//	Response container.
	//
	//	This implements a common pattern for evaluating response packets from Schema V2. You can know which model to use based
	//	on the request you made. If you're not sure which to pick, "Data" may come in as an Object, Array<Object>, Array<Empty>,
	//	or Empty, but should only ever be a single type for a given request as determined by the implementation of Plutonium 
	//	API you were targetting. The rest are self explanatory.
	//
	public class ResponseContainer<T> where T : ILoadJson, new() {
		public string Status;                                    // "ok" or "error"
		public string Code;                                      // e.x.: "OK" Used for the enum below
		public ResultCode CodeAsEnum;                            // OK, HANDLED_ERROR, UNEXPECTED_ERROR, (errors), UNKNOWN
		public string Message;                                   // Human readable message
		public T SingleItem;                                     // Data is object
		public List<T> ListOfItems;                              // Data is array

		[Conditional("GUILDSV2_VERBOSE")]
		static void Diag(string format, params object[] args) {
			UnityEngine.Debug.Log(String.Format(format, args));
		}

		/// <summary>
		/// Returns null for a null or empty string, and also when the text does not deserialize to
		/// a JSON object, so callers must null-check.
		/// </summary>
		public static ResponseContainer<T> FromJson(string json) {
			if (string.IsNullOrEmpty(json)) {
				return null;
			}

			var rawData = Json.Deserialize(json) as Dictionary<string, object>;

			return FromJson(rawData);
		}

		/// <summary>
		/// Builds a container from an already parsed object; null input gives null, never an empty
		/// container.
		/// </summary>
		public static ResponseContainer<T> FromJson(Dictionary<string, object> json) {
			if (json == null) {
				return null;
			}

			ResponseContainer<T> result = new ResponseContainer<T>();

			result.Status = json.GetOrDefault("status");
			result.Code = json.GetOrDefault("code");
			result.Message = json.GetOrDefault("message");

			// Enum.Parse throws on a null or unrecognised code, so any code the enum lacks falls
			// back to UNKNOWN instead of failing the whole parse.
			try {
				result.CodeAsEnum = (ResultCode)Enum.Parse(typeof(ResultCode), result.Code);
			} catch {  // Deliberately catching all
				UnityEngine.Debug.LogWarning("GuildsV2: Couldn't parse ResultCode: " + result.Code);
				result.CodeAsEnum = ResultCode.UNKNOWN;
			}

			// Somewhat hacky but effective way of using the same response container with either object or array responses
			object rawData;
			// Only one of SingleItem and ListOfItems is ever filled; both stay null when "data" is
			// absent, null or a scalar.
			if (json.TryGetValue("data", out rawData)) {

				// If it's a dictionary, it's a single Json Object
				var rawDataDict = rawData as Dictionary<string, object>;
				if (rawDataDict != null) {
					T newObject;
					DataModelHelpers.LoadJsonOrDefault(rawDataDict, out newObject);
					result.SingleItem = newObject;
				} else {
					// If it's a list, it's an array
					var rawDataList = rawData as List<object>;
					if (rawDataList != null) {
						// An empty JSON array yields an empty list rather than null, so callers
						// can tell "no items" from "no array".
						result.ListOfItems = new List<T>(0);
						foreach (var item in rawDataList) {
							T newObject;

							// If it's a dictionary, it's a single Json Object
							var rawDataListDict = item as Dictionary<string, object>;
							if (rawDataListDict != null) {
								DataModelHelpers.LoadJsonOrDefault(rawDataListDict, out newObject);
							} else {
								// Non-object array entries are still handed to the model, which
								// lets StringDataModel accept arrays of plain strings.
								DataModelHelpers.LoadJsonOrDefault(item, out newObject);
							}
							// Every array entry adds one element, even when its load fails, so
							// list indexes match the indexes in the reply.
							result.ListOfItems.Add(newObject);
						}
					} else {
						// "data" contains something that isn't an Object or Array, probably Nil.
						if (rawData != null) {
							Diag("GuildsV2: Unhandled data type: {0}!", rawData.GetType().Name);
						}
					}
				}
			}

			return result;
		}

	}	// ResponseContainer


	#region User Objects

	public class GenericDataModel : ILoadJson {
		public Dictionary<string, object> Data;					// Data response (no known format)


		/// <summary>
		/// Data is null when the payload is not an object, yet this still reports success for any
		/// non-null payload.
		/// </summary>
		public bool LoadJson(object json) {
			Data = json as Dictionary<string, object>;
			return json != null;
		}
	}

	public class StringDataModel : ILoadJson {
		public string Data;										// Data payload

		/// <summary>
		/// Always reports success; Data stays null when the payload is not a string.
		/// </summary>
		public bool LoadJson(object obj)  {
			Data = obj as string;
			return true;
			// obj is null if not convertible
		}
	}
	#endregion User Objects

	#region Session Objects
	public class SessionStartDataModel : ILoadJson {
		public FullGuildDataModel FullGuild;        			// Full structure of guild, members, and assets
		public Dictionary<string, long> LastActivities;			// Members of guild and their last activity time (in seconds)
		public PlayerDataModel User;                            // User object

		/// <summary>
		/// Each nested model comes from its own key, so a missing "fullGuild" or "user" leaves only
		/// that field at its default.
		/// </summary>
		public bool LoadJson(object obj) {

			Dictionary<string, object> json = obj as Dictionary<string, object>;

			if (json == null) {
				return false;
			}

			DataModelHelpers.LoadJsonOrDefault(json.GetDictionary("fullGuild"), out FullGuild);
			LastActivities = json.GetDictionary("lastActivities").ConvertDictionaryValuesToLong();
			DataModelHelpers.LoadJsonOrDefault(json.GetDictionary("user"), out User);

			return true;
		}
	}
	#endregion Session Objects

	#region Guild Objects

	public class FullGuildDataModel : ILoadJson {
		public GuildAssetsDataModel Assets;						// Guild assets
		public GuildDataModel Guild;							// Guild data
		public GuildMembersDataModel Members;					// Guild membership info
		
		public bool LoadJson(object obj) {

			Dictionary<string, object> json = obj as Dictionary<string, object>;

			if (json == null) {
				return false;
			}

			DataModelHelpers.LoadJsonOrDefault(json.GetDictionary("assets"), out Assets);
			DataModelHelpers.LoadJsonOrDefault(json.GetDictionary("guild"), out Guild);
			DataModelHelpers.LoadJsonOrDefault(json.GetDictionary("members"), out Members);

			return true;
		}
	}

	public class GuildAssetsDataModel : ILoadJson {
		public Dictionary<string, object> Assets;				// Guild assets
		public string GuildId;									// Guild ID

		public bool LoadJson(object obj) {

			Dictionary<string, object> json = obj as Dictionary<string, object>;

			if (json == null) {
				return false;
			}

			Assets = json.GetDictionary("assets");
			// Passing the current value as the default keeps a previously loaded GuildId when the
			// key is missing.
			GuildId = json.GetOrDefault("guildId", GuildId);

			return true;
		}
	}

	public class GuildIdDataModel : ILoadJson {
		public string GuildId;									// Guild ID. Don't care about anything else.

		public bool LoadJson(object obj) {
			Dictionary<string, object> json = obj as Dictionary<string, object>;

			if (json == null) {
				return false;
			}

			GuildId = json.GetOrDefault("guildId", GuildId);

			return true;
		}
	}

	public class GuildCreateResponseDataModel : ILoadJson {
		public string GuildId;									// Guild ID
		public string Location;									// Plutonium document location


		// We get the full doc back, but this is such a small payload so we just extract a few that we care about.
		public bool LoadJson(object obj) {

			Dictionary<string, object> json = obj as Dictionary<string, object>;

			if (json != null) {
				Dictionary<string, object> storageObject = json.GetList<Dictionary<string, object>>("objects").FirstOrDefault();
				if (storageObject != null) {
					GuildId = storageObject.GetOrDefault("id", GuildId);
					Location = storageObject.GetOrDefault("location", Location);
					return true;
				}
			}

			return false;
		}

	}

	public class GuildMembersDataModel : ILoadJson {
		public string GuildId;									// Guild ID
		public int? MemberCount;								// Number of active members
		public List<GuildMemberDataModel> Members;              // List of members of this guild, only populated for guild information endpoint

		public bool LoadJson(object obj) {

			Dictionary<string, object> json = obj as Dictionary<string, object>;

			if (json == null) {
				return false;
			}

			GuildId = json.GetOrDefault("guildId", GuildId);
			// Nullable so that a missing count stays distinct from a real count of zero.
			MemberCount = json.GetNullableInt32("memberCount");
			Members = DataModelHelpers.ListFromJsonOrDefault<GuildMemberDataModel>(json.GetList<object>("members"));

			return true;
		}
	}

	public class GuildMemberDataModel : ILoadJson {
		public long? JoinDate;									// Unix timestamp
		public string PlayerId;									// Player ID
		public List<string> Roles;								// Currently a single entry list, but possibly more in the future

		public bool LoadJson(object obj) {

			Dictionary<string, object> json = obj as Dictionary<string, object>;

			if (json == null) {
				return false;
			}

			JoinDate = json.GetNullableInt64("joinDate");
			PlayerId = json.GetOrDefault("playerId", PlayerId);
			Roles = json.GetList<string>("roles");

			return true;
		}
	}

	#endregion Guild Objects

	#region Player Objects

	public class PlayerDataModel : ILoadJson {
		public List<GuildMembershipDataModel> Guilds;			// Guilds this user is a member of
		public Dictionary<string, long> Currencies;				// Map of : CurrencyId->Currency
		public string PlayerId;									// Player ID. Constant per player.
		public Dictionary<string, object> Attributes;			// Arbitrary attributes provided by the game
		public Dictionary<string, object> Meta;					// To allow passthrough of arbitrary data for extensibility in the future

		public bool LoadJson(object obj) {

			Dictionary<string, object> json = obj as Dictionary<string, object>;

			if (json == null) {
				return false;
			}

			// A missing "guilds" list goes to the helper as null and yields whatever default it
			// returns.
			Guilds = DataModelHelpers.ListFromJsonOrDefault<GuildMembershipDataModel>(json.GetList<object>("guilds"));
			Currencies = json.GetDictionary("currencies").ConvertDictionaryValuesToLong();
			PlayerId = json.GetOrDefault("playerId", PlayerId);
			Attributes = json.GetDictionary("attributes");
			Meta = json.GetDictionary("meta");

			return true;
		}
	}
	#endregion Player Objects
}
