using System;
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
}
