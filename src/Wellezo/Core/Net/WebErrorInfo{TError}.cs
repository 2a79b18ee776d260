namespace Wellezo.Core.Net
{
	/// <summary>
	/// The error value of a failed web request: the error type, and the request and response
	/// involved when there are any.
	/// </summary>
	/// <typeparam name="TError">The type of the error, e.g. <see cref="WebError"/>.</typeparam>
	public class WebErrorInfo<TError>
	{
		public WebErrorInfo(TError errorType, IWebRequest request, IWebResponse response)
		{
			this.ErrorType = errorType;
			this.Request = request;
			this.Response = response;
		}

		/// <summary>
		/// What went wrong.
		/// </summary>
		public TError ErrorType { get; private set; }

		/// <summary>
		/// The request, may be null.
		/// </summary>
		public IWebRequest Request { get; private set; }

		/// <summary>
		/// The response, may be null.
		/// </summary>
		public IWebResponse Response { get; private set; }

		public override string ToString()
		{
			return string.Format("{0} (status {1}, request {2})", ErrorType, Response != null ? Response.Status.ToString() : "none", Request);
		}
	}
}
