using System;

/// <summary>
/// The weekly challenge's main dialog: on opening it checks that the tournament's leaderboard
/// answers, and it tells the tabs when a new challenge should start.
/// </summary>
[Unbindable]
public class WeeklyChallengeEventV2_GEM_MainViewModel : EventV2_GEM_MainViewModel
{
	/// <summary>
	/// Raised when the leaderboard check ends, with whether the leaderboard answered.
	/// </summary>
	public static event Action<bool> OnLeaderboardConnectionChanged;

	/// <summary>
	/// Raised when startNewChallenge changes.
	/// </summary>
	public static event Action<bool> OnStartNewChallengeChanged;

	private static bool _startNewChallenge;

	/// <summary>
	/// Set when a week was reset while the dialog may be open: the tabs go back to the
	/// challenge's start.
	/// </summary>
	public static bool startNewChallenge
	{
		get { return _startNewChallenge; }
		set
		{
			_startNewChallenge = value;
			if (OnStartNewChallengeChanged != null)
			{
				OnStartNewChallengeChanged(value);
			}
		}
	}

	public bool isCheckingLeaderboardConnection { get; private set; }

	public bool isLeaderboardConnected { get; private set; }

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		CheckLeaderboardConnection();
	}

	/// <summary>
	/// Refreshes the tournament's scores; the answer says whether the leaderboard is reachable.
	/// Without a tournament board there is nothing to reach, so it counts as connected.
	/// </summary>
	private void CheckLeaderboardConnection()
	{
		WeeklyChallengeEventV2Manager.EventContext context = _eventContext as WeeklyChallengeEventV2Manager.EventContext;
		if (context == null || context.Tournament == null || context.Tournament.Leaderboard == null)
		{
			SetConnected(true);
			return;
		}
		isCheckingLeaderboardConnection = true;
		context.Tournament.Leaderboard.RefreshScores(SetConnected, false);
	}

	private void SetConnected(bool connected)
	{
		isCheckingLeaderboardConnection = false;
		isLeaderboardConnected = connected;
		NotifyPropertyChanged("isLeaderboardConnected");
		if (OnLeaderboardConnectionChanged != null)
		{
			OnLeaderboardConnectionChanged(connected);
		}
	}
}
