/// <summary>
/// Crafting job states, valued 0 to 2; Idle is 0 and therefore the default.
/// </summary>
public enum CraftingJobState
{
	Idle = 0,
	Working,
	Done
}
