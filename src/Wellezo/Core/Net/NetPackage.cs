using System;
using Wellezo.Core.Util;

namespace Wellezo.Core.Net
{
	/// <summary>
	/// The net package: a web client that queues requests while offline or busy
	/// (<see cref="QueuedWebClient"/>), the connectivity tracker it asks (<see cref="NetStatus"/>,
	/// watching the given client's requests and checking periodically), and a TCP transport
	/// factory.
	/// </summary>
	public class NetPackage : INetPackage
	{
		private readonly NetStatus netStatus;
		private readonly QueuedWebClient webClient;

		public NetPackage(IWebClient webClient, IThreadDispatcher threadDispatcher, NetSettings settings)
		{
			this.Settings = settings;
			this.netStatus = new NetStatus(webClient, threadDispatcher, settings);
#pragma warning disable 618
			var dispatcher = threadDispatcher as ThreadDispatcherBase ?? new ThreadDispatcherAdapter(threadDispatcher);
#pragma warning restore 618
			this.webClient = new QueuedWebClient(webClient, netStatus, settings, dispatcher);
			this.TransportFactory = new TcpTransportFactory();
			netStatus.StartPeriodicCheck();
		}

		public IWebClient WebClient
		{
			get
			{
				return webClient;
			}
		}

		public NetSettings Settings { get; private set; }

		public INetStatus NetStatus
		{
			get
			{
				return netStatus;
			}
		}

		public TransportFactoryBase TransportFactory { get; private set; }

		public void Dispose()
		{
			netStatus.Dispose();
			webClient.Dispose();
		}
	}
}
