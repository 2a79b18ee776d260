/// <summary>
/// Tool interaction delegate to have a client application behavior to tool interactions (craft / trigger).
/// </summary>
public interface IToolInteractDelegate
{
	/// <summary>
	/// Called when a trigger interaction is performed.
	/// </summary>
	/// <returns><c>true</c>, if the client consumed the interaction and won't take-over the default placement handling, <c>false</c> otherwise.</returns>
	bool OnInteract(string tool);
}
