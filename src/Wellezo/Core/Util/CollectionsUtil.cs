using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Wellezo.Core.Util
{
	/// <summary>
	/// Typed reads from a string-keyed dictionary such as a parsed JSON object. The plain getters
	/// return a default when the key is missing, null or of another type; the ...OrThrow getters
	/// throw instead (KeyNotFoundException for a missing key, InvalidCastException for a value of
	/// the wrong type).
	/// </summary>
	public static class CollectionsUtil
	{
		public static object GetObject(this IDictionary<string, object> dict, string key, object defaultValue = null)
		{
			object value;
			if (dict == null || key == null || !dict.TryGetValue(key, out value) || value == null)
			{
				return defaultValue;
			}
			return value;
		}

		public static string GetString(this IDictionary<string, object> dict, string key, string defaultValue = null)
		{
			object value = GetObject(dict, key);
			if (value == null)
			{
				return defaultValue;
			}
			if (value is string)
			{
				return (string)value;
			}
			if (value is IConvertible)
			{
				return Convert.ToString(value, CultureInfo.InvariantCulture);
			}
			return defaultValue;
		}

		public static string GetStringOrThrow(this IDictionary<string, object> dict, string key)
		{
			object value = GetOrThrow(dict, key);
			if (value is string)
			{
				return (string)value;
			}
			throw new InvalidCastException("Value of '" + key + "' is not a string.");
		}

		public static int GetInt(this IDictionary<string, object> dict, string key, int defaultValue = 0)
		{
			object value = GetObject(dict, key);
			int result;
			return TryConvert(value, out result) ? result : defaultValue;
		}

		public static int GetIntOrThrow(this IDictionary<string, object> dict, string key)
		{
			object value = GetOrThrow(dict, key);
			int result;
			if (TryConvert(value, out result))
			{
				return result;
			}
			throw new InvalidCastException("Value of '" + key + "' is not an int.");
		}

		public static long GetLong(this IDictionary<string, object> dict, string key, long defaultValue = 0)
		{
			object value = GetObject(dict, key);
			long result;
			return TryConvert(value, out result) ? result : defaultValue;
		}

		public static long GetLongOrThrow(this IDictionary<string, object> dict, string key)
		{
			object value = GetOrThrow(dict, key);
			long result;
			if (TryConvert(value, out result))
			{
				return result;
			}
			throw new InvalidCastException("Value of '" + key + "' is not a long.");
		}

		public static bool GetBool(this IDictionary<string, object> dict, string key, bool defaultValue = false)
		{
			object value = GetObject(dict, key);
			if (value is bool)
			{
				return (bool)value;
			}
			bool parsed;
			if (value is string && bool.TryParse((string)value, out parsed))
			{
				return parsed;
			}
			return defaultValue;
		}

		public static Dictionary<string, object> GetDictionary(this IDictionary<string, object> dict, string key, Dictionary<string, object> defaultValue = null)
		{
			return GetObject(dict, key) as Dictionary<string, object> ?? defaultValue;
		}

		public static Dictionary<string, object> GetDictionaryOrDefault(this IDictionary<string, object> dict, string key)
		{
			return GetDictionary(dict, key, null);
		}

		/// <summary>
		/// The dictionary under the key with each value cast to T; null if the key is missing, the
		/// value is not a dictionary or one of its values is not a T.
		/// </summary>
		public static Dictionary<string, T> GetDictionaryOrDefault<T>(this IDictionary<string, object> dict, string key)
		{
			var source = GetObject(dict, key) as IDictionary<string, object>;
			if (source == null)
			{
				return null;
			}
			var result = new Dictionary<string, T>(source.Count);
			foreach (var pair in source)
			{
				if (pair.Value is T || pair.Value == null)
				{
					result[pair.Key] = (T)pair.Value;
				}
				else
				{
					return null;
				}
			}
			return result;
		}

		public static Dictionary<string, object> GetDictionaryOrThrow(this IDictionary<string, object> dict, string key)
		{
			object value = GetOrThrow(dict, key);
			var result = value as Dictionary<string, object>;
			if (result == null)
			{
				throw new InvalidCastException("Value of '" + key + "' is not an object.");
			}
			return result;
		}

		/// <summary>
		/// The list under the key with each element cast to T; the default if the key is missing,
		/// the value is not a list or one of its elements is not a T.
		/// </summary>
		public static List<T> GetList<T>(this IDictionary<string, object> dict, string key, List<T> defaultValue = null)
		{
			List<T> result;
			return TryGetList(GetObject(dict, key), out result) ? result : defaultValue;
		}

		public static List<object> GetListOrDefault(this IDictionary<string, object> dict, string key)
		{
			return GetList<object>(dict, key, null);
		}

		public static List<T> GetListOrDefault<T>(this IDictionary<string, object> dict, string key)
		{
			return GetList<T>(dict, key, null);
		}

		public static List<T> GetListOrThrow<T>(this IDictionary<string, object> dict, string key)
		{
			object value = GetOrThrow(dict, key);
			List<T> result;
			if (TryGetList(value, out result))
			{
				return result;
			}
			throw new InvalidCastException("Value of '" + key + "' is not a list of " + typeof(T).Name + ".");
		}

		public static decimal GetDecimal(this IDictionary<string, object> dict, string key, decimal defaultValue = 0m)
		{
			object value = GetObject(dict, key);
			decimal result;
			if (value is string)
			{
				return decimal.TryParse((string)value, NumberStyles.Number, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
			}
			if (value is IConvertible && !(value is bool))
			{
				try
				{
					return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
				}
				catch (Exception)
				{
					return defaultValue;
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// The whole number under the key; null if the key is missing or the value is not one.
		/// </summary>
		public static long? GetNullableLong(this IDictionary<string, object> dict, string key)
		{
			long result;
			return TryConvert(GetObject(dict, key), out result) ? result : (long?)null;
		}

		/// <summary>
		/// Calls the action with each entry whose value is (or converts to) a TValue; other entries,
		/// and a null dictionary, are skipped.
		/// </summary>
		public static void SafeForEach<TValue>(this IDictionary<string, object> dict, Action<string, TValue> action)
		{
			if (dict == null)
			{
				return;
			}
			foreach (var pair in new List<KeyValuePair<string, object>>(dict))
			{
				TValue value;
				if (TryCast(pair.Value, out value))
				{
					action(pair.Key, value);
				}
			}
		}

		/// <summary>
		/// Calls the action with each element that is a T; other elements, and a null collection,
		/// are skipped.
		/// </summary>
		public static void SafeForEach<T>(this IEnumerable collection, Action<T> action)
		{
			if (collection == null)
			{
				return;
			}
			foreach (object item in new List<object>(collection.Cast<object>()))
			{
				if (item is T)
				{
					action((T)item);
				}
			}
		}

		/// <summary>
		/// The elements as text, e.g. "[a, b, c]"; "null" for a null collection.
		/// </summary>
		public static string GetCollectionAsString(this IEnumerable collection)
		{
			if (collection == null)
			{
				return "null";
			}
			var parts = new List<string>();
			foreach (object item in collection)
			{
				parts.Add(item == null ? "null" : Convert.ToString(item, CultureInfo.InvariantCulture));
			}
			return "[" + string.Join(", ", parts.ToArray()) + "]";
		}

		/// <summary>
		/// How many elements the sequence has.
		/// </summary>
		public static int CountElements<T>(this IEnumerable<T> collection)
		{
			return collection.Count();
		}

		/// <summary>
		/// count elements from index on, as a list.
		/// </summary>
		public static List<T> GetRange<T>(this IEnumerable<T> collection, int index, int count)
		{
			return collection.Skip(index).Take(count).ToList();
		}

		private static bool TryCast<T>(object value, out T result)
		{
			result = default(T);
			if (value is T)
			{
				result = (T)value;
				return true;
			}
			if (value is IConvertible && !(value is bool) && typeof(IConvertible).IsAssignableFrom(typeof(T)))
			{
				try
				{
					result = (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
					return true;
				}
				catch (Exception)
				{
					return false;
				}
			}
			return false;
		}

		private static object GetOrThrow(IDictionary<string, object> dict, string key)
		{
			object value;
			if (dict == null)
			{
				throw new ArgumentNullException("dict");
			}
			if (!dict.TryGetValue(key, out value))
			{
				throw new KeyNotFoundException("Key '" + key + "' not found.");
			}
			if (value == null)
			{
				throw new InvalidCastException("Value of '" + key + "' is null.");
			}
			return value;
		}

		private static bool TryGetList<T>(object value, out List<T> result)
		{
			result = null;
			var already = value as List<T>;
			if (already != null)
			{
				result = already;
				return true;
			}
			var source = value as IList;
			if (source == null)
			{
				return false;
			}
			var list = new List<T>(source.Count);
			foreach (object item in source)
			{
				if (item is T || item == null)
				{
					list.Add((T)item);
				}
				else
				{
					return false;
				}
			}
			result = list;
			return true;
		}

		private static bool TryConvert(object value, out int result)
		{
			long asLong;
			if (TryConvert(value, out asLong) && asLong >= int.MinValue && asLong <= int.MaxValue)
			{
				result = (int)asLong;
				return true;
			}
			result = 0;
			return false;
		}

		private static bool TryConvert(object value, out long result)
		{
			result = 0;
			if (value == null || value is bool)
			{
				return false;
			}
			if (value is string)
			{
				return long.TryParse((string)value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
			}
			if (value is IConvertible)
			{
				try
				{
					result = Convert.ToInt64(value, CultureInfo.InvariantCulture);
					return true;
				}
				catch (Exception)
				{
					return false;
				}
			}
			return false;
		}
	}
}
