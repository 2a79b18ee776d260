// Stands in for TurnBasedMatch of the Google Play Games plugin for Unity (only named in MatchDelegate).
namespace GooglePlayGames.BasicApi.Multiplayer
{
	/// <summary>
	/// A turn-based multiplayer match.
	/// </summary>
	public class TurnBasedMatch
	{
	}
}
