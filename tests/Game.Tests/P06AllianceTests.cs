using System;
using Legacy.Wellezo.Dravalin;
using UnityEngine;
using Xunit;

/// <summary>
/// Alliances (jobs 50 and 51) from the start: creating one, its chat, and the alliance rules they
/// rest on, through the alliance manager and the guild service of the server stand-in.
/// </summary>
public class P06AllianceTests : GameTest
{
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
	/// Job 50: an alliance the player creates becomes theirs, and the server knows them as its
	/// member when the game asks it again.
	/// </summary>
	[Fact]
	public void CreatedAllianceIsThePlayers()
	{
		StartGame();
		Assert.True(EngineLoop.RunUntil(() => AllianceManager.IsAllianceInitialized, kMaxFrames), "the alliance was never asked for");
		Assert.False(AllianceManager.InAlliance);

		AllianceInfo wanted = new AllianceInfo((string)null) { Name = "Sunny Shore", Description = "all welcome", Language = "en" };
		Legacy.Wellezo.Dravalin.GuildsV2.CallbackArgs created = null;
		AllianceManager.Create(wanted, true, result => created = result);
		Assert.True(EngineLoop.RunUntil(() => created != null, kMaxFrames), "the alliance was not created");
		Assert.Equal(Legacy.Wellezo.Dravalin.GuildsV2.Result.Success, created.Result);
		Assert.True(AllianceManager.InAlliance);
		string id = AllianceManager.CurrentAlliance.Id;
		Assert.True(AllianceManager.IsAllianceMember(SVGameManager.PlayerIDString));

		AllianceManager.SetCurrentAlliance(null);
		bool refreshed = false;
		AllianceManager.RefreshCurrentAlliance(() => refreshed = true);
		Assert.True(EngineLoop.RunUntil(() => refreshed, kMaxFrames), "the alliance was not read back");
		Assert.Equal(id, AllianceManager.CurrentAlliance.Id);
		Assert.Equal("Sunny Shore", AllianceManager.CurrentAlliance.Name);
	}

	/// <summary>
	/// Job 50 (manage): leaving the alliance (what the leave button's yes does) takes the player
	/// out of it on the server too, so the game asking again finds the player in none.
	/// </summary>
	[Fact]
	public void LeavingTheAllianceLeavesThePlayerInNone()
	{
		StartGame();
		AllianceInfo alliance = CreateAlliance("Quiet Cove");
		string quit = null;
		AllianceManager.AllianceQuit += id => quit = id;

		GuildsV2.CallbackArgs left = null;
		alliance.Leave(result => left = result);
		Assert.True(EngineLoop.RunUntil(() => left != null, kMaxFrames), "the leave was not answered");
		Assert.Equal(GuildsV2.Result.Success, left.Result);
		Assert.False(AllianceManager.InAlliance);
		Assert.Equal(alliance.Id, quit);

		bool refreshed = false;
		AllianceManager.RefreshCurrentAlliance(() => refreshed = true);
		Assert.True(EngineLoop.RunUntil(() => refreshed, kMaxFrames), "the alliance was not asked for again");
		Assert.False(AllianceManager.InAlliance);
	}

	/// <summary>
	/// Job 50 (manage): the leader ejects a member (the guild service's removal, which the member
	/// card's eject asks for); the member list fetched afterwards no longer holds them.
	/// </summary>
	[Fact]
	public void TheLeaderEjectsAMember()
	{
		StartGame();
		AllianceInfo alliance = CreateAlliance("Busy Bees");
		const string other = "900002";
		GuildsV2.CallbackArgs joined = null;
		GuildsV2.Members.AddPlayerToGuild(alliance.Id, other, result => joined = result);
		Assert.True(EngineLoop.RunUntil(() => joined != null, kMaxFrames), "the other player did not join");
		Assert.Equal(GuildsV2.Result.Success, joined.Result);
		Assert.True(RefreshMembers(alliance).IsMember(other));
		Assert.Equal(2, alliance.MemberCount);

		GuildsV2.CallbackArgs ejected = null;
		GuildsV2.Members.RemovePlayerFromGuild(alliance.Id, other, result => ejected = result);
		Assert.True(EngineLoop.RunUntil(() => ejected != null, kMaxFrames), "the member was not ejected");
		Assert.Equal(GuildsV2.Result.Success, ejected.Result);

		Assert.False(RefreshMembers(alliance).IsMember(other));
		Assert.True(alliance.IsMember(SVGameManager.PlayerIDString));
		Assert.Equal(1, alliance.MemberCount);
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// Job 50 (donate) over job 51's conversation: a farmhand lent to the member who asked (the
	/// message the helping hand dialog sends) is posted to the alliance's notification conversation
	/// (joined as the chat panel joins it); the conversation fetched again holds it.
	/// </summary>
	[Fact]
	public void ALentFarmhandIsPostedToTheAlliance()
	{
		StartGame();
		CreateAlliance("Helping Hands");
		AllianceChatController notifications = new AllianceChatController(AllianceChatConversationType.Notif);
		Join(notifications, false);
		AllianceChatMessage lend = new AllianceChatMessage(HelpingHandDialog.LendHeroAction) { Payload = "hero_rosie,900002" };
		string error = "no answer";
		AllianceManager.SendCustomMessageToChat(AllianceChatManager.NotifConversation, lend, e => error = e);
		Assert.True(EngineLoop.RunUntil(() => error != "no answer", kMaxFrames), "the farmhand was not lent");
		Assert.Null(error);

		Join(notifications, true);
		AllianceChatMessage lent = AllianceChatMessage.FromConversationMessage(Assert.Single(notifications.Conversation.ReceivedMessages));
		Assert.Equal(HelpingHandDialog.LendHeroAction, lent.Action);
		Assert.Equal("hero_rosie,900002", lent.Payload);
		Assert.Equal(SVGameManager.PlayerIDString, lent.FromZid);
	}

	static void Join(AllianceChatController controller, bool again)
	{
		controller.Refresh(again);
		Assert.True(EngineLoop.RunUntil(() => !controller.Busy, kMaxFrames), "the conversation was not joined");
		Assert.True(controller.Success);
	}

	static AllianceInfo RefreshMembers(AllianceInfo alliance)
	{
		GuildsV2.CallbackArgs fetched = null;
		alliance.RefreshMembers(result => fetched = result);
		Assert.True(EngineLoop.RunUntil(() => fetched != null, kMaxFrames), "the members were not fetched");
		Assert.Equal(GuildsV2.Result.Success, fetched.Result);
		return alliance;
	}
}
