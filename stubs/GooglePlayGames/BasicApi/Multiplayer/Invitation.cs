// Stands in for Invitation of the Google Play Games plugin for Unity (only named in InvitationReceivedDelegate).
namespace GooglePlayGames.BasicApi.Multiplayer
{
	/// <summary>
	/// An invitation to a multiplayer match.
	/// </summary>
	public class Invitation
	{
	}
}
