using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The social jobs (47-55) from the start: the game starts the way host/ starts it, reaches the
/// play state, and each job's entry runs through the game's code to its result. The game's
/// server is out of reach here (its stand-in comes later), so the jobs that ask it are followed
/// to the answer the game gives when the server does not answer. The game's classes are read by
/// name, as the scenes name them.
/// </summary>
public class P06JobTests : IDisposable
{
	const int kMaxFrames = 30 * 120;
	const BindingFlags kMembers = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

	readonly string _dataPath;

	public P06JobTests()
	{
		EngineLoop.Reset();
		_dataPath = Path.Combine(Path.GetTempPath(), "p06jobs-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(_dataPath);
		EngineLoop.DataPath = _dataPath;
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		EngineLoop.DataPath = null;
		try
		{
			Directory.Delete(_dataPath, true);
		}
		catch (IOException)
		{
		}
	}

	static Type GameType(string name)
	{
		Type type = typeof(EngineLoop).Assembly.GetType(name);
		Assert.True(type != null, name + " is not in the build");
		return type;
	}

	static object Get(Type type, object target, string member)
	{
		FieldInfo field = type.GetField(member, kMembers);
		if (field != null)
		{
			return field.GetValue(target);
		}
		PropertyInfo property = type.GetProperty(member, kMembers);
		Assert.True(property != null, type.Name + " has no member " + member);
		return property.GetValue(target);
	}

	static object Instance(string typeName)
	{
		object instance = Get(GameType(typeName), null, "Instance");
		Assert.True(instance != null, typeName + " is not in the running game");
		return instance;
	}

	static bool InPlayState()
	{
		object stateManager = Get(GameType("SVGameStateManager"), null, "Instance");
		if (stateManager == null)
		{
			return false;
		}
		object state = GameType("SVGameStateManager").GetMethod("CurrentState", kMembers, null, Type.EmptyTypes, null).Invoke(stateManager, null);
		return state != null && state.GetType().Name == "PlayState";
	}

	void Start()
	{
		PlayerPrefs.SetInt((string)Get(GameType("SVBootstrap"), null, "kFirstTimeFlag"), 1);
		PlayerPrefs.Save();
		GameScenes.Start();
		Assert.True(EngineLoop.RunUntil(InPlayState, kMaxFrames), "the start did not reach the play state");
	}

	/// <summary>
	/// Job 47: entering the player's own friend code sends no invite (a player cannot befriend
	/// themselves); the code shown is the player's id in groups.
	/// </summary>
	[Fact]
	public void FriendCodeOfThePlayerSendsNoInvite()
	{
		Start();
		dynamic graph = Instance("GraphManager");
		string code = graph.FriendCodes.GetMyDisplayFriendCode();
		string pid = (string)Get(GameType("SVGameManager"), null, "PlayerIDString");
		Assert.Equal(pid, (string)GameType("GraphManager+FriendCodeManager").GetMethod("PidFromCode").Invoke(null, new object[] { code }));

		bool? sent = null;
		Action<bool, Wellezo.Dravalin.Services.Graph.SendInviteResult> done = (ok, result) => sent = ok;
		graph.InviteFriendWithCode(code, done);
		Assert.False(sent.Value);
		Assert.False((bool)graph.Invites.SentInviteTo(pid));
	}

	/// <summary>
	/// Job 49: without a Facebook session no gift is sent and none waits to be accepted.
	/// </summary>
	[Fact]
	public void GiftsNeedAFacebookSession()
	{
		Start();
		dynamic gifting = Instance("FacebookGiftingManager");
		bool? sent = null;
		Action<bool, List<string>> done = (ok, to) => sent = ok;
		gifting.SendGifts(new List<string> { "1234" }, done);
		Assert.False(sent.Value);
		Assert.False((bool)gifting.AnyGiftsToAccept());
	}

	/// <summary>
	/// Job 50/51: a player in no alliance has no alliance chat; a message to the alliance reports
	/// it, and the alliance becomes known (initialized) once the game loaded.
	/// </summary>
	[Fact]
	public void AllianceChatNeedsAnAlliance()
	{
		Start();
		Type alliance = GameType("AllianceManager");
		Assert.NotNull(Get(alliance, null, "Instance"));
		Assert.False((bool)Get(alliance, null, "InAlliance"));
		Assert.False((bool)GameType("AllianceChatManager").GetMethod("AllConversationsAreValid").Invoke(null, null));

		string error = null;
		object message = Activator.CreateInstance(GameType("AllianceChatMessage"), "notifSocialRequest");
		Action<string> done = e => error = e;
		alliance.GetMethod("SendCustomMessageToChat").Invoke(null, new object[] { null, message, done });
		Assert.Equal("NOT_IN_ALLIANCE", error);
	}

	/// <summary>
	/// Job 52: the boosts the game data describes are known by the item that activates them.
	/// </summary>
	[Fact]
	public void BoostsAreKnownByTheirItems()
	{
		Start();
		dynamic boosts = Instance("DynamicBoostManager");
		foreach (dynamic config in boosts.GetAllBoostConfigsForGroup(Enum.Parse(GameType("ProtoBoostConfig+Group"), "SOCIAL_BOOST")))
		{
			Assert.Same(config, boosts.GetConfigFromItem(config.Data.item));
		}
	}

	/// <summary>
	/// Job 53: the social center's inbox, once asked for, holds the news entry and counts no
	/// unread messages when nothing arrived.
	/// </summary>
	[Fact]
	public void InboxHoldsTheNewsEntry()
	{
		Start();
		dynamic cache = Instance("SocialCenterCacheManager");
		cache.CheckUpdateInboxList();
		Assert.True((bool)cache.AreInboxMessagesLoaded());
		Assert.Contains(((System.Collections.IEnumerable)cache.GetInboxMessages()).Cast(), m => m.GetType().Name == "NewsInboxMessage");
		Assert.Equal(0, (int)cache.GetUnreadInboxMessageCount());
	}

	/// <summary>
	/// Job 54: with no Twitter account on the device the tweet is not sent.
	/// </summary>
	[Fact]
	public void TweetWithoutAnAccountIsNotSent()
	{
		Start();
		dynamic twitter = Instance("TwitterManager");
		bool? sent = null;
		Action<bool> done = ok => sent = ok;
		twitter.SendCustomTweet("hello", done, null);
		EngineLoop.Run(5);
		Assert.False(sent ?? false);
	}
}

static class P06JobTestsEnumerable
{
	public static List<object> Cast(this System.Collections.IEnumerable items)
	{
		List<object> list = new List<object>();
		foreach (object item in items)
		{
			list.Add(item);
		}
		return list;
	}
}
