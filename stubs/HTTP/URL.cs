// Stands in for HTTP.URL of the UnityHTTP/UniWeb HTTP library.
using System;

namespace HTTP
{
	/// <summary>
	/// URL helpers.
	/// </summary>
	public static class URL
	{
		/// <summary>
		/// Percent-encodes a string for use in a URL query (every character but the unreserved
		/// ones is escaped, UTF-8).
		/// </summary>
		public static string Encode(string value)
		{
			if (value == null)
			{
				return string.Empty;
			}
			return Uri.EscapeDataString(value);
		}
	}
}
