using System;
using Wellezo.Core.ZLogger;

namespace Wellezo.Core.Util
{
	/// <summary>
	/// The outcome of an operation: success, or an error described by an <see cref="ErrorInfo"/>.
	/// A failed result expects its error to be looked at: reading <see cref="IsSuccessful"/> or
	/// <see cref="ErrorInfo"/>, or calling <see cref="PreventUncheckedError"/>, marks it checked.
	/// A failed result collected while still unchecked logs its error.
	/// </summary>
	public class Result
	{
		/// <summary>
		/// The error, null on success.
		/// </summary>
		protected ErrorInfo error;

		private bool errorChecked;

		/// <summary>
		/// Creates a successful result.
		/// </summary>
		public Result()
		{
			this.error = null;
			this.errorChecked = true;
		}

		/// <summary>
		/// Creates a result for the given error; a null error makes a successful result.
		/// </summary>
		/// <param name="error">The error.</param>
		public Result(ErrorInfo error)
		{
			this.error = error;
			this.errorChecked = (error == null);
		}

		/// <summary>
		/// A failed result that nobody checked logs its error when it is collected.
		/// </summary>
		~Result()
		{
			if (!errorChecked && error != null)
			{
				Log<Result>.Error("Unchecked error in {0}: {1}", GetType().Name, error);
			}
		}

		/// <summary>
		/// Whether the operation succeeded. Reading it marks the error as checked.
		/// </summary>
		public bool IsSuccessful
		{
			get
			{
				errorChecked = true;
				return error == null;
			}
		}

		/// <summary>
		/// The error, null on success. Reading it marks the error as checked.
		/// </summary>
		public ErrorInfo ErrorInfo
		{
			get
			{
				errorChecked = true;
				return error;
			}
		}

		/// <summary>
		/// Whether the operation succeeded, without marking the error as checked.
		/// </summary>
		public bool PeekSuccessful()
		{
			return error == null;
		}

		/// <summary>
		/// Marks the error as checked, for callers that deliberately ignore it.
		/// </summary>
		public void PreventUncheckedError()
		{
			errorChecked = true;
		}

		/// <summary>
		/// A successful result.
		/// </summary>
		public static Result Success()
		{
			return new Result();
		}

		/// <summary>
		/// A failed result with the given error.
		/// </summary>
		public static Result Error(ErrorInfo errorInfo)
		{
			return new Result(errorInfo);
		}

		/// <summary>
		/// A failed result with only a message.
		/// </summary>
		public static Result Error(string message)
		{
			return new Result(new ErrorInfo(null, message));
		}

		/// <summary>
		/// A failed result with an error value, a message, the causing error and exception.
		/// </summary>
		public static Result Error(object error, string message, ErrorInfo innerError = null, Exception exception = null)
		{
			return new Result(new ErrorInfo(error, message, innerError, exception));
		}

		public override string ToString()
		{
			return PeekSuccessful() ? GetType().Name + ": Success" : GetType().Name + ": Error: " + error;
		}
	}
}
