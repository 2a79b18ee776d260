using System.Collections.Generic;

namespace Wellezo.Core.Net
{
	/// <summary>
	/// Interface to a web response.
	/// </summary>
	public interface IWebResponse
	{
		/// <summary>
		/// The response payload as text.
		/// </summary>
		string Text { get; }



		/// <summary>
		/// The response payload as a byte array.
		/// </summary>
		byte[] Bytes { get; }



		/// <summary>
		/// The response's HTTP status code.
		/// </summary>
		int Status { get; }


		/// <summary>
		/// Headers found in the response with their values.
		/// </summary>
		Dictionary<string, string> Headers { get; }



		/// <summary>
		/// Fetch a specific header value from the response.
		/// </summary>
		string GetHeader(string headerName);
	}
}
