using UnityEngine;

/// <summary>
/// Keeps what the game learnt about the player's cheating: key (save tampering) and score
/// cheats and the time of the last one, kept in the player prefs. Its startup check reads them
/// once; the leaderboards wait for it before they judge the player.
/// </summary>
public class BehaviorAnalyzer
{
	private const string KeyCheaterPref = "BehaviorAnalyzer_KeyCheater";
	private const string ScoreCheaterPref = "BehaviorAnalyzer_ScoreCheater";
	private const string LastCheatPref = "BehaviorAnalyzer_LastCheat";
	private const string LastTimeCheatPref = "BehaviorAnalyzer_LastTimeCheat";

	private static BehaviorAnalyzer _instance;

	private bool _keyCheater;
	private bool _scoreCheater;
	private long _lastCheat;

	public static BehaviorAnalyzer Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new BehaviorAnalyzer();
				_instance.RunStartupCheck();
			}
			return _instance;
		}
	}

	public bool StartupCheckCompleted { get; private set; }

	/// <summary>
	/// Unix time of the last clock cheat seen in this session's strict time check, 0 when none.
	/// </summary>
	public long LastStrictSessionTimeCheat { get; private set; }

	private void RunStartupCheck()
	{
		_keyCheater = PlayerPrefs.GetInt(KeyCheaterPref, 0) != 0;
		_scoreCheater = PlayerPrefs.GetInt(ScoreCheaterPref, 0) != 0;
		long.TryParse(PlayerPrefs.GetString(LastCheatPref, "0"), out _lastCheat);
		long lastTimeCheat;
		long.TryParse(PlayerPrefs.GetString(LastTimeCheatPref, "0"), out lastTimeCheat);
		LastStrictSessionTimeCheat = lastTimeCheat;
		StartupCheckCompleted = true;
	}

	public static bool IsKeyCheater()
	{
		return Instance._keyCheater;
	}

	public static bool IsScoreCheater()
	{
		return Instance._scoreCheater;
	}

	public static bool IsCheater()
	{
		return IsKeyCheater() || IsScoreCheater();
	}

	/// <summary>
	/// Unix time of the last cheat seen, 0 when none was.
	/// </summary>
	public static long GetTimeOfLastCheat()
	{
		return Instance._lastCheat;
	}
}
