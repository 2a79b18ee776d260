using System.Collections.Generic;

/// <summary>
/// Orders of the pick-friends lists, for each kind of request.
/// </summary>
public static class MFSCustomSorting
{
	public delegate void CustomSortDelegate(ref List<Friend> friends);

	/// <summary>
	/// Speed seed gifts: players of the game first, most recently seen first.
	/// </summary>
	public static void SortForSpeedSeed(ref List<Friend> friends)
	{
		friends.Sort(delegate(Friend a, Friend b)
		{
			if (a.isAppUser != b.isAppUser)
			{
				return a.isAppUser ? -1 : 1;
			}
			return b.LastSeenTimestamp.CompareTo(a.LastSeenTimestamp);
		});
	}

	/// <summary>
	/// Alliance invites: the highest level first, then most recently seen.
	/// </summary>
	public static void SortForAllianceInvite(ref List<Friend> friends)
	{
		friends.Sort(delegate(Friend a, Friend b)
		{
			int byLevel = b.Level.CompareTo(a.Level);
			return byLevel != 0 ? byLevel : b.LastSeenTimestamp.CompareTo(a.LastSeenTimestamp);
		});
	}

	/// <summary>
	/// Install invites (friends who do not play): the likeliest to install first.
	/// </summary>
	public static void SortForInstallInvite(ref List<Friend> friends)
	{
		SortFriendsOnLiklihoodToInstall(ref friends);
	}

	public static void SortFriendsOnLiklihoodToInstall(ref List<Friend> friends)
	{
		friends.Sort((a, b) => b.installLiklihood.CompareTo(a.installLiklihood));
	}
}
