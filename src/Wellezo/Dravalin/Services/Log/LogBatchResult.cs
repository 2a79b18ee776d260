using System.Collections.Generic;
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Log
{
	/// <summary>
	/// The outcome of a batch of log entries or metrics: one result per entry, in the order they
	/// were sent, or one error for the whole batch.
	/// </summary>
	public class LogBatchResult : Result
	{
		public LogBatchResult(List<Result> results)
		{
			this.Results = results;
		}

		public LogBatchResult(string message, ErrorInfo innerError)
			: base(new ErrorInfo(null, message, innerError))
		{
			this.Results = new List<Result>(0);
		}

		public List<Result> Results { get; private set; }
	}
}
