/// <summary>
/// Waits between challenges and watches the server's count of completed challenges, read from the
/// runtime value the proto names. The check runs on entry and again whenever runtime values change.
/// When the context's ChallengeIndex has reached the last challenge, or every challenge is counted
/// complete, it fires RewardEvent to enter the end sequence. Otherwise, a server count ahead of the
/// index moves the index up. StartSharedGoal then fires, but only while the new challenge's start
/// time plus duration is still in the future.
/// </summary>
public class CoopEventV2CoolDownState : EventV2State<CoopEventV2Manager.Trigger, CoopEventV2Manager.EventContext>
{
	/// <summary>
	/// Guards both the subscription on entry and the unsubscription on exit, so the two stay
	/// paired.
	/// </summary>
	bool syncServerIndex = true;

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

	protected override void DoEnteringFromStorage()
	{
		Log("DoEnteringFromStorage()");

		if (syncServerIndex)
		{
			SVZRuntime.ZRuntimeChanged += OnZRuntimeChanged;
			FindChallengeIndex();
		}
	}

	protected override void DoEntering()
	{
		Log("DoEntering()");
		
		if (syncServerIndex)
		{
			SVZRuntime.ZRuntimeChanged += OnZRuntimeChanged;
			FindChallengeIndex();
		}
	}

	protected override void DoExiting()
	{
		Log("DoExiting()");
		
		if (syncServerIndex)
		{
			SVZRuntime.ZRuntimeChanged -= OnZRuntimeChanged;
		}
	}

	private void FindChallengeIndex()
	{
		ProtoCoopEventV2 proto = _context.ProtoEventV2 as ProtoCoopEventV2;
		if (proto == null ||  proto.challenges == null)
		{
			return;
		}

		int completedChallenges = SVZRuntime.GetOrDefault(proto.currentChallengeZRuntime, -1);

		// Example with 3 challenges: ChallengeIndex 2 meets 2 >= 2 and ends the event, and a
		// completed count of 3 ends it even if the index lags.
		if (_context.ChallengeIndex >= proto.challenges.Length-1 || completedChallenges >= proto.challenges.Length)
		{
			_machine.Trigger(CoopEventV2Manager.Trigger.RewardEvent);
		}
		else
		{
			int challenge = SVZRuntime.GetOrDefault(proto.currentChallengeZRuntime, -1);

			if (_context.ChallengeIndex < challenge)
			{
				// The index is advanced even when the window has passed, so a later change will
				// not start the same challenge again.
				_context.ChallengeIndex = challenge;
				//start next challenge
				if (_context.CurrentChallengeData != null)
				{
					long startTime = _context.CurrentChallengeData.startTime.EvaluateOrDefault(0);
					long duration = _context.CurrentChallengeData.duration.EvaluateOrDefault(0);

					// A missing start time or duration counts as 0, so the window check then
					// compares against the other value alone.
					if (SVTime.CurrentUnix() < (startTime + duration))
					{
						_machine.Trigger(CoopEventV2Manager.Trigger.StartSharedGoal);
					}
				}
			}

		}
	}

	private void OnZRuntimeChanged()
	{
		FindChallengeIndex();
	}
}
