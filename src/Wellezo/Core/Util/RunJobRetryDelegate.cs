using System;
using System.Collections.Generic;

namespace Wellezo.Core.Util
{
	/// <summary>
	/// An alternative RunJobDelegate where the invoked function may decide to
	/// indicate that the batch is a failure and has not been committed and should be
	/// retried.
	/// </summary>
	public delegate void RunJobRetryDelegate<T>(IEnumerable<T> jobs, System.Action<bool> callbackWithRetry);
}
