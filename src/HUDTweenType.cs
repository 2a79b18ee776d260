/// <summary>
/// HUD tween variants, valued 0 to 3, with lowercase names as declared.
/// </summary>
public enum HUDTweenType
{
	disperse,
	right,
	left,
	disperseKeepCurrencies
}
