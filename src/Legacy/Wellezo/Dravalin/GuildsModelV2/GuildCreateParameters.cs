using System;
using System.Collections.Generic;

namespace Legacy.Wellezo.Dravalin.GuildsModelV2 {
	/// <summary>
	/// Request body for creating a guild. Meta starts out empty, so it is sent as {} unless it is
	/// set to null or replaced.
	/// </summary>
	public class GuildCreateParameters : ILoadJson {
		public string Description;
		public string Name;
		public string CreatorPlayerId;
		public Dictionary<string, object> Meta = new Dictionary<string, object>();
		public int? AdditionalMaxMembers;
		public GuildInviteStatus? InviteStatus;

		/// <summary>
		/// Initializes a new instance of the <see cref="Legacy.Wellezo.Dravalin.GuildsModelV2.GuildCreateParameters"/> class.
		/// </summary>
		/// <param name="name">Name of the new guild.</param>
		/// <param name="description">Description of the new guild.</param>
		public GuildCreateParameters(string name, string description)
		{
			Name = name;
			Description = description;
		}

		// See ILoadJson.LoadJson().
		public bool LoadJson(object obj) {
			var values = obj as Dictionary<string, object>;
			if (values == null) {
				return false;
			}

			Description = values.GetOrDefault("description", Description);
			Name = values.GetOrDefault("name", Name);
			CreatorPlayerId = values.GetOrDefault("creatorPlayerId", CreatorPlayerId);

			// An invite status that is missing or cannot be parsed leaves InviteStatus unchanged.
			// Enum.Parse is case-sensitive here, so the reply must match the enum names exactly.
			var inviteStatus = values.GetOrDefault("inviteStatus", (string)null);
			try {
				if (inviteStatus != null) {
					InviteStatus = (GuildInviteStatus)Enum.Parse(typeof(GuildInviteStatus), inviteStatus);
				}
			} catch {
			}

			// Replaces the starting empty dictionary; it may become null when "meta" is absent.
			Meta = values.GetDictionary("meta");
			AdditionalMaxMembers = values.GetNullableInt32("additionalMaxMembers", default(int?));

			// Second read of the same key, for the case where the value can be read as a plain
			// int. Sentinel -1 means absent, so a real value of -1 keeps the nullable result from
			// line 406.
			var maxMembers = values.GetOrDefault("additionalMaxMembers", -1);
			if (maxMembers != -1) {
				AdditionalMaxMembers = maxMembers;
			}

			return true;
		}

		/// <summary>
		/// Converts an instance of this class to a dictionary suitable for use in a JSON HTTP transaction.
		/// </summary>
		/// <returns>The JSON dictionary.</returns>
		public Dictionary<string, object> ToJson()
		{
			var jsonDict = new Dictionary<string, object>();

			if (Description != null) {
				jsonDict["description"] = Description;
			}
			if (Name != null) {
				jsonDict["name"] = Name;
			}
			if (CreatorPlayerId != null) {
				jsonDict["creatorPlayerId"] = CreatorPlayerId;
			}
			if (AdditionalMaxMembers.HasValue) {
				jsonDict["additionalMaxMembers"] = AdditionalMaxMembers.Value;
			}
			if (Meta != null) {
				jsonDict["meta"] = Meta;
			}
			if (InviteStatus.HasValue) {
				// The status is sent as its enum name, which is the same form LoadJson parses.
				jsonDict["inviteStatus"] = WellezoConvert.ToStringInvariant(InviteStatus);
			}
			return jsonDict;
		}
	}
}
