// Stands in for HTTP.Response of the UnityHTTP/UniWeb HTTP library.
using System.Text;

namespace HTTP
{
	/// <summary>
	/// The answer to a Request: status line, headers and body.
	/// </summary>
	public class Response
	{
		public Response(int status, string message, Headers headers, byte[] bytes)
		{
			this.status = status;
			this.message = message;
			this.headers = headers;
			this.bytes = bytes ?? new byte[0];
		}

		/// <summary>
		/// The HTTP status code.
		/// </summary>
		public int status;

		/// <summary>
		/// The reason phrase of the status line.
		/// </summary>
		public string message;

		/// <summary>
		/// The response headers.
		/// </summary>
		public Headers headers;

		/// <summary>
		/// The body.
		/// </summary>
		public byte[] bytes;

		/// <summary>
		/// The body as UTF-8 text.
		/// </summary>
		public string Text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}
	}
}
