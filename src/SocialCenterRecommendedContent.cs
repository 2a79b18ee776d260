using System.Collections.Generic;

/// <summary>
/// The recommended-friends tab of the social center: the players the friend graph recommends,
/// refreshed when the friends or invites change.
/// </summary>
public class SocialCenterRecommendedContent : ViewModelBase
{
	private List<GraphRecommendedFriend> _recommended;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		GraphManager.OnFriendsListUpdated += OnFriendsListUpdated;
		Refresh();
	}

	protected override void OnDestroy()
	{
		GraphManager.OnFriendsListUpdated -= OnFriendsListUpdated;
		base.OnDestroy();
	}

	private void OnFriendsListUpdated()
	{
		Refresh();
		NotifyAllPropertiesChanged();
	}

	private void Refresh()
	{
		_recommended = GraphManager.Instance != null ? GraphManager.Instance.Recommended.GetRecommendedFriends() : new List<GraphRecommendedFriend>();
	}

	public GraphRecommendedFriend[] RecommendedFriends
	{
		get { return _recommended != null ? _recommended.ToArray() : new GraphRecommendedFriend[0]; }
	}

	public bool HasRecommendedFriends
	{
		get { return _recommended != null && _recommended.Count > 0; }
	}
}
