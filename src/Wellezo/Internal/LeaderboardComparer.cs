/*
 * Compares leaderboard player entries by their player ID alone, so two entries with the same ID
 * count as equal whatever their other fields hold.
 */
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.LeaderboardsV2Model;

namespace Wellezo.Internal
{
    class LeaderboardComparer : EqualityComparer<LeaderboardPlayerData>
    {
        public override bool Equals(LeaderboardPlayerData a, LeaderboardPlayerData b)
        {
            return a.PlayerId.Equals(b.PlayerId);
        }

        public override int GetHashCode(LeaderboardPlayerData s)
        {
            return base.GetHashCode();
        }
    }
}
