using System;

namespace Wellezo.Core.Net
{
	/// <summary>
	/// Sent with a web request's started, success and error events.
	/// </summary>
	public class WebRequestEventArgs : EventArgs
	{
		/// <param name="result">The result; null while the request has only started.</param>
		/// <param name="request">The request.</param>
		public WebRequestEventArgs(WebResult result, IWebRequest request)
		{
			this.Result = result;
			this.Request = request;
		}

		/// <summary>
		/// The result; null for the started event.
		/// </summary>
		public WebResult Result { get; private set; }

		/// <summary>
		/// The request the event is about.
		/// </summary>
		public IWebRequest Request { get; private set; }
	}
}
