/// <summary>
/// Event types of the push notifications one player's action sends to a friend.
/// </summary>
public static class PushNotification
{
	public const int LIKE_PLAYER = 1;
}
