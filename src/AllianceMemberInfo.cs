using System.Collections.Generic;

/// <summary>
/// One member of an alliance (co-op): the player id, the roles the guild gives them, what the
/// game shows of them (stars, achievements, likes) and their score in each co-op challenge.
/// </summary>
public class AllianceMemberInfo
{
	public AllianceMemberInfo(string id)
	{
		Id = id;
		Roles = new List<string>();
		ChallengeScores = new Dictionary<string, int>();
	}

	public string Id { get; private set; }

	public List<string> Roles { get; set; }

	/// <summary>
	/// The member's level, as their game data tells it (0 while it is not loaded).
	/// </summary>
	public long Stars
	{
		get { return FriendInfo != null ? FriendInfo.Level : 0; }
	}

	public long Achievements { get; set; }

	public long PlayersThatLikeMe { get; set; }

	/// <summary>
	/// The member's points in each co-op challenge, by challenge id.
	/// </summary>
	public Dictionary<string, int> ChallengeScores { get; private set; }

	public bool IsLeader
	{
		get { return Roles != null && Roles.Contains(AllianceInfo.LeaderRole); }
	}

	/// <summary>
	/// The member as the player's social graph knows them (the player as the player's own friend
	/// model), null when it does not.
	/// </summary>
	public Friend FriendInfo
	{
		get
		{
			if (SocialManager.Instance == null)
			{
				return null;
			}
			return SocialManager.IsMe(Id) ? SocialManager.Instance.PlayerAsFriend : SocialManager.Instance.GetFriendByPID(Id, false);
		}
	}
}
