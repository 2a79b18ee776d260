// Stands in for HTTP.Headers of the UnityHTTP/UniWeb HTTP library.
using System;
using System.Collections.Generic;

namespace HTTP
{
	/// <summary>
	/// HTTP headers: each name (matched without regard to case) holds one or more values, in the
	/// order they were added.
	/// </summary>
	public class Headers
	{
		private readonly Dictionary<string, List<string>> _values = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
		private readonly List<string> _names = new List<string>();

		/// <summary>
		/// Adds a value to the name; a name added twice keeps both values.
		/// </summary>
		public void Add(string name, string value)
		{
			List<string> values;
			if (!_values.TryGetValue(name, out values))
			{
				values = new List<string>();
				_values.Add(name, values);
				_names.Add(name);
			}
			values.Add(value);
		}

		/// <summary>
		/// The first value of the name, or null when the name is absent.
		/// </summary>
		public string Get(string name)
		{
			List<string> values;
			if (!_values.TryGetValue(name, out values) || values.Count == 0)
			{
				return null;
			}
			return values[0];
		}

		/// <summary>
		/// Each name with its values joined by ", ".
		/// </summary>
		public Dictionary<string, string> ToDictionary()
		{
			Dictionary<string, string> result = new Dictionary<string, string>();
			foreach (string name in _names)
			{
				result[name] = string.Join(", ", _values[name]);
			}
			return result;
		}
	}
}
