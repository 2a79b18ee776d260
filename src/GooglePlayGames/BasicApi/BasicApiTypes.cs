/*
 * Shared Play Games request options: where data is read from, leaderboard filters and the delegate
 * for incoming invitations.
 */
using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadCacheOrNetwork = 0,
        ReadNetworkOnly = 1,
    }

    public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);

    public enum LeaderboardCollection
    {
        /// <summary>
        /// Every leaderboard enum here starts at 1, so a default zero value matches no member.
        /// </summary>
        Public = 1,
        Social = 2,
    }

    public enum LeaderboardStart
    {
        TopScores = 1,
        PlayerCentered = 2,
    }

    public enum LeaderboardTimeSpan
    {
        Daily = 1,
        Weekly = 2,
        AllTime = 3,
    }
}
