/// <summary>
/// Delegate reporting a localization key, a progress float and optional format replacements.
/// </summary>
public delegate void LoadingScreenProgressFunc(string locKey, float progress, params object[] replacements);
