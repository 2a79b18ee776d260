/*
 * Key-value preference storage contract with typed getters and setters for int, float and string,
 * plus key checks, deletion and an explicit Save.
 */
namespace Legacy.Wellezo.Dravalin
{
    public interface IPreferenceProvider
    {
        /// <summary>
        /// Each getter takes an optional default argument, which is 0 for the numeric ones.
        /// </summary>
        int GetInt(string key, int defaultVal = 0);
        float GetFloat(string key, float defaultVal = 0);
        string GetString(string key, string defaultVal = "");

        void SetInt(string key, int val);
        void SetFloat(string key, float val);
        void SetString(string key, string val);

        bool HasKey(string key);
        void DeleteKey(string key);
        void DeleteAll();

        void Save();
    }
}
