/// <summary>
/// Comptibility interface for items that want to use a singleton to reduce the
/// cost of UnityEngine in a given frame. 
/// It can take up lots of time and all updates should be aggregated so we
/// only have one place to optimize.
/// </summary>
public interface ICustomUpdate
{
	/// <summary>
	/// Takes the place of Unity's Update for implementers that use the shared updater.
	/// </summary>
	void CustomUpdate();
	void RegisterForUpdate();
	void UnregisterForUpdate();
}
