/// <summary>
/// Each resource overflow action supported when resource limits are reached
/// </summary>
public enum BoostResourceOverflowActions
{
	/// <summary>
	/// WaterAll is pinned to 0, the default for an unset action.
	/// </summary>
	WaterAll = 0,
}
