/// <summary>
/// Comptibility interface for items that want to use a singleton to reduce the cost of UnityEngine in a given frame.
/// </summary>
public interface ICustomLateUpdate
{
	/// <summary>
	/// The late-update counterpart of ICustomUpdate, with its own register and unregister pair.
	/// </summary>
	void CustomLateUpdate();
	void RegisterForLateUpdate();
	void UnregisterForLateUpdate();
}
