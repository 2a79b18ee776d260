using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Job tests that do not pass yet (not compiled): the alliance chat test passes alone but not
/// after a test that made an alliance (the alliance is kept in static state across starts).
/// </summary>
public class JobTestsNotPassingYet : GameTest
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
}
