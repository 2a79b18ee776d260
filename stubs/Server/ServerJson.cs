// Stands in for the game's server: reads and writes the JSON its answers are made of.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace Server
{
	/// <summary>
	/// JSON as plain values: objects are Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;,
	/// whole numbers long, other numbers double.
	/// </summary>
	public static class ServerJson
	{
		public static object Parse(string text)
		{
			try
			{
				using (JsonDocument document = JsonDocument.Parse(text))
				{
					return Value(document.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public static string Write(object value)
		{
			return JsonSerializer.Serialize(value);
		}

		/// <summary>
		/// The named member of a JSON object as text (numbers written invariantly), or null.
		/// </summary>
		public static string Text(Dictionary<string, object> obj, string name)
		{
			object value;
			if (obj == null || !obj.TryGetValue(name, out value) || value == null)
			{
				return null;
			}
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		static object Value(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> obj = new Dictionary<string, object>();
					foreach (JsonProperty property in element.EnumerateObject())
					{
						obj[property.Name] = Value(property.Value);
					}
					return obj;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in element.EnumerateArray())
					{
						list.Add(Value(item));
					}
					return list;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					long whole;
					return element.TryGetInt64(out whole) ? (object)whole : element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}
	}
}
