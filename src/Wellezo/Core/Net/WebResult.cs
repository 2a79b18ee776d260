using System;
using Wellezo.Core.Util;

namespace Wellezo.Core.Net
{
	/// <summary>
	/// The outcome of a web request: the response on success; on failure a
	/// <see cref="WebErrorInfo{WebError}"/> (with the response when there was one) and whether
	/// the request may be tried again.
	/// </summary>
	public class WebResult : Result<WebErrorInfo<WebError>>
	{
		/// <summary>
		/// A successful result.
		/// </summary>
		public WebResult(IWebRequest request, IWebResponse response)
		{
			this.Request = request;
			this.Response = response;
			this.IsRetryable = false;
		}

		/// <summary>
		/// A failed result.
		/// </summary>
		public WebResult(IWebRequest request, IWebResponse response, bool isRetryable, WebError error, string message, ErrorInfo innerError = null, Exception exception = null)
			: base(new ErrorInfo<WebErrorInfo<WebError>>(new WebErrorInfo<WebError>(error, request, response), message, innerError, exception))
		{
			this.Request = request;
			this.Response = response;
			this.IsRetryable = isRetryable;
		}

		/// <summary>
		/// The request this is the result of.
		/// </summary>
		public IWebRequest Request { get; private set; }

		/// <summary>
		/// The response; null when none was received.
		/// </summary>
		public IWebResponse Response { get; private set; }

		/// <summary>
		/// Whether the request may be sent again (network trouble, 502-504); false on success.
		/// </summary>
		public bool IsRetryable { get; private set; }

		public override string ToString()
		{
			return string.Format("WebResult: {0}, Request={1}, Status={2}, IsRetryable={3}",
				PeekSuccessful() ? "Success" : "Error: " + error, Request, Response != null ? Response.Status.ToString() : "none", IsRetryable);
		}
	}
}
