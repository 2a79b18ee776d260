using UnityEngine;

/// <summary>
/// The game's log: each line tagged with the system it comes from, written to the engine log.
/// </summary>
public static class SVLogger
{
	public static void Log(SVLogSource source, string format, params object[] args)
	{
		UnityEngine.Debug.Log(Format(source, format, args));
	}

	public static void LogWarning(SVLogSource source, string format, params object[] args)
	{
		UnityEngine.Debug.LogWarning(Format(source, format, args));
	}

	public static void Debug(string text)
	{
		UnityEngine.Debug.Log(text);
	}

	private static string Format(SVLogSource source, string format, object[] args)
	{
		string text = args != null && args.Length > 0 ? string.Format(format, args) : format;
		return "[" + source + "] " + text;
	}
}
