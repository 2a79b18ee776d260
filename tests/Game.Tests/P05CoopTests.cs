using UnityEngine;
using Xunit;

/// <summary>
/// The co-op event's next challenge, once the alliance's members (the player among them) are kept.
/// </summary>
public partial class P05JobTests
{
	/// <summary>
	/// A won challenge's finish time goes to the guild with the co-op's challenge data; the server,
	/// asked again, names the next challenge (one finished), which starts with its goal set from the
	/// won one's.
	/// </summary>
	[Fact]
	public void AfterAWonChallengeTheServerNamesTheNextOne()
	{
		CoopEventV2_ChallengeTabViewModel challenges;
		CoopEventV2Manager.EventContext context = StartCoopChallenge(out challenges);
		CoopChallenge won = context.CurrentChallenge;
		int updates = 0;
		CoopChallengeManager.OnCoopMetaUpdated += () => updates++;
		CoopChallengeManager.Instance.AddScore(won.id, (int)won.goalScore + 1);
		RunToState(kCoopId, typeof(CoopEventV2CoolDownState));
		Assert.True(EngineLoop.RunUntil(() => updates > 0, kMaxFrames), "the co-op's challenge data did not reach the guild");

		// The guild may first hear the score and only on a later sync the finish time: the
		// runtime settings are asked again until the server counts the won challenge.
		Assert.True(EngineLoop.RunUntil(() =>
		{
			SVZRuntime.Instance.CheckNow();
			return EventV2Manager.GetEventStateNameStatic(kCoopId) == typeof(CoopEventV2ChallengeActiveState).Name;
		}, kMaxFrames), "the next challenge did not start: " + EventV2Manager.GetEventStateNameStatic(kCoopId));

		Assert.Equal(1, context.ChallengeIndex);
		CoopChallenge next = context.CurrentChallenge;
		Assert.Equal("p05_coop_c2", next.protoData.challengeId);
		Assert.Equal(CoopChallenge.State.InProgress, next.challengeState);
		Assert.True(next.goalScore > won.goalScore);
		Assert.Empty(EngineLoop.Exceptions);
	}
}
