/// <summary>
/// The easing of an interface tween as set on a dialog or HUD element; Convert() gives the
/// ZTween easing that plays it.
/// </summary>
public enum EaseType
{
	Linear,
	EaseOutBack,
	EaseInBounce,
	EaseOutBounce
}
