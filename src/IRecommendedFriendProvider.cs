/*
 * Supplies recommended friends and reports whether it is ready to do so.
 */
using System.Collections.Generic;

public interface IRecommendedFriendProvider {
	IEnumerable<GraphRecommendedFriend> GetRecommendedFriends();
	bool IsReadyToRecommendFriends();
}
