namespace System.Collections.Generic
{
	/// <summary>
	/// Counting into a dictionary of amounts: AddWith adds to the amount already under the key
	/// (from 0 when the key is missing).
	/// </summary>
	public static class DictionaryExtensions
	{
		public static void AddWith(this IDictionary<string, int> dict, string key, int amount)
		{
			int current;
			dict.TryGetValue(key, out current);
			dict[key] = current + amount;
		}

		/// <summary>
		/// Adds each amount of other to this dictionary's.
		/// </summary>
		public static void AddWith(this IDictionary<string, int> dict, IEnumerable<KeyValuePair<string, int>> other)
		{
			if (other == null)
			{
				return;
			}
			foreach (KeyValuePair<string, int> entry in other)
			{
				dict.AddWith(entry.Key, entry.Value);
			}
		}
	}
}
