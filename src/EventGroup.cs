/// <summary>
/// The highlight groups a touch event carries (the tint an entity takes).
/// </summary>
public static class EventGroup
{
	public const int NONE = 0;
	public const int TINT = 1;
	public const int FRIENDLY = 3;
	public const int PURPLE = 4;
}
