/*
 * Implements IPreferenceProvider by forwarding every call unchanged to Unity's PlayerPrefs, so
 * these values share PlayerPrefs storage with the rest of the game. The getters return the given
 * default when the key is absent.
 */
using UnityEngine;

namespace Legacy.Wellezo.Dravalin
{
    public class UnityPreferences : IPreferenceProvider
    {
        #region IPreferenceProvider implementation
        public int GetInt(string key, int defaultVal=0)
        {
            return PlayerPrefs.GetInt(key, defaultVal);
        }

        public float GetFloat(string key, float defaultVal=0.0f)
        {
            return PlayerPrefs.GetFloat(key, defaultVal);
        }

        public string GetString(string key, string defaultVal="")
        {
            return PlayerPrefs.GetString(key, defaultVal);
        }

        public void SetInt(string key, int val)
        {
            PlayerPrefs.SetInt(key, val);
        }

        public void SetFloat(string key, float val)
        {
            PlayerPrefs.SetFloat(key, val);
        }

        public void SetString(string key, string val)
        {
            PlayerPrefs.SetString(key, val);
        }

        public bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        public void DeleteKey(string key)
        {
            PlayerPrefs.DeleteKey(key);
        }

        public void DeleteAll()
        {
            PlayerPrefs.DeleteAll();
        }

        /// <summary>
        /// PlayerPrefs writes its changes to disk by itself when the application quits; Save forces
        /// that write earlier.
        /// </summary>
        public void Save()
        {
            PlayerPrefs.Save();
        }
        #endregion
    }
}
