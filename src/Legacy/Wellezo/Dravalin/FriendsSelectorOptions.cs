namespace Legacy.Wellezo.Dravalin
{
	/// <summary>
	/// Which friends a friend list holds; the values sit beside the social network ids that
	/// WellezoMiSocial.isLoadingFriends is keyed by.
	/// </summary>
	public enum FriendsSelectorOptions
	{
		SELECTOR_ALL_FRIENDS = 0
	}
}
