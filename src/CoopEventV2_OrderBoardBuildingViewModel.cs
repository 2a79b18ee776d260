/*
 * Supplies the theme id for the co-op order board building, re-read every second. It yields the
 * current challenge theme id only while the event manager is in the challenge-active state, and an
 * empty string otherwise. It logs an error for a wrong context type, a missing manager or a
 * missing theme.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

[Unbindable]
public class CoopEventV2_OrderBoardBuildingViewModel : EventV2BuildingViewModel
{
	[Observe(ObserveFrequency.Second)]
	public string getThemeId
	{
		get
		{
			CoopEventV2Manager.EventContext eventContext = _eventContext as CoopEventV2Manager.EventContext;
			if(eventContext == null)
			{
				LogError("Context is not CoopEventV2Manager.EventContext");
				return string.Empty;
			}

			if(_eventContext.manager == null)
			{
				LogError("Manager not set");
				return string.Empty;
			}

			// Outside the active challenge state an empty id is returned without logging.
			if (!(_eventContext.manager.GetState() is CoopEventV2ChallengeActiveState))
			{
				return string.Empty;
			}

			ProtoCoopChallengeTheme challengeTheme = eventContext.CurrentChallengeTheme;
			if (challengeTheme == null)
			{
				LogError("No current theme is set");
				return string.Empty;
			}

			return challengeTheme.themeId;
		}
	}
}
