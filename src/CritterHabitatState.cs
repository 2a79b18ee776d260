/// <summary>
/// Habitat states, valued 0 to 2; Idle is 0 and therefore the default.
/// </summary>
public enum CritterHabitatState
{
	Idle = 0,
	Active,
	Done
}
