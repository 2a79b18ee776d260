/*
 * Implements PreferencesBase over Unity PlayerPrefs and tracks whether anything was written since
 * the last Save. Every setter and delete sets the flag, and Save clears it.
 */
using System;
using UnityEngine;
using Wellezo.Core.Util;

namespace Wellezo.Core.UnityUtil
{
	public class UnityPreferences : PreferencesBase
	{
		/// <summary>
		/// True after any set or delete that has not yet been followed by Save.
		/// </summary>
		private bool mIsChanged = false;
		
		public override bool IsChanged { get { return mIsChanged; } }
		
		public override int GetInt (string key, int defaultVal = 0)
		{
			return PlayerPrefs.GetInt (key, defaultVal);
		}

		/// <summary>
		/// Longs are stored as decimal strings because PlayerPrefs has no long type. A stored value
		/// that does not parse, for example "abc", gives defaultVal.
		/// </summary>
		public override long GetLong (string key, long defaultVal = 0L)
		{
			try
			{
				return long.Parse(PlayerPrefs.GetString(key, defaultVal.ToString()));
			}
			catch(FormatException)
			{
				return defaultVal;
			}
		}
		
		public override float GetFloat (string key, float defaultVal = 0f)
		{
			return PlayerPrefs.GetFloat (key, defaultVal);
		}

		public override string GetString (string key, string defaultVal = "")
		{
			return PlayerPrefs.GetString (key, defaultVal);
		}

		public override void SetInt (string key, int val)
		{
			PlayerPrefs.SetInt (key, val);
			mIsChanged = true;
		}

		public override void SetFloat (string key, float val)
		{
			PlayerPrefs.SetFloat (key, val);
			mIsChanged = true;
		}

		/// <summary>
		/// Written as text so that GetLong can read it back; for example, 5000000000 is saved as
		/// the string "5000000000".
		/// </summary>
		public override void SetLong (string key, long val)
		{
			PlayerPrefs.SetString (key, val.ToString());
			mIsChanged = true;
		}

		public override void SetString (string key, string val)
		{
			PlayerPrefs.SetString (key, val);
			mIsChanged = true;
		}

		public override bool HasKey (string key)
		{
			return PlayerPrefs.HasKey (key);
		}

		public override void DeleteKey (string key)
		{
			PlayerPrefs.DeleteKey (key);
			mIsChanged = true;
		}

		public override void DeleteAll ()
		{
			PlayerPrefs.DeleteAll ();
			mIsChanged = true;
		}

		public override void Save ()
		{
			PlayerPrefs.Save ();
            mIsChanged = false;
		}
	}
}
