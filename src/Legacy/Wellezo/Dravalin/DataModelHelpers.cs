using System;
using System.Collections.Generic;

namespace Legacy.Wellezo.Dravalin
{
	/// <summary>
	/// Builds data models (ILoadJson) from parsed JSON.
	/// </summary>
	public static class DataModelHelpers
	{
		/// <summary>
		/// A new T loaded from json; the default (null) when json is null or T rejects it.
		/// </summary>
		public static bool LoadJsonOrDefault<T>(object json, out T model) where T : ILoadJson, new()
		{
			model = default(T);
			if (json == null)
			{
				return false;
			}

			T loaded = new T();
			if (!loaded.LoadJson(json))
			{
				return false;
			}

			model = loaded;
			return true;
		}

		/// <summary>
		/// One T per element that loads; null when list is null.
		/// </summary>
		public static List<T> ListFromJsonOrDefault<T>(List<object> list) where T : ILoadJson, new()
		{
			if (list == null)
			{
				return null;
			}

			List<T> models = new List<T>(list.Count);
			foreach (object element in list)
			{
				T model;
				if (LoadJsonOrDefault(element, out model))
				{
					models.Add(model);
				}
			}
			return models;
		}

		/// <summary>
		/// The numeric values of values as longs (others are left out); null when values is null.
		/// </summary>
		public static Dictionary<string, long> ConvertDictionaryValuesToLong(this Dictionary<string, object> values)
		{
			if (values == null)
			{
				return null;
			}

			Dictionary<string, long> result = new Dictionary<string, long>();
			foreach (KeyValuePair<string, object> pair in values)
			{
				if (pair.Value is IConvertible && !(pair.Value is string) && !(pair.Value is bool))
				{
					result[pair.Key] = Convert.ToInt64(pair.Value, System.Globalization.CultureInfo.InvariantCulture);
				}
			}
			return result;
		}
	}
}
