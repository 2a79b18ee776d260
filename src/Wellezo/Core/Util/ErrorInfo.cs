using System;
using System.Text;

namespace Wellezo.Core.Util
{
	/// <summary>
	/// Describes why an operation failed: an error value (an error code, or any data the failing
	/// code wants to pass on), a message, the error that caused this one and the exception, if any.
	/// </summary>
	public class ErrorInfo
	{
		/// <summary>
		/// Creates error information. Every argument may be null.
		/// </summary>
		/// <param name="error">The error value.</param>
		/// <param name="message">A readable message.</param>
		/// <param name="innerError">The error that caused this one.</param>
		/// <param name="exception">The exception that caused this error.</param>
		public ErrorInfo(object error, string message = null, ErrorInfo innerError = null, Exception exception = null)
		{
			this.ErrorObject = error;
			this.Message = message;
			this.InnerError = innerError;
			this.Exception = exception;
		}

		/// <summary>
		/// The error value, untyped.
		/// </summary>
		public object Error
		{
			get
			{
				return ErrorObject;
			}
		}

		/// <summary>
		/// A readable message, may be null.
		/// </summary>
		public string Message { get; private set; }

		/// <summary>
		/// The error that caused this one, may be null.
		/// </summary>
		public ErrorInfo InnerError { get; private set; }

		/// <summary>
		/// The exception that caused this error, may be null.
		/// </summary>
		public Exception Exception { get; private set; }

		/// <summary>
		/// The error value as given to the constructor.
		/// </summary>
		protected object ErrorObject { get; private set; }

		/// <summary>
		/// The error, the message, the exception and the chain of inner errors.
		/// </summary>
		public override string ToString()
		{
			var sb = new StringBuilder();
			sb.Append("Error=").Append(ErrorObject).Append(", Message=").Append(Message);
			if (Exception != null)
			{
				sb.Append(", Exception=").Append(Exception);
			}
			if (InnerError != null)
			{
				sb.Append(", InnerError=[").Append(InnerError).Append("]");
			}
			return sb.ToString();
		}
	}
}
