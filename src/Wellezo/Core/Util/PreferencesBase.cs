namespace Wellezo.Core.Util
{
	/// <summary>
	/// A store of small values under string keys that lasts between runs; see
	/// <see cref="IPreferences"/>. IsChanged tells whether there are changes not yet saved.
	/// </summary>
	public abstract class PreferencesBase : IPreferences
	{
		/// <summary>
		/// Whether values were changed since the last Save.
		/// </summary>
		public abstract bool IsChanged { get; }

		public abstract int GetInt(string key, int defaultVal = 0);

		public abstract long GetLong(string key, long defaultVal = 0);

		public abstract float GetFloat(string key, float defaultVal = 0.0f);

		public abstract string GetString(string key, string defaultVal = "");

		public abstract void SetInt(string key, int val);

		public abstract void SetLong(string key, long val);

		public abstract void SetFloat(string key, float val);

		public abstract void SetString(string key, string val);

		public abstract bool HasKey(string key);

		public abstract void DeleteKey(string key);

		public abstract void DeleteAll();

		public abstract void Save();
	}
}
