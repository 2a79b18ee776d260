// Stands in for SavedGameMetadataUpdate of the Google Play Games plugin for Unity (only named in ISavedGameClient).
namespace GooglePlayGames.BasicApi.SavedGame
{
	/// <summary>
	/// Changes to a saved game's metadata, committed with its bytes.
	/// </summary>
	public struct SavedGameMetadataUpdate
	{
	}
}
