/// <summary>
/// Allows binders to opt out of portions of the bind process.
/// </summary>
public interface IAsynchronousBinder
{
	/// <summary>
	/// Returning false reports the bind as still pending.
	/// </summary>
	bool IsBindComplete();
}
