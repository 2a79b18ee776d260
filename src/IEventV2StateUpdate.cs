/// <summary>
/// Interface for generic event state updates. Currently used for end of event bonus quests
/// </summary>
public interface IEventV2StateUpdate {
	/// <summary>
	/// A single parameterless update step for an event state.
	/// </summary>
	void Update();
}
