/*
 * Disposable bundle exposing a LogServiceBase together with two separate batcher settings, one for
 * log entries and one for performance metrics.
 */
using System;

namespace Wellezo.Dravalin.Services.Log
{
    public interface ILogServicePackage:IDisposable
	{
        //---------------------------------------------------------------------
        // Properties
        //---------------------------------------------------------------------
        LogServiceBase Service { get; }

        Wellezo.Core.Util.BatcherSettings LogBatcherSettings { get; }

        Wellezo.Core.Util.BatcherSettings PerformanceBatcherSettings { get; }
	}
}
