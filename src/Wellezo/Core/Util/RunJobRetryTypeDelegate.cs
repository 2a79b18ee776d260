using System;
using System.Collections.Generic;

namespace Wellezo.Core.Util
{
	/// <summary>
	/// FINAL.
	/// Another alternative RunJobDelegate where the invoked function may decide to indicate
	/// that the batch is a failure (or not) and HOW it should be retried (none, retry,
	/// imediate retry).
	/// 
	/// The jobRunner, when asked to indicate a batch failure, should also indicate the
	/// type of retry it should use (default is "none").
	/// </summary>
	public delegate void RunJobRetryTypeDelegate<T>(IEnumerable<T> jobs,Action<BatchRetryType> callbackWithRetry);
}
