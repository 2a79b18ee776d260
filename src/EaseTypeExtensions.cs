/// <summary>
/// Maps <see cref="EaseType"/> to the ZTween easing that plays it.
/// </summary>
public static class EaseTypeExtensions
{
	/// <summary>
	/// The ZTween easing for the ease type. ZTween has a single bounce, which plays both bounces.
	/// </summary>
	public static ZTween.Ease Convert(this EaseType easeType)
	{
		switch (easeType)
		{
			case EaseType.EaseOutBack:
				return ZTween.Ease.EaseOutBack;
			case EaseType.EaseInBounce:
			case EaseType.EaseOutBounce:
				return ZTween.Ease.EaseSingleBounce;
			case EaseType.Linear:
			default:
				return ZTween.Ease.Linear;
		}
	}
}
