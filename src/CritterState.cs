/// <summary>
/// Critter timer states; the default value 0 is EUTimerBegan, not EUTimerNotYetBegun.
/// </summary>
public enum CritterState
{
	EUTimerBegan = 0,
	EUTimerComplete,
	EUTimerNotYetBegun,
}
