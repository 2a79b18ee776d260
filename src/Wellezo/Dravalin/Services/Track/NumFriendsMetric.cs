namespace Wellezo.Dravalin.Services.Track
{
	/// <summary>
	/// Which friend count a numFriends call reports (TrackEnums gives each its report key).
	/// </summary>
	public enum NumFriendsMetric
	{
		NumNeighbor,
		NumSnFriends,
		NumFriendsWithApp,
		NumNonFriendNeighbors
	}
}
