using System;
using System.Collections.Generic;
using System.Text;

namespace Wellezo.Core.Net
{
	/// <summary>
	/// A received HTTP response: status, body (as text and bytes) and headers.
	/// </summary>
	public class BasicWebResponse : IWebResponse
	{
		private readonly string text;

		/// <param name="status">The HTTP status; 0 when none is known.</param>
		/// <param name="text">The body as text; when null it is read from the bytes as UTF-8.</param>
		/// <param name="bytes">The body.</param>
		/// <param name="headers">The headers; null means none.</param>
		public BasicWebResponse(int status, string text, byte[] bytes, Dictionary<string, string> headers)
		{
			this.Status = status;
			this.text = text;
			this.Bytes = bytes;
			this.Headers = headers ?? new Dictionary<string, string>();
		}

		public string Text
		{
			get
			{
				if (text == null && Bytes != null)
				{
					return Encoding.UTF8.GetString(Bytes);
				}
				return text;
			}
		}

		public byte[] Bytes { get; private set; }

		public int Status { get; private set; }

		public Dictionary<string, string> Headers { get; private set; }

		/// <summary>
		/// The header's value, the name matched without regard to case; null if there is none.
		/// </summary>
		public string GetHeader(string headerName)
		{
			string value;
			if (Headers.TryGetValue(headerName, out value))
			{
				return value;
			}
			foreach (var pair in Headers)
			{
				if (string.Equals(pair.Key, headerName, StringComparison.OrdinalIgnoreCase))
				{
					return pair.Value;
				}
			}
			return null;
		}

		public override string ToString()
		{
			return "Status=" + Status + ", Text=" + Text;
		}
	}
}
