using System;
using System.Collections;
using System.Collections.Generic;

namespace Wellezo.Core.Util
{
	/// <summary>
	/// Represents a function which can process a batch and then call a completion callback.
	/// </summary>
	public delegate void RunJobDelegate<T>(IEnumerable<T> jobs, System.Action callback);
}
