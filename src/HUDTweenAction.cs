/// <summary>
/// Two HUD tween actions: Tween is 0 and Reset is 1.
/// </summary>
public enum HUDTweenAction
{
	Tween,
	Reset
}
