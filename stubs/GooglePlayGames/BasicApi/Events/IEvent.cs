// Stands in for IEvent of the Google Play Games plugin for Unity (only named in the events client's signatures).
namespace GooglePlayGames.BasicApi.Events
{
	/// <summary>
	/// A Play Games event and its count.
	/// </summary>
	public interface IEvent
	{
	}
}
