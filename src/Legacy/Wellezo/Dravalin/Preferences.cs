/*
 * Routes every stored-setting call to one provider, which Initialize replaces. Until a provider is
 * given, the first call creates a UnityPreferences provider.
 */
namespace Legacy.Wellezo.Dravalin
{
	/// <summary>
	/// The SDK's stored settings, kept by the provider that DRAVALIN.SetUp hands to Initialize
	/// (UnityPreferences: the player prefs).
	/// </summary>
	public static class Preferences
	{
		static IPreferenceProvider _provider;

		static IPreferenceProvider Provider
		{
			get
			{
				// This also covers Initialize(null): the next call falls back to a new
				// UnityPreferences.
				if (_provider == null)
				{
					_provider = new UnityPreferences();
				}
				return _provider;
			}
		}

		public static void Initialize(IPreferenceProvider provider)
		{
			// Calls made earlier went to the previous provider; only later calls reach this one.
			_provider = provider;
		}

		public static int GetInt(string key, int defaultVal = 0)
		{
			return Provider.GetInt(key, defaultVal);
		}

		public static string GetString(string key, string defaultVal = "")
		{
			return Provider.GetString(key, defaultVal);
		}

		public static void SetInt(string key, int val)
		{
			Provider.SetInt(key, val);
		}

		public static void SetString(string key, string val)
		{
			Provider.SetString(key, val);
		}

		public static bool HasKey(string key)
		{
			return Provider.HasKey(key);
		}

		public static void DeleteKey(string key)
		{
			Provider.DeleteKey(key);
		}

		public static void Save()
		{
			Provider.Save();
		}
	}
}
