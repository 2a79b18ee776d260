using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Job tests that do not pass yet (not compiled): the achievement (job 36) is never reached from
/// the start, and the alliance chat test passes alone but not after a test that made an alliance
/// (the alliance is kept in static state across starts).
/// </summary>
public class JobTestsNotPassingYet : GameTest
{
	/// <summary>
	/// Job 36: an achievement reached at the start is told to the player; a tap on its cell
	/// collects it, once. (Its loot flies as doobers, which need the doober art.)
	/// </summary>
	[Fact]
	public void TappingAReachedAchievementCollectsItOnce()
	{
		StartGame();
		Assert.True(EngineLoop.RunUntil(() => SVAchievementManager.FirstCollectable() == kAchievementId, 600), "the achievement was not reached");
		GameObject cell = new GameObject("AchievementCell");
		GameObject icon = new GameObject("RewardIcon");
		icon.transform.parent = cell.transform;
		AchievementCell achievementCell = cell.AddComponent<AchievementCell>();
		achievementCell.RewardIcon = new[] { icon.AddComponent<UISprite>() };
		cell.AddComponent<BoxCollider>();
		achievementCell.Setup(cell, PelneVexDatabase.GetDataByTypeAndId<ProtoAchievement>(kAchievementId));

		UICamera.Tap(cell);
		EngineLoop.Run(30);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(SVAchievementManager.Instance.IsCollected(kAchievementId));
		Assert.False(SVAchievementManager.Instance.Collect(kAchievementId, true));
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
}
