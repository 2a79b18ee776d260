using System;

namespace Wellezo.Core.Net.WWWImplementation
{
	/// <summary>
	/// Arguments for a low-level error that may be retried; WillRetry is true only when retries
	/// were still left when the error was raised.
	/// </summary>
	public class InternalWebErrorEventArgs : EventArgs
	{
		public InternalWebErrorEventArgs(IWebRequest request, string error, bool willRetry)
		{
			this.Request = request;
			this.Error = error;
			this.WillRetry = willRetry;
		}

		/// <summary>
		/// The request which erred.
		/// </summary>
		public IWebRequest Request { get; private set; }

		/// <summary>
		/// The error which was reported by the platform.
		/// </summary>
		public string Error { get; private set; }

		/// <summary>
		/// Will the request be retried because the error is retryable and retries remain.
		/// </summary>
		public bool WillRetry { get; private set; }
	}
}
