/// <summary>
/// Listener for an entity to know whenever a placementMode is toggled on or off
/// </summary>
public interface IEntityPlacementListener
{
	/// <summary>
	/// Called when an entity is selected for placement
	/// </summary>
	void OnSelect();
	/// <summary>
	/// Called when an entity is de-selected for placement
	/// </summary>
	void OnDeselect();
}
