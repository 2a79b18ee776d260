using System;

namespace Wellezo.Core.Util
{
	/// <summary>
	/// A result whose error carries a typed error value, see <see cref="ErrorInfo{TError}"/>.
	/// </summary>
	/// <typeparam name="TError">The type of the error value.</typeparam>
	public class Result<TError> : Result
	{
		/// <summary>
		/// Creates a successful result.
		/// </summary>
		public Result()
		{
		}

		/// <summary>
		/// Creates a result for the given error; a null error makes a successful result.
		/// </summary>
		public Result(ErrorInfo<TError> error)
			: base(error)
		{
		}

		/// <summary>
		/// The typed error, null on success. Reading it marks the error as checked.
		/// </summary>
		public new ErrorInfo<TError> ErrorInfo
		{
			get
			{
				return (ErrorInfo<TError>)base.ErrorInfo;
			}
		}

		/// <summary>
		/// A successful result.
		/// </summary>
		public static new Result<TError> Success()
		{
			return new Result<TError>();
		}

		/// <summary>
		/// A failed result with the given error.
		/// </summary>
		public static Result<TError> Error(ErrorInfo<TError> errorInfo)
		{
			return new Result<TError>(errorInfo);
		}

		/// <summary>
		/// A failed result with a typed error value, a message, the causing error and exception.
		/// </summary>
		public static Result<TError> Error(TError error, string message = null, ErrorInfo innerError = null, Exception exception = null)
		{
			return new Result<TError>(new ErrorInfo<TError>(error, message, innerError, exception));
		}
	}
}
