/// <summary>
/// Time spans in seconds.
/// </summary>
public static class ZTimer
{
	public const int SECONDS_PER_DAY = 24 * 60 * 60;
}
