using System;

namespace Wellezo.Core.Util
{
	/// <summary>
	/// A result that carries a value on success and a typed error on failure.
	/// </summary>
	/// <typeparam name="TValue">The type of the value.</typeparam>
	/// <typeparam name="TError">The type of the error value.</typeparam>
	public class Result<TValue, TError> : Result<TError>
	{
		/// <summary>
		/// Creates a successful result holding the value.
		/// </summary>
		public Result(TValue value)
		{
			this.Value = value;
		}

		/// <summary>
		/// Creates a failed result; the value stays at its default.
		/// </summary>
		public Result(ErrorInfo<TError> error)
			: base(error)
		{
		}

		/// <summary>
		/// The value, set on success only.
		/// </summary>
		public TValue Value { get; private set; }

		/// <summary>
		/// A successful result holding the value.
		/// </summary>
		public static Result<TValue, TError> Success(TValue value)
		{
			return new Result<TValue, TError>(value);
		}

		/// <summary>
		/// A failed result with a typed error value, a message, the causing error and exception.
		/// </summary>
		public static new Result<TValue, TError> Error(TError error, string message = null, ErrorInfo innerError = null, Exception exception = null)
		{
			return new Result<TValue, TError>(new ErrorInfo<TError>(error, message, innerError, exception));
		}
	}
}
