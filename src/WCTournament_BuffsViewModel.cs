/*
 * Exposes the reward reels of a weekly challenge tournament context and answers whether an item id
 * is a free spin on any of those reels. Initialize accepts only a single tournament context, and
 * only then runs the base initialization and refreshes every binding.
 */
using UnityEngine;
using System.Timers;

public class WCTournament_BuffsViewModel : ViewModelBase
{
    private WeeklyChallengeEventV2Manager.WeeklyChallengeTournamentContext _tournament;

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        if (models.Length != 1 || !(models[0] is WeeklyChallengeEventV2Manager.WeeklyChallengeTournamentContext))
            return;

        _tournament = models[0] as WeeklyChallengeEventV2Manager.WeeklyChallengeTournamentContext;
        base.Initialize(parent, models);

        NotifyAllPropertiesChanged();
    }

    /// <summary>
    /// Finds the given reel's index with ==, then returns how far the first reel whose
    /// IsItemFreeSpin(id) is true sits from it; with the reel at index 1 and the free spin on index
    /// 3 the result is 2, on index 0 it is -1. Returns 0 when the reel is absent or no reel
    /// matches, the same as a match on the given reel itself.
    /// </summary>
    public int GetRelativeFreeSpinIndex(string id, RewardReel reel)
    {
        int startIndex = -1;
        for (int i = 0; i < _tournament.Reels.Length; i++)
        {
            if (_tournament.Reels[i] == reel)
            {
                startIndex = i;
                break;
            }
        }

        if (startIndex >= 0)
        {
            for (int i = 0; i < _tournament.Reels.Length; i++)
            {
                if (startIndex >= 0 && _tournament.Reels[i].IsItemFreeSpin(id))
                    return i - startIndex;
            }
        }

        return 0;
    }

    public bool IsItemFreeSpin(string id)
    {
        for (int i = 0; i < _tournament.Reels.Length; i++)
        {
            if (_tournament.Reels[i].IsItemFreeSpin(id))
                return true;
        }

        return false;
    }

    public RewardReel[] GetReels
    {
        get
        {
            return _tournament.Reels;
        }
    }
}
