using System;
using System.Collections.Generic;
using JsonUtil = Wellezo.Core.JsonUtil.Json;
using Util = Wellezo.Core.Util;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// Turns already-deserialized notification payloads into graph data objects. Any missing
	/// required key or unknown enum name throws, and the caller is expected to catch and log it.
	/// </summary>
	internal static class GraphInternalUtils
	{
		/// <summary>
		/// Creates an OutgoingInvite from the json dictionary.
		/// The json is expected to match the following structure:
		/// {
		///     "type" : type,      
		///     "created" : timestamp,
		///     "to" : 
		///     {
		///         "playerId" : string
		///     }
		/// }
		/// </summary>
		internal static OutgoingInvite CreateOutgoingInviteFromJson(Dictionary<string, object> json)
		{
			Dictionary<string, object> toJson = json.GetDictionaryOrThrow("to");
			Pid to = new Pid(toJson.GetStringOrThrow("playerId"));

			string typeString = json.GetStringOrThrow("type");
			// Case-insensitive parse, so "friend" and "Friend" both work. An unknown name throws
			// ArgumentException instead of yielding a default.
			BondType type = (BondType)Enum.Parse(typeof(BondType), typeString, true);

			DateTime created = Util.TimeUtil.TimestampToDateTime(json.GetLongOrThrow("created"));

			return new OutgoingInvite(to, type, created);
		}

		/// <summary>
		/// Creates an IncomingInvite from the json dictionary.
		/// The json is expected to match the following structure:
		/// {
		///     "type" : type,      
		///     "created" : timestamp,
		///     "viewed"  : timestamp or null or 0
		///     "from" : 
		///     {
		///         "playerId" : string
		///     }
		/// }
		/// </summary>
		internal static IncomingInvite CreateIncomingInviteFromJson(Dictionary<string, object> json)
		{
			Dictionary<string, object> fromJson = json.GetDictionaryOrThrow("from");
			Pid from = new Pid(fromJson.GetStringOrThrow("playerId"));

			string typeString = json.GetStringOrThrow("type");
			BondType type = (BondType)Enum.Parse(typeof(BondType), typeString, true);

			DateTime created = Util.TimeUtil.TimestampToDateTime(json.GetLongOrThrow("created"));
			// Returns null when the key is missing or null. Unlike the required fields, this one
			// never throws for absence.
			long? viewedTimestamp = json.GetNullableLong("viewed");

			DateTime? viewed = null;
			// Both null and zero mean "not viewed yet". Only a positive timestamp becomes a
			// DateTime, so 0 never turns into the epoch.
			if (viewedTimestamp.HasValue && viewedTimestamp.GetValueOrDefault() > 0)
			{
				viewed = Util.TimeUtil.TimestampToDateTime(viewedTimestamp.Value);
			}

			return new IncomingInvite(from, type, created, viewed);
		}

		/// <summary>
		/// Creates a IncomingLink from the json dictionary.
		/// The json is expected to match the following structure:
		/// {
		///     "type" : type,      
		///     "created" : timestamp,
		///     "viewed"  : timestamp or null or 0
		///     "from" : 
		///     {
		///         "playerId" : string
		///     }
		/// }
		/// </summary>
		internal static IncomingLink CreateIncomingLinkFromJson(Dictionary<string, object> json, Pid? from = null)
		{
			string typeString = json.GetStringOrThrow("type");
			LinkType type = (LinkType)Enum.Parse(typeof(LinkType), typeString, true);

			DateTime created = Util.TimeUtil.TimestampToDateTime(json.GetLongOrThrow("created"));

			// If the from pid wasn't given, we assume it's from the payload
			if (!from.HasValue)
			{
				Dictionary<string, object> fromJson = json.GetDictionaryOrThrow("from");
				from = new Pid(fromJson.GetStringOrThrow("playerId"));
			}

			long? viewedTimestamp = json.GetNullableLong("viewed");

			DateTime? viewed = null;
			if (viewedTimestamp.HasValue && viewedTimestamp.GetValueOrDefault() > 0)
			{
				viewed = Util.TimeUtil.TimestampToDateTime(viewedTimestamp.Value);
			}

			return new IncomingLink(from.Value, type, created, viewed);
		}

		/// <summary>
		/// Creates an OutgoingLink from the json dictionary.
		/// The json is expected to match the following structure:
		/// {
		///     "type" : type,      
		///     "created" : timestamp,
		///     "to" : 
		///     {
		///         "playerId" : string
		///     }
		/// }
		/// </summary>
		internal static OutgoingLink CreateOutgoingLinkFromJson(Dictionary<string, object> json, Pid? to = null)
		{
			string typeString = json.GetStringOrThrow("type");
			LinkType type = (LinkType)Enum.Parse(typeof(LinkType), typeString, true);

			DateTime created = Util.TimeUtil.TimestampToDateTime(json.GetLongOrThrow("created"));

			// If the to pid wasn't given, we assume it's from the payload
			if (!to.HasValue)
			{
				Dictionary<string, object> toJson = json.GetDictionaryOrThrow("to");
				to = new Pid(toJson.GetStringOrThrow("playerId"));
			}
			return new OutgoingLink(to.Value, type, created);
		}

		/// <summary>
		/// Creates a Bond from the json dictionary.
		/// The json is expected to match the following structure:
		/// {
		///     "type" : type,  
		///     "to" : 
		///     {
		///         "playerId" : string
		///     },
		///     "from" : 
		///     {
		///         "playerId" : string
		///     },
		///     "created" : timestamp,
		///     "viewed"  : timestamp or null or 0
		/// }
		/// This returns the Bond with the player from the dictionary that doesn't match the
		/// currentPlayer parameter. 
		/// </summary>
		internal static Bond CreateBondFromJson(Dictionary<string, object> json, Pid currentPlayer)
		{
			string bondTypeString = json.GetStringOrThrow("type");
			BondType bondType = (BondType)Enum.Parse(typeof(BondType), bondTypeString, true);

			Dictionary<string, object> toJson = json.GetDictionaryOrThrow("to");
			Pid to = new Pid(toJson.GetStringOrThrow("playerId"));

			Dictionary<string, object> fromJson = json.GetDictionaryOrThrow("from");
			Pid from = new Pid(fromJson.GetStringOrThrow("playerId"));

			// Return the bondee that is not the current player as the bond player
			Pid bondPlayer = (to == currentPlayer) ? from : to;

			DateTime bonded = Util.TimeUtil.TimestampToDateTime(json.GetLongOrThrow("created"));
			long? viewedTimestamp = json.GetNullableLong("viewed");

			DateTime? viewed = null;
			if (viewedTimestamp.HasValue && viewedTimestamp.GetValueOrDefault() > 0)
			{
				viewed = Util.TimeUtil.TimestampToDateTime(viewedTimestamp.Value);
			}

			return new Bond(bondPlayer, bondType, bonded, viewed);
		}

		/// <summary>
		/// Parse the json to determine the presence status. The json must contain the field "status". We convert the string to match the enum value..
		/// </summary>
		internal static PresenceStatus ParsePresenceStatusFromJson(Dictionary<string, object> json)
		{
			string statusString = json.GetStringOrThrow("status");
			// Empty and one-character statuses map to Unknown, so the Substring below never gets a
			// short string.
			if (statusString.Length <= 1)
			{
				return PresenceStatus.Unknown;
			}

			// Capitalises only the first letter to match the enum member name, e.g. "offline"
			// becomes "Offline". The rest keeps its case, so "OFFLINE" yields "OFFLINE" and then
			// falls through to Unknown.
			string enumName = Char.ToUpper(statusString[0]) + statusString.Substring(1, statusString.Length - 1);
			// IsDefined is case-sensitive, and this check keeps an unrecognised status from
			// throwing in the Parse below.
			if (!Enum.IsDefined(typeof(PresenceStatus), enumName))
			{
				return PresenceStatus.Unknown;
			}

			PresenceStatus status = (PresenceStatus)Enum.Parse(typeof(PresenceStatus), enumName);
			return status;
		}

		/// <summary>
		/// Matching is exact and case-sensitive. Any other string gives Unknown, which
		/// HandleGraphNotification ignores without raising an event.
		/// </summary>
		internal static NotificationType StringToNotificationType(string type)
		{
			switch (type)
			{
				case "link.created":
					return NotificationType.LinkCreated;
				case "link.removed":
					return NotificationType.LinkRemoved;
				case "bond.created":
					return NotificationType.BondCreated;
				case "bond.removed":
					return NotificationType.BondRemoved;
				case "invite.received":
					return NotificationType.InviteReceived;
				case "invite.canceled":
					return NotificationType.InviteCanceled;
				case "blocked":
					return NotificationType.Blocked;
				case "presence":
					return NotificationType.Presence;
				default:
					return NotificationType.Unknown;
			}
		}
	}
}
