/// <summary>
/// Mill stage states, valued 0 to 2; Idle is 0 and therefore the default.
/// </summary>
public enum MillStageState
{
	Idle = 0,
	Active,
	Done
}
