/*
 * Builds the log service stack: a LogService on the common client, wrapped in a BatchedLogService
 * driven by the heartbeat, with separate batcher settings for log entries and for performance
 * metrics.
 */
using Wellezo.Core.Util;

using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Log
{
	public class LogServicePackage : LogServicePackageBase
	{
		private readonly LogServiceBase service;

		private readonly BatcherSettings logBatcherSettings;
		private readonly BatcherSettings performanceBatcherSettings;

		public LogServicePackage(IServicesCommonPackage servicesCommon, IHeartBeat heartBeat, IDeviceInfoDetector deviceInfoDetector)
		{
			this.logBatcherSettings = new BatcherSettings(int.MaxValue, int.MaxValue, int.MaxValue, 5.0f, 3);
			this.performanceBatcherSettings = new BatcherSettings(int.MaxValue, int.MaxValue, int.MaxValue, 5.0f, 3);

			LogService serviceRaw = new LogService(servicesCommon.Client, servicesCommon.Settings, deviceInfoDetector);
			// Callers reach only the batched wrapper through Service, and Dispose goes to that
			// wrapper as well.
			this.service = new BatchedLogService(serviceRaw, heartBeat, this.LogBatcherSettings, this.PerformanceBatcherSettings);
		}

		public override LogServiceBase Service
		{
			get { return this.service; }
		}

		public override BatcherSettings LogBatcherSettings
		{
			get { return this.logBatcherSettings; }
		}

		public override BatcherSettings PerformanceBatcherSettings
		{
			get { return this.performanceBatcherSettings; }
		}

		public override void Dispose()
		{
			this.Service.Dispose();
		}
	}
}
