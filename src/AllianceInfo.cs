using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.GuildsModelV2;

/// <summary>
/// An alliance (co-op) as the guild service keeps it: its id, the attributes the game stores on
/// it (name, description, language, banner, stars, helping hands donated, level requirement,
/// invite status) and its members. Alliances fetched from the service are cached by id.
/// </summary>
public class AllianceInfo
{
	public const string NameKey = "name";
	public const string DescriptionKey = "description";
	public const string LanguageKey = "language";
	public const string BannerIconKey = "bannerIcon";
	public const string StarsKey = "stars";
	public const string KnightsDonatedKey = "knightsDonated";
	public const string LevelRequirementKey = "levelRequirement";
	public const string InviteStatusKey = "inviteStatus";
	public const string LeaderRole = "leader";

	private static readonly Dictionary<string, AllianceInfo> _cache = new Dictionary<string, AllianceInfo>();

	private static readonly AllFriendsPushNotificationHelper _pushHelper = new AllFriendsPushNotificationHelper();

	public string Id { get; private set; }

	public string Name { get; set; }

	public string Description { get; set; }

	public string Language { get; set; }

	public string BannerIcon { get; set; }

	public long Stars { get; set; }

	public long KnightsDonated { get; set; }

	public int LevelRequirement { get; set; }

	public GuildInviteStatus InviteStatus { get; set; }

	public int MemberCount { get; set; }

	/// <summary>
	/// The members, null until they were fetched.
	/// </summary>
	public List<AllianceMemberInfo> Members { get; set; }

	/// <summary>
	/// The member ids and their roles, as last fetched.
	/// </summary>
	public Dictionary<string, List<string>> MemberRoles { get; private set; }

	public AllianceInfo(string id)
	{
		Id = id;
		MemberRoles = new Dictionary<string, List<string>>();
	}

	/// <summary>
	/// Builds the alliance from the guild record's attributes.
	/// </summary>
	public AllianceInfo(GuildDataModel guild) : this(guild.GuildId)
	{
		SetAttributes(guild.Attributes);
	}

	public void SetAttributes(Dictionary<string, object> attributes)
	{
		if (attributes == null)
		{
			return;
		}
		Name = attributes.GetOrDefault(NameKey, (string)null);
		Description = attributes.GetOrDefault(DescriptionKey, (string)null);
		Language = attributes.GetOrDefault(LanguageKey, (string)null);
		BannerIcon = attributes.GetOrDefault(BannerIconKey, (string)null);
		Stars = attributes.GetOrDefault(StarsKey, 0L);
		KnightsDonated = attributes.GetOrDefault(KnightsDonatedKey, 0L);
		LevelRequirement = attributes.GetOrDefault(LevelRequirementKey, 0);
		InviteStatus = (GuildInviteStatus)attributes.GetOrDefault(InviteStatusKey, 0);
	}

	public Dictionary<string, object> GetAttributes()
	{
		return new Dictionary<string, object>
		{
			{ NameKey, Name },
			{ DescriptionKey, Description },
			{ LanguageKey, Language },
			{ BannerIconKey, BannerIcon },
			{ StarsKey, Stars },
			{ KnightsDonatedKey, KnightsDonated },
			{ LevelRequirementKey, LevelRequirement },
			{ InviteStatusKey, (int)InviteStatus },
		};
	}

	/// <summary>
	/// The local player's member entry, null when not a member or members are not fetched.
	/// </summary>
	public AllianceMemberInfo LocalPlayer
	{
		get
		{
			if (Members == null)
			{
				return null;
			}
			return Members.Find(m => SocialManager.IsMe(m.Id));
		}
	}

	public bool IsLeader(string playerId)
	{
		List<string> roles;
		return MemberRoles.TryGetValue(playerId, out roles) && roles != null && roles.Contains(LeaderRole);
	}

	public bool LocalPlayerIsLeader
	{
		get { return IsLeader(SVGameManager.PlayerID.ToStringInvariant()); }
	}

	public bool IsMember(string playerId)
	{
		return playerId != null && MemberRoles.ContainsKey(playerId);
	}

	/// <summary>
	/// Keeps the members, their ids and roles, of the guild's member list; a member already kept
	/// stays the same entry (with its challenge scores).
	/// </summary>
	public void SetMemberRoles(GuildMembersDataModel members)
	{
		List<AllianceMemberInfo> previous = Members;
		MemberRoles.Clear();
		Members = null;
		if (members == null)
		{
			return;
		}
		Members = new List<AllianceMemberInfo>();
		if (members.Members != null)
		{
			foreach (GuildMemberDataModel member in members.Members)
			{
				AllianceMemberInfo info = previous != null ? previous.Find(m => m.Id == member.PlayerId) : null;
				info = info ?? new AllianceMemberInfo(member.PlayerId);
				info.Roles = member.Roles ?? new List<string>();
				MemberRoles[info.Id] = info.Roles;
				Members.Add(info);
			}
		}
		MemberCount = members.MemberCount ?? MemberRoles.Count;
	}

	/// <summary>
	/// Adds the player as a member with the given roles (the player who created or joined it).
	/// </summary>
	public void AddMember(string playerId, List<string> roles)
	{
		if (Members == null)
		{
			Members = new List<AllianceMemberInfo>();
		}
		AllianceMemberInfo member = Members.Find(m => m.Id == playerId);
		if (member == null)
		{
			member = new AllianceMemberInfo(playerId);
			Members.Add(member);
			MemberCount++;
		}
		member.Roles = roles ?? new List<string>();
		MemberRoles[playerId] = member.Roles;
	}

	/// <summary>
	/// Fetches the member list again.
	/// </summary>
	public void RefreshMembers(AllianceResultCallback callback)
	{
		GuildsV2.Members.Get(Id, delegate(GuildsV2.CallbackArgs<GuildMembersDataModel> args)
		{
			if (args.Result == GuildsV2.Result.Success && args.ResponseContainer.SingleItem != null)
			{
				SetMemberRoles(args.ResponseContainer.SingleItem);
			}
			if (callback != null)
			{
				callback(args);
			}
		});
	}

	/// <summary>
	/// Fetches the alliance again (its attributes and member roles).
	/// </summary>
	public void Refresh(AllianceResultCallback callback)
	{
		GuildsV2.Guild.GetWithFullInformation(Id, delegate(GuildsV2.CallbackArgs<FullGuildDataModel> args)
		{
			FullGuildDataModel full = args.ResponseContainer != null ? args.ResponseContainer.SingleItem : null;
			if (args.Result == GuildsV2.Result.Success && full != null && full.Guild != null)
			{
				SetAttributes(full.Guild.Attributes);
				SetMemberRoles(full.Members);
			}
			if (callback != null)
			{
				callback(args);
			}
		});
	}

	/// <summary>
	/// Loads the members' game data (their summaries); calls back when done, failed or not.
	/// </summary>
	public void RefreshMemberSummaryBlobs(Action done)
	{
		if (SocialManager.Instance == null || MemberRoles.Count == 0)
		{
			if (done != null)
			{
				done();
			}
			return;
		}
		SocialManager.Instance.GetGameDataForFriends(new List<string>(MemberRoles.Keys), done, done, false);
	}

	/// <summary>
	/// Leaves the alliance; on success the player has no alliance any more.
	/// </summary>
	public void Leave(AllianceResultCallback callback)
	{
		GuildsV2.Members.RemovePlayerFromGuild(Id, null, delegate(GuildsV2.CallbackArgs<GuildMembersDataModel> args)
		{
			if (args.Result == GuildsV2.Result.Success)
			{
				AllianceManager.SetCurrentAlliance(null);
			}
			if (callback != null)
			{
				callback(args);
			}
		});
	}

	/// <summary>
	/// Sends a push notification to the members (those who are also known friends).
	/// </summary>
	public void SendPushNotifToAllianceMembers(int eventId, string package, string localizationKey, Dictionary<string, object> replacements)
	{
		_pushHelper.SendPushNotifToAllCoop(eventId, package + "." + localizationKey, localizationKey, null, replacements);
	}

	public static AllianceInfo GetInfoFromCache(string guildId)
	{
		AllianceInfo info;
		if (guildId != null && _cache.TryGetValue(guildId, out info))
		{
			return info;
		}
		return null;
	}

	public static void AddToCache(AllianceInfo info)
	{
		if (info != null && info.Id != null)
		{
			_cache[info.Id] = info;
		}
	}

	/// <summary>
	/// Fetches the alliance with its members from the service and caches it.
	/// </summary>
	public static void GetInfoFromServer(string guildId, Action<AllianceInfoFetchResult> callback)
	{
		GuildsV2.Guild.GetWithFullInformation(guildId, delegate(GuildsV2.CallbackArgs<FullGuildDataModel> args)
		{
			AllianceInfo info = null;
			FullGuildDataModel full = args.ResponseContainer != null ? args.ResponseContainer.SingleItem : null;
			if (args.Result == GuildsV2.Result.Success && full != null && full.Guild != null)
			{
				info = new AllianceInfo(full.Guild);
				info.SetMemberRoles(full.Members);
				AddToCache(info);
			}
			if (callback != null)
			{
				callback(new AllianceInfoFetchResult(args, info));
			}
		});
	}

	/// <summary>
	/// Fetches the alliance; the callback gets it, or null when it could not be fetched.
	/// </summary>
	public static void GetInfoFromServerCached(string guildId, Action<AllianceInfo> callback)
	{
		if (string.IsNullOrEmpty(guildId))
		{
			if (callback != null)
			{
				callback(null);
			}
			return;
		}
		GetInfoFromServer(guildId, delegate(AllianceInfoFetchResult result)
		{
			if (callback != null)
			{
				callback(result.AllianceInfo ?? GetInfoFromCache(guildId));
			}
		});
	}

	/// <summary>
	/// The cached alliance at once, else fetched.
	/// </summary>
	public static void GetInfoFromCacheOrServer(string guildId, Action<AllianceInfo> callback)
	{
		AllianceInfo cached = GetInfoFromCache(guildId);
		if (cached != null)
		{
			if (callback != null)
			{
				callback(cached);
			}
			return;
		}
		GetInfoFromServerCached(guildId, callback);
	}
}
