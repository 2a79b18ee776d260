/// <summary>
/// What the conversations share: the id the local player has in them.
/// </summary>
public static class SVConversationManager
{
	/// <summary>
	/// The local player's id as the conversation service knows it.
	/// </summary>
	public static string ConversationCompatibleUserId
	{
		get { return SVGameManager.PlayerIDString; }
	}
}
