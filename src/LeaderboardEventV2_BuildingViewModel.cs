using System;
using UnityEngine;


/// <summary>
/// view model for aa Leaderboard event building.
/// </summary>
[Unbindable]
public class LeaderboardEventV2_BuildingViewModel: EventV2BuildingViewModel
{
	
	/// <summary>
	/// - Stage name of the stage that the user is participating in
	///		Returns an empty string when there is no leaderboard event context,
	///		and "NA" when there is no current stage.
	/// - observed every second
	/// </summary>
	[Observe(ObserveFrequency.Second)]
	public string getStageName
	{
		get
		{
			var leaderboardEventContext = _eventContext as LeaderboardEventV2Manager.EventContext;
			if (leaderboardEventContext == null)
			{
				LogError("Leaderboard event v2 context is null");
				return String.Empty;
			}

            var curStage = leaderboardEventContext.CurrentStageData;
            if (curStage != null)
            {
                return curStage.id;
            }
            return "NA";
		}

	}

	/// <summary>
	/// True while this user's event is active but no leaderboard stage index has been assigned yet
	/// (a negative index).
	/// </summary>
	[Observe(ObserveFrequency.Second)]
	public bool isStageCooldownBeforeStart
	{
		get
		{
			var leaderboardEventContext = _eventContext as LeaderboardEventV2Manager.EventContext;
			if (leaderboardEventContext == null)
			{
				LogError("Leaderboard event v2 context is null");
				return false;
			}

			return EventV2Manager.IsEventActiveForMeStatic(leaderboardEventContext.ID) && 
                   LeaderboardEventV2Manager.getEventV2LeaderboardStageIndex(leaderboardEventContext.ID) < 0;
		}
	}
}
