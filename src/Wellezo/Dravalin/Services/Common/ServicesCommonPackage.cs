/*
 * Builds the shared service client from the network package's web client and the given settings,
 * and exposes both to other packages.
 */
using Wellezo.Core.Net;

namespace Wellezo.Dravalin.Services.Common
{
    public class ServicesCommonPackage : ServicesCommonPackageBase
	{
		private ServicesSettings settings;
		private ServiceClientBase client;

		public ServicesCommonPackage(INetPackage net, ServicesSettings settings)
		{
			this.settings = settings;
			// Settings returns the field assigned on the line above, so that assignment has to
			// come first.
			this.client = new ServiceClient(net.WebClient, Settings);
		}

		public override ServicesSettings Settings { get { return settings; } }
		public override ServiceClientBase Client { get { return client; } }

		/// <summary>
		/// Disposing the package disposes the client, which resets its readiness signal.
		/// </summary>
		public override void Dispose()
		{
			client.Dispose();
		}
	}
}
