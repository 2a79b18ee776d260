namespace Wellezo.Core.Util
{
	/// <summary>
	/// IPreferences is a minimal API that mirrors a basic PlayerPrefs api.
	/// It provides just the minimal needed methods to simulate the classic Unity3d API that we have used in the past.
	///  
	/// The default keys are:
	/// * auth_token = string (UID generated locally)
	/// * device_id_conversion_hash = boolean (defaults to false, used to determine if we've updated the device ID to a hash)
	/// * user_id = long (the server-given UID)
	/// * user_name = string (user name is the player name synchronized from the server for the first time, and is only used for login)
	/// * facebook_user_id = long (defaults to null, is used to determine if the user is logged into the wellezo platform)
	/// * twitter_user_id = long (defaults to null, is used to determine if the user is logged into the wellezo platform)
	/// * acquisition_type = int (server-given acquisition type, also known as SNID). Values are AcquisitionType enum literals
	///  
	/// </summary>
	public interface IPreferences
	{
		/// <summary>
		/// Gets an Int value from the preferences
		/// </summary>
		/// <returns>The int value</returns>
		/// <param name="key">the preference's key</param>
		/// <param name="defaultVal">the preference's default value</param>
		int GetInt (string key, int defaultVal = 0);

		/// <summary>
		/// Gets a Long value from the preferences
		/// </summary>
		/// <returns>The long value</returns>
		/// <param name="key">the preference's key</param>
		/// <param name="defaultVal">the preference's default value</param>
		long GetLong (string key, long defaultVal = 0);

		/// <summary>
		/// Gets a Float value from the preferences
		/// </summary>
		/// <returns>The float value</returns>
		/// <param name="key">the preference's key</param>
		/// <param name="defaultVal">the preference's default value</param>
		float GetFloat (string key, float defaultVal = 0.0f);

		/// <summary>
		/// Gets a String value from the preferences
		/// </summary>
		/// <returns>The string value</returns>
		/// <param name="key">the preference's key</param>
		/// <param name="defaultVal">the preference's default value</param>
		string GetString (string key, string defaultVal = "");

		/// <summary>
		/// Sets a Int value into the preferences
		/// </summary>
		/// <param name="key">the preference's key</param>
		/// <param name="val">the int value</param>
		void SetInt (string key, int val);

		/// <summary>
		/// Sets a Long value into the preferences
		/// </summary>
		/// <param name="key">the preference's key</param>
		/// <param name="val">the long value</param>
		void SetLong (string key, long val);

		/// <summary>
		/// Sets a Float value into the preferences
		/// </summary>
		/// <param name="key">the preference's key</param>
		/// <param name="val">the float value</param>
		void SetFloat (string key, float val);

		/// <summary>
		/// Sets a String value into the preferences
		/// </summary>
		/// <param name="key">the preference's key</param>
		/// <param name="val">the int value</param>
		void SetString (string key, string val);

		/// <summary>
		/// Checks if a value is assigned to the provided key
		/// </summary>
		/// <returns>True if assigned</returns>
		/// <param name="key">Key.</param>
		bool HasKey (string key);

		/// <summary>
		/// Deletes the preference value by it's key
		/// </summary>
		/// <param name="key">the preference's key</param>
		void DeleteKey (string key);


		/// <summary>
		/// Deletes all preferences stored.
		/// </summary>
		void DeleteAll ();

		/// <summary>
		/// Save this instance's preferences.
		/// </summary>
		void Save ();
	}
}
