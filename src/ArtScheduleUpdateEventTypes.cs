/// <summary>
/// The kinds of update an art schedule raises; the game data stores them as numbers.
/// </summary>
public enum ArtScheduleUpdateEventTypes
{
}
