using UnityEngine;

/// <summary>
/// Screen facts for the interface (density, physical size, tablet or phone) and the rendering
/// resolution: a ratio of the screen's own resolution that slow devices lower.
/// </summary>
public static class SVUIHelper
{
	/// <summary>
	/// The density assumed when the screen does not report one.
	/// </summary>
	const float kDefaultDPI = 160f;

	/// <summary>
	/// Screens of this diagonal or more (inches) are tablets.
	/// </summary>
	const float kTabletDiagonalInches = 6.5f;

	static int _nativeWidth;
	static int _nativeHeight;
	static float _currentRatio = 1f;

	/// <summary>
	/// The rendering resolution as a ratio of the screen's own.
	/// </summary>
	public static float CurrentRatio
	{
		get { return _currentRatio; }
	}

	/// <summary>
	/// The screen's dots per inch.
	/// </summary>
	public static float DPI
	{
		get { return Screen.dpi > 0f ? Screen.dpi : kDefaultDPI; }
	}

	/// <summary>
	/// The screen's width and height in inches.
	/// </summary>
	public static Vector2 PhysicalScreenSize
	{
		get
		{
			RememberNativeResolution();
			return new Vector2(_nativeWidth / DPI, _nativeHeight / DPI);
		}
	}

	public static bool IsTablet
	{
		get { return PhysicalScreenSize.magnitude >= kTabletDiagonalInches; }
	}

	static void RememberNativeResolution()
	{
		if (_nativeWidth == 0)
		{
			_nativeWidth = Screen.width;
			_nativeHeight = Screen.height;
		}
	}

	/// <summary>
	/// Renders at the given ratio (0 to 1) of the screen's own resolution.
	/// </summary>
	public static void SetResolutionRatio(float ratio)
	{
		RememberNativeResolution();
		_currentRatio = Mathf.Clamp(ratio, 0.1f, 1f);
		Screen.SetResolution(Mathf.RoundToInt(_nativeWidth * _currentRatio), Mathf.RoundToInt(_nativeHeight * _currentRatio), true);
	}

	/// <summary>
	/// Scripts with dense glyphs (Chinese, Japanese, Korean) are unreadable at a lowered
	/// resolution, so those locales render at the screen's own.
	/// </summary>
	public static void SetOptimalResolutionForLocale(string locale)
	{
		if (string.IsNullOrEmpty(locale))
		{
			return;
		}
		if (locale.StartsWith("zh") || locale.StartsWith("ja") || locale.StartsWith("ko"))
		{
			SetResolutionRatio(1f);
		}
	}
}
