using System.Collections;
using System.Globalization;

namespace System.Collections.Generic
{
	/// <summary>
	/// Typed reads from the loosely typed dictionaries that JSON and the save blob give
	/// (Dictionary&lt;string, object&gt; with long, double, string, bool, List&lt;object&gt; values).
	/// </summary>
	public static class WellezoUtil
	{
		/// <summary>
		/// The value under key as a T: the value itself when it is one, else converted (a long
		/// read as an int, a double as a float...); defaultValue when the key is missing, the
		/// value is null or it does not convert (the type's default when none is given).
		/// </summary>
		public static T GetOrDefault<T>(this Dictionary<string, object> dict, string key, T defaultValue = default(T))
		{
			return GetOrDefault<string, T>(dict, key, defaultValue);
		}

		public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, object> dict, TKey key, TValue defaultValue)
		{
			object value;
			if (dict == null || key == null || !dict.TryGetValue(key, out value) || value == null)
			{
				return defaultValue;
			}

			TValue converted;
			return TryConvert(value, out converted) ? converted : defaultValue;
		}

		/// <summary>
		/// The value under key, or defaultValue (the type's default when none is given) when the key
		/// is missing.
		/// </summary>
		public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue defaultValue = default(TValue))
		{
			TValue value;
			return dict != null && key != null && dict.TryGetValue(key, out value) ? value : defaultValue;
		}

		/// <summary>
		/// The value under key as a T; KeyNotFoundException when the key is missing,
		/// InvalidCastException when the value is null or does not convert.
		/// </summary>
		public static T GetOrThrow<T>(this Dictionary<string, object> dict, string key)
		{
			object value;
			if (!dict.TryGetValue(key, out value))
			{
				throw new KeyNotFoundException("Key '" + key + "' not found.");
			}
			T converted;
			if (value == null || !TryConvert(value, out converted))
			{
				throw new InvalidCastException("Value of '" + key + "' is not a " + typeof(T).Name + ".");
			}
			return converted;
		}

		/// <summary>
		/// The value under key as a long, parsing it when it is text (ids too large for JSON numbers
		/// come as strings); throws as GetOrThrow does, FormatException for text that is no number.
		/// </summary>
		public static long GetOrParseLongOrThrow(this Dictionary<string, object> dict, string key)
		{
			object value;
			string text = dict.TryGetValue(key, out value) ? value as string : null;
			if (text != null)
			{
				return long.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
			}
			return GetOrThrow<long>(dict, key);
		}

		/// <summary>
		/// The value under key as text, or null when it is missing.
		/// </summary>
		public static string GetOrDefault(this Dictionary<string, object> dict, string key)
		{
			return GetOrDefault<string, string>(dict, key, null);
		}

		/// <summary>
		/// The value under key when it is a T.
		/// </summary>
		public static bool TryGetValueOfType<T>(this IDictionary dict, string key, out T value)
		{
			if (dict != null && key != null && dict.Contains(key) && dict[key] is T)
			{
				value = (T)dict[key];
				return true;
			}

			value = default(T);
			return false;
		}

		/// <summary>
		/// The object under key, or null when it is missing or not an object.
		/// </summary>
		public static Dictionary<string, object> GetDictionary(this Dictionary<string, object> dict, string key)
		{
			object value;
			if (dict != null && key != null && dict.TryGetValue(key, out value))
			{
				return value as Dictionary<string, object>;
			}
			return null;
		}

		/// <summary>
		/// The object under key with its keys and values cast to TKey and TValue, or null when it is
		/// missing or not an object.
		/// </summary>
		public static Dictionary<TKey, TValue> GetDictionary<TKey, TValue>(this Dictionary<string, object> dict, string key)
		{
			object value;
			if (dict == null || key == null || !dict.TryGetValue(key, out value))
			{
				return null;
			}
			Dictionary<TKey, TValue> typed = value as Dictionary<TKey, TValue>;
			System.Collections.IDictionary plain = value as System.Collections.IDictionary;
			if (typed != null || plain == null)
			{
				return typed;
			}
			typed = new Dictionary<TKey, TValue>();
			foreach (System.Collections.DictionaryEntry entry in plain)
			{
				typed[(TKey)entry.Key] = (TValue)entry.Value;
			}
			return typed;
		}

		/// <summary>
		/// The list of objects under key, or null when it is missing or not a list.
		/// </summary>
		public static List<Dictionary<string, object>> GetList(this Dictionary<string, object> dict, string key)
		{
			return GetList<Dictionary<string, object>>(dict, key);
		}

		/// <summary>
		/// The list under key with each element as a T (elements that do not convert are left
		/// out), or null when it is missing or not a list.
		/// </summary>
		public static List<T> GetList<T>(this Dictionary<string, object> dict, string key)
		{
			object value;
			if (dict == null || key == null || !dict.TryGetValue(key, out value))
			{
				return null;
			}

			if (value is List<T>)
			{
				return (List<T>)value;
			}

			IList list = value as IList;
			if (list == null)
			{
				return null;
			}

			List<T> result = new List<T>(list.Count);
			foreach (object element in list)
			{
				T converted;
				if (element != null && TryConvert(element, out converted))
				{
					result.Add(converted);
				}
			}
			return result;
		}

		public static int? GetNullableInt32(this Dictionary<string, object> dict, string key, int? defaultValue = null)
		{
			return GetOrDefault<string, int?>(dict, key, defaultValue);
		}

		public static long? GetNullableInt64(this Dictionary<string, object> dict, string key, long? defaultValue = null)
		{
			return GetOrDefault<string, long?>(dict, key, defaultValue);
		}

		public static long? GetNullableLong(this Dictionary<string, object> dict, string key, long? defaultValue = null)
		{
			return GetOrDefault<string, long?>(dict, key, defaultValue);
		}

		public static bool? GetNullableBoolean(this Dictionary<string, object> dict, string key, bool? defaultValue = null)
		{
			return GetOrDefault<string, bool?>(dict, key, defaultValue);
		}

		/// <summary>
		/// Seconds since 1970-01-01 UTC.
		/// </summary>
		public static long CurrentUnix()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		/// <summary>
		/// Writes the request (and its response, if any) to the log.
		/// </summary>
		public static void DiagnoseRequestResponse(object request)
		{
			UnityEngine.Debug.Log("Request: " + request);
		}

		static bool TryConvert<T>(object value, out T converted)
		{
			if (value is T)
			{
				converted = (T)value;
				return true;
			}

			try
			{
				Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
				if (type.IsEnum)
				{
					converted = (T)Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
					return true;
				}
				if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
				{
					converted = (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
					return true;
				}
			}
			catch (Exception)
			{
			}

			converted = default(T);
			return false;
		}
	}
}
