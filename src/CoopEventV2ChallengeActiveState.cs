public class CoopEventV2ChallengeActiveState : EventV2State<CoopEventV2Manager.Trigger, CoopEventV2Manager.EventContext>
{
	public CoopChallenge challenge;

	public override bool IsActiveForMeState
	{
		get
		{
			return true; //hub is always on so that the machine stays active
		}
	}

	public override bool IsActiveForAllState
	{
		get
		{
			return true; //hub is always on so that the machine stays always active
		}
	}

	/// <summary>
	/// The state is re-entering itself due to been loaded from storage
	/// </summary>
	protected override void DoEnteringFromStorage()
	{
		// Reloading from storage skips the offer refresh and stats that a fresh entry does.
		GetCoopChallenge();
		Log("DoEnteringFromStorage()" + "   ChallengeID = " + (challenge != null ? challenge.id : "null"));
		SVGameNotifications.PeriodicUpdate3Sec += CheckChallengeEndTime;
		SVZRuntime.ZRuntimeChanged += HandleOnZRuntimeChanged;
		CheckZRuntime();
	}

	/// <summary>
	/// The state is entered fresh from another or from no state
	/// </summary>
	protected override void DoEntering()
	{
		GetCoopChallenge();
		Log("DoEntering()" + "   ChallengeID = " + (challenge != null ? challenge.id : "null"));
		SVGameNotifications.PeriodicUpdate3Sec += CheckChallengeEndTime;
		SVZRuntime.ZRuntimeChanged += HandleOnZRuntimeChanged;
		CheckZRuntime();
		
		RefreshChallengeOffers();
		TrackEnteringStats();
	}

	/// <summary>
	/// Get if challenge exists or create a new one
	/// </summary>
	protected void GetCoopChallenge ()
	{
		challenge = _context.CurrentChallenge;
		if (challenge == null)
		{
			// Assumes CurrentChallengeData is not null; with an out-of-range index this line
			// throws.
			challenge = CoopChallengeManager.Instance.CreateNewChallenge(_context.ID, _context.CurrentChallengeData.challengeId);
		}

	}

	/// <summary>
	/// Gets the merchantId from the challenge data, and switches the merchant associated with the EventMerchant
	/// </summary>
	protected void RefreshChallengeOffers ()
	{
		if(!isContextValid("RefreshChallengeOffers"))
		{
			return;
		}

		if(_context.EventV2MerchantComponent != null && _context.CurrentChallengeTheme != null)
		{
			_context.EventV2MerchantComponent.SwitchMerchant(_context.CurrentChallengeTheme.merchantName);
		}
	}

	/// <summary>
	/// Checks if the challenge has ended, if so, triggers RewardSharedGoal
	/// </summary>
	protected void CheckChallengeEndTime()
	{
		// A null challenge also counts as ended, so the machine goes on to the reward step.
		if(challenge==null||challenge.challengeState== CoopChallenge.State.Ended)
		{
			challenge = null;
			_machine.Trigger(CoopEventV2Manager.Trigger.RewardSharedGoal);
		}
	}

	protected void HandleOnZRuntimeChanged()
	{
		CheckZRuntime();
	}

	protected void CheckZRuntime()
	{
		if(_context !=null && _context.ProtoEventV2 is ProtoCoopEventV2)
		{
			string currentChallengeZRuntime = (_context.ProtoEventV2 as ProtoCoopEventV2).currentChallengeZRuntime;
			int completedChallenges = SVZRuntime.GetOrDefault(currentChallengeZRuntime, -1);

			// The server's completed count is compared with our index. If it has moved past it,
			// this challenge is over for the alliance.
			if (completedChallenges > _context.ChallengeIndex)
			{
				_machine.Trigger(CoopEventV2Manager.Trigger.RewardSharedGoal);
			}
		}
	}

	protected override void DoExiting()
	{
		Log ("DoExiting()" + "   ChallengeID = " + (challenge != null ? challenge.id : "null"));
		if (CoopChallengeManager.Instance != null)
		{
			CoopChallengeManager.Instance.SyncNow();
		}
		TrackExitingStats();
		SVGameNotifications.PeriodicUpdate3Sec -= CheckChallengeEndTime;
		SVZRuntime.ZRuntimeChanged -= HandleOnZRuntimeChanged;
		// Closes the main event dialog so it doesn't stay open across the state change.
		var dialog = SVUIManager.Instance.GetOpenDialogByType<EventV2_GEM_MainViewModel>();

		if (dialog != null)
		{
			SVUIManager.Instance.CloseDialog(dialog.gameObject, false);
		}
	}
	
	private void TrackEnteringStats()
	{
		if(_context == null || CoopChallengeManager.Instance == null)
		{
			return;
		}
		var challenge = _context.CurrentChallenge;
		if (challenge == null)
			return;

		StatManager.Instance.TrackMilestone("event_started_" + challenge.id, "1");
	}

	private void TrackExitingStats()
	{
		// As the game ends the stats' manager may be gone first.
		if (_context == null || CoopChallengeManager.Instance == null || StatManager.Instance == null)
		{
			return;
		}
		var challenge = _context.CurrentChallenge;
		if (challenge == null)
			return;

		StatManager.Instance.TrackCount(
			"game_stats",
			"num_event_reward",
			challenge.id,//id
			challenge.CurrentPlayerScore.ToString(),  // int var_1
			challenge.CurrentCoopScore.ToString(),// int var_2
			challenge.goalScore.ToString(),// int var_3 
		1);
	}
}
