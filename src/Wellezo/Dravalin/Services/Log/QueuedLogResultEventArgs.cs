using System;
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Log
{
	/// <summary>
	/// The outcome of log entries or metrics that were queued until the session was ready.
	/// </summary>
	public class QueuedLogResultEventArgs : EventArgs
	{
		public QueuedLogResultEventArgs(Result result)
		{
			this.Result = result;
		}

		public Result Result { get; private set; }
	}
}
