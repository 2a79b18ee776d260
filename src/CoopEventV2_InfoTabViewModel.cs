/*
 * Backs the info tab of a co-op event with a cooldown countdown. Outside cooldown the timer is 0;
 * during cooldown it counts down to the next challenge's start. Cooldown is read from the event
 * state name once per second, and zeroSecondsLeft lets the view toggle on whether any wait
 * remains.
 */
using System;
using System.Linq;
using UnityEngine;

[Unbindable]
public class CoopEventV2_InfoTabViewModel : ViewModelBase
{
	private const int REQUIRED_ARGUMENT_COUNT = 1;
	private CoopEventV2Manager.EventContext _eventContext;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		if (models.Length != REQUIRED_ARGUMENT_COUNT || !(models[0] is CoopEventV2Manager.EventContext))
		{
			LogError(string.Format("Expecting {0} arguments: [CoopEventV2Manager.EventContext]", REQUIRED_ARGUMENT_COUNT));
			return;
		}
		_eventContext = models[0] as CoopEventV2Manager.EventContext;
	}

	[Observe(ObserveFrequency.Second)]
	public long getSecondsLeft
	{
		get
			{
			// Returns 0 when not in cooldown, so zeroSecondsLeft is also true then.
			if (_eventContext == null ||  _eventContext.ProtoEventV2 as ProtoCoopEventV2 == null || !isChallengeCoolDown)
			{
				return 0;
			}
			
			var currentEvent = _eventContext.ProtoEventV2 as ProtoCoopEventV2;
			ProtoCoopChallenge[] challenges = currentEvent.challenges;
			// The next challenge is the one after ChallengeIndex; past the last challenge there is
			// nothing to wait for and the result is 0.
			int nextIndex = _eventContext.ChallengeIndex + 1;
			
			if (nextIndex < challenges.Length)
			{
				ProtoCoopChallenge nextChallenge = challenges[nextIndex];
				return Math.Max(0, nextChallenge.startTime.EvaluateOrDefault(0) - SVTime.CurrentUnix());
			}
			
			return 0;
		}
	}

	[Observe(ObserveFrequency.Second)]
	public bool zeroSecondsLeft
	{
		get
		{
			return getSecondsLeft == 0;
		}
	}

	[Observe(ObserveFrequency.Second)]
	public bool isChallengeCoolDown
	{
		get 
		{
			if (_eventContext != null)	
			{
				return EventV2Manager.Instance.GetEventStateName(_eventContext.ID) == typeof(CoopEventV2CoolDownState).Name;
			}
			return false;
		}
	}
}
