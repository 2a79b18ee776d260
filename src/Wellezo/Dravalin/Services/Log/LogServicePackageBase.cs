using System;
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Log
{
	/// <summary>
	/// The log package: the log service and the batcher settings it sends with.
	/// </summary>
	public abstract class LogServicePackageBase : ILogServicePackage
	{
		public abstract LogServiceBase Service { get; }

		public abstract BatcherSettings LogBatcherSettings { get; }

		public abstract BatcherSettings PerformanceBatcherSettings { get; }

		public abstract void Dispose();
	}
}
