/*
 * Maps a ServiceClientResult onto a caller's own result type through a success callback and an
 * error callback, and adds extensions that mark a task's Result as checked. The typed
 * ExtractResponse translates service error headers into the caller's error enum, while the untyped
 * overloads pass the transport error through.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Wellezo.Core.Net;
using Wellezo.Core.Tasks;
using Wellezo.Core.Util;
using Wellezo.Core.ZLogger;

namespace Wellezo.Dravalin.Services.Common
{

    /// <summary>
    /// Empty marker type used only as the type argument of Log&lt;T&gt;, so these messages carry
    /// its name.
    /// </summary>
    internal class ServiceUtilsLog {}

	public static class ServiceUtils
	{
		/// <summary>
		/// errors maps substrings of the service error text to TError values; each value must be
		/// castable to TError. unknownError covers service errors that match none of them, and
		/// internalError covers a missing response or other transport failures.
		/// </summary>
		public static TResult ExtractResponse<TResult, TError, TContent>(ServiceClientResult<TContent> content, Dictionary<string, object> errors, TError unknownError, TError internalError, Func<TContent, TResult> successResult, Func<ErrorInfo<TError>, TResult> errorResult)
		{
			if (!content.IsSuccessful)
			{
				string message = "Unknown";

				// A transport error occurred
				if (content.Response == null)
				{
					// No response means the request never got a reply, so the original transport
					// error info is kept as the inner error.
					Log<ServiceUtilsLog>.Error("Null response.  Result: {0}", content);
					return errorResult(new ErrorInfo<TError>(internalError, "No response.", content.ErrorInfo));
				}

				// The transport was successful, but got an error from the service
				string category = content.Response.GetHeader("ERROR-CATEGORY");
				message = content.Response.GetHeader("ERROR-MESSAGE");

				// The error message may be the formal category + message from the service
				string error = category + "|" + message;
				// The text is category and message joined by "|", e.g. "AUTH|token expired"; any
				// key that is a substring of it matches, and the first hit in the dictionary's
				// enumeration order wins.
				if (errors != null) {
					foreach (KeyValuePair<string, object> key in errors)
					{
						if (error.Contains(key.Key))
						{
							Log<ServiceUtilsLog>.Error("error {0} contains error.  Result: {1}", error, content);
							return errorResult(new ErrorInfo<TError>((TError)key.Value, message));
						}
					}
				}

				// The service named an error that no key matched, so it is reported as
				// unknownError with the service's message.
				if (!string.IsNullOrEmpty(category) || !string.IsNullOrEmpty(message))
				{
					Log<ServiceUtilsLog>.Error("Service reported some kind of error, but we don't know what it is.  Reporting as unknown error.  Result: {0}", content);
					return errorResult(new ErrorInfo<TError>(unknownError, message));
				}

				// It might also be an actual HTTP error
				Log<ServiceUtilsLog>.Error("Some other transport error occurred.  Forwarding along original error.  Result: {0}", content);
				// Neither header had text, so the failure is taken to be at the HTTP level and the
				// transport's error info is forwarded.
				return errorResult(new ErrorInfo<TError>(internalError, content.ErrorInfo.Message, content.ErrorInfo));
			}
			// An exception thrown while building the success value is turned into an unknownError
			// result instead of escaping to the caller.
			try
			{
				// The transport was successful
				return successResult(content.ResponseValue);
			}
			catch (Exception e)
			{
				Log<ServiceUtilsLog>.Error(e, "Could not create successResult object.  Result: {0}", content);
				return errorResult(new ErrorInfo<TError>(unknownError, "Unexpected response.", null, e));
			}
		}

		/// <summary>
		/// Adapts a callback without the retryable flag to the overload below, dropping that flag.
		/// </summary>
		public static TResult ExtractResponse<TResult, TContent>(ServiceClientResult<TContent> content, Func<TContent, TResult> successResult, Func<ErrorInfo, TResult> errorResult)
		{
			return ExtractResponse(content, successResult, (errorInfo, retryable) => {
				return errorResult(errorInfo);
			});
		}

		public static TResult ExtractResponse<TResult, TContent>(ServiceClientResult<TContent> content, Func<TContent, TResult> successResult, Func<ErrorInfo, bool, TResult> errorResult)
		{
			if (!content.IsSuccessful)
			{
				return errorResult(content.ErrorInfo, content.IsRetryable);
			}
			try
			{
				// The transport was successful
				return successResult(content.ResponseValue);
			}
			catch (Exception e)
			{
				// A failure inside successResult is never marked retryable.
				return errorResult(new ErrorInfo(null, "Unexpected response.", null, e), false);
			}
		}

		[Obsolete("Use IgnoreErrors() instead.")]
		public static void DiscardErrors<T>(this System.Threading.Tasks.Task<T> task) where T : Wellezo.Core.Util.Result
		{
			task?.Callback(t => t.Result.PreventUncheckedError());
		}

		/// <summary>
		/// Only a task that ran to completion has a Result to mark; faulted or canceled tasks are
		/// left alone because reading their Result would throw.
		/// </summary>
		public static void IgnoreErrors<T>(this System.Threading.Tasks.Task<T> task) where T : Wellezo.Core.Util.Result
		{
			task?.Callback(t => {
				if (t.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
				{
					t.Result.PreventUncheckedError();
				}
			});
		}
	}
}
