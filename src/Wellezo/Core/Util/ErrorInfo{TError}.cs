using System;

namespace Wellezo.Core.Util
{
	/// <summary>
	/// Error information whose error value has a known type, usually an error enum.
	/// </summary>
	/// <typeparam name="TError">The type of the error value.</typeparam>
	public class ErrorInfo<TError> : ErrorInfo
	{
		/// <summary>
		/// Creates error information with a typed error value.
		/// </summary>
		public ErrorInfo(TError error, string message = null, ErrorInfo innerError = null, Exception exception = null)
			: base(error, message, innerError, exception)
		{
			this.Error = error;
		}

		/// <summary>
		/// The typed error value.
		/// </summary>
		public new TError Error { get; private set; }
	}
}
