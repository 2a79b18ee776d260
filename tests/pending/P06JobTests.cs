using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wellezo.Dravalin.Services.Graph;
using Xunit;

/// <summary>
/// The social jobs (47-55) from the start: the game starts the way host/ starts it, reaches the
/// play state, and each job's entry runs through the game's code to its result, the server
/// stand-in answering the requests.
/// </summary>
public class P06JobTests : GameTest
{
	/// <summary>
	/// Job 47: a friend code entered in the invite dialog sends a friend invite to the player it
	/// names; the player's own code sends none (a player cannot befriend themselves).
	/// </summary>
	[Fact]
	public void FriendCodeEnteredSendsAnInvite()
	{
		StartGame();
		GraphManager graph = GraphManager.Instance;
		string pid = SVGameManager.PlayerIDString;
		Assert.Equal(pid, GraphManager.FriendCodeManager.PidFromCode(graph.FriendCodes.GetMyDisplayFriendCode()));

		EnterFriendCodeViewModel viewModel = new GameObject("EnterFriendCode").AddComponent<EnterFriendCodeViewModel>();
		UIInput input = new GameObject("Code").AddComponent<UIInput>();
		input.value = graph.FriendCodes.GetMyDisplayFriendCode();
		viewModel.InviteFriend(input);
		Assert.False(viewModel.IsBusy);
		Assert.False(graph.Invites.SentInviteTo(pid));

		const string other = "123456789";
		input.value = GraphManager.FriendCodeManager.CodeFromPid(other);
		viewModel.InviteFriend(input);
		Assert.True(EngineLoop.RunUntil(() => !viewModel.IsBusy, kMaxFrames), "the invite got no answer");
		Assert.True(graph.Invites.SentInviteTo(other));
	}

	/// <summary>
	/// Job 49: without a Facebook session no gift is sent and none waits to be accepted.
	/// </summary>
	[Fact]
	public void GiftsNeedAFacebookSession()
	{
		StartGame();
		bool? sent = null;
		FacebookGiftingManager.Instance.SendGifts(new List<string> { "1234" }, (ok, to) => sent = ok);
		Assert.False(sent.Value);
		Assert.False(FacebookGiftingManager.Instance.AnyGiftsToAccept());
	}

	/// <summary>
	/// Job 50/51: a player in no alliance has no alliance chat; a message to the alliance reports
	/// it.
	/// </summary>
	[Fact]
	public void AllianceChatNeedsAnAlliance()
	{
		StartGame();
		Assert.NotNull(AllianceManager.Instance);
		Assert.False(AllianceManager.InAlliance);
		Assert.False(AllianceChatManager.AllConversationsAreValid());

		string error = null;
		AllianceManager.SendCustomMessageToChat(null, new AllianceChatMessage("notifSocialRequest"), e => error = e);
		Assert.Equal("NOT_IN_ALLIANCE", error);
	}

	/// <summary>
	/// Job 52: the boosts the game data describes are known by the item that activates them.
	/// </summary>
	[Fact]
	public void BoostsAreKnownByTheirItems()
	{
		StartGame();
		DynamicBoostManager boosts = DynamicBoostManager.Instance;
		foreach (var config in boosts.GetAllBoostConfigsForGroup(ProtoBoostConfig.Group.SOCIAL_BOOST))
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
		StartGame();
		SocialCenterCacheManager cache = SocialCenterCacheManager.Instance;
		cache.CheckUpdateInboxList();
		Assert.True(cache.AreInboxMessagesLoaded());
		Assert.Contains(cache.GetInboxMessages(), m => m is NewsInboxMessage);
		Assert.Equal(0, cache.GetUnreadInboxMessageCount());
	}

	/// <summary>
	/// Job 54: with no Twitter account on the device the tweet is not sent.
	/// </summary>
	[Fact]
	public void TweetWithoutAnAccountIsNotSent()
	{
		StartGame();
		bool? sent = null;
		TwitterManager.Instance.SendCustomTweet("hello", ok => sent = ok, null);
		EngineLoop.Run(5);
		Assert.False(sent ?? false);
	}
}
