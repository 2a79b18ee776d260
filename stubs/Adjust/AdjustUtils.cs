// Stands in for AdjustUtils of the Adjust SDK for Unity: the keys of its callback replies and the JSON helpers.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace com.adjust.sdk
{
	/// <summary>
	/// Keys of the Adjust callback replies, and turning their JSON into dictionaries and back.
	/// </summary>
	public static class AdjustUtils
	{
		public const string KeyAdid = "adid";
		public const string KeyMessage = "message";
		public const string KeyTimestamp = "timestamp";
		public const string KeyEventToken = "eventToken";
		public const string KeyWillRetry = "willRetry";
		public const string KeyJsonResponse = "jsonResponse";

		/// <summary>
		/// The text of the node's member under the key; null when it is absent, null or not a
		/// single value.
		/// </summary>
		public static string GetJsonString(JSONNode node, string key)
		{
			if (node == null)
			{
				return null;
			}
			JSONNode member = node[key];
			return member == null ? null : member.Value;
		}

		/// <summary>
		/// Copies the object's members into the dictionary: objects as dictionaries, arrays as
		/// lists, strings as strings, numbers as long or double, true/false as bool, null as null.
		/// </summary>
		public static void WriteJsonResponseDictionary(JSONObject jsonObject, Dictionary<string, object> output)
		{
			if (jsonObject == null)
			{
				return;
			}
			foreach (KeyValuePair<string, JSONNode> member in jsonObject)
			{
				output[member.Key] = ToObject(member.Value);
			}
		}

		/// <summary>
		/// The dictionary as compact JSON text; null for a null dictionary.
		/// </summary>
		public static string GetJsonResponseCompact(Dictionary<string, object> dictionary)
		{
			if (dictionary == null)
			{
				return null;
			}
			StringBuilder result = new StringBuilder();
			WriteCompact(dictionary, result);
			return result.ToString();
		}

		private static object ToObject(JSONNode node)
		{
			JSONObject jsonObject = node as JSONObject;
			if (jsonObject != null)
			{
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				WriteJsonResponseDictionary(jsonObject, dictionary);
				return dictionary;
			}
			JSONArray jsonArray = node as JSONArray;
			if (jsonArray != null)
			{
				List<object> list = new List<object>();
				foreach (JSONNode item in jsonArray)
				{
					list.Add(ToObject(item));
				}
				return list;
			}
			JSONValue value = node as JSONValue;
			if (value == null)
			{
				return null;
			}
			switch (value.ValueKind)
			{
				case JSONValue.Kind.Number:
					long whole;
					if (long.TryParse(value.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out whole))
					{
						return whole;
					}
					return double.Parse(value.Value, NumberStyles.Float, CultureInfo.InvariantCulture);
				case JSONValue.Kind.Boolean:
					return value.Value == "true";
				case JSONValue.Kind.Null:
					return null;
				default:
					return value.Value;
			}
		}

		private static void WriteCompact(object value, StringBuilder output)
		{
			if (value == null)
			{
				output.Append("null");
			}
			else if (value is string)
			{
				WriteString((string)value, output);
			}
			else if (value is bool)
			{
				output.Append((bool)value ? "true" : "false");
			}
			else if (value is Dictionary<string, object>)
			{
				output.Append('{');
				bool first = true;
				foreach (KeyValuePair<string, object> member in (Dictionary<string, object>)value)
				{
					if (!first)
					{
						output.Append(',');
					}
					first = false;
					WriteString(member.Key, output);
					output.Append(':');
					WriteCompact(member.Value, output);
				}
				output.Append('}');
			}
			else if (value is List<object>)
			{
				output.Append('[');
				bool first = true;
				foreach (object item in (List<object>)value)
				{
					if (!first)
					{
						output.Append(',');
					}
					first = false;
					WriteCompact(item, output);
				}
				output.Append(']');
			}
			else if (value is double)
			{
				output.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is long)
			{
				output.Append(((long)value).ToString(CultureInfo.InvariantCulture));
			}
			else
			{
				WriteString(value.ToString(), output);
			}
		}

		private static void WriteString(string text, StringBuilder output)
		{
			output.Append('"');
			foreach (char c in text)
			{
				switch (c)
				{
					case '"':
						output.Append("\\\"");
						break;
					case '\\':
						output.Append("\\\\");
						break;
					case '\n':
						output.Append("\\n");
						break;
					case '\r':
						output.Append("\\r");
						break;
					case '\t':
						output.Append("\\t");
						break;
					default:
						if (c < ' ')
						{
							output.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
						}
						else
						{
							output.Append(c);
						}
						break;
				}
			}
			output.Append('"');
		}
	}
}
