/*
 * Builds a GraphService from the shared client and settings, wraps it in a telemetry decorator
 * when telemetry is enabled and an analytics package exists, and exposes settings, service and
 * notifier read-only.
 */
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	public class GraphPackage : GraphPackageBase
	{
		private readonly GraphServiceBase service;
		private readonly GraphNotifierBase notifier;
		private readonly GraphSettings settings;

		public GraphPackage(ServicesCommonPackageBase servicesCommon, GraphSettings settings)
		{
			// Cached the settings for the client level
			this.settings = settings;

			// Create the service
			GraphServiceBase serviceImpl = new GraphService(servicesCommon.Client, servicesCommon.Settings);
			// The null check keeps the AnalyticsPackage dereference below from failing; otherwise
			// the plain service is used.
			if (settings.TelemetryEnabled && settings.AnalyticsPackage != null)
			{
				serviceImpl = new GraphServiceTelemetryDecorator(serviceImpl, settings.AnalyticsPackage.AnalyticsTelemetry, settings.TelemetryUserData);
			}

			this.service = serviceImpl;

			// A null notifier is ok
			this.notifier = settings.Notifier;
		}

		public override GraphSettings Settings
		{
			get { return this.settings; }
		}

		public override GraphServiceBase Service
		{
			get { return this.service; }
		}

		public override GraphNotifierBase Notifier
		{
			// Can be null, since settings.Notifier is stored unchecked.
			get { return this.notifier; }
		}
	}
}
