/// <summary>
/// Reads the runtime settings the game service sends (SVZRuntime) by name.
/// </summary>
public class RuntimeSettings
{
	/// <summary>
	/// The named setting as a whole number, or defaultVal when it is missing or not a number.
	/// </summary>
	public int GetInt(string key, int defaultVal = 0)
	{
		return SVZRuntime.GetOrDefault(key, defaultVal);
	}
}
