using System;

namespace Wellezo.Core.Net
{
	/// <summary>
	/// The Wellezo.Core.Net package.
	/// </summary>
	public interface INetPackage : IDisposable
	{
		/// <summary>
		/// The WebClient.
		/// </summary>
		IWebClient WebClient { get; }


		/// <summary>
		/// The Settings object.
		/// </summary>
		NetSettings Settings { get; }


		/// <summary>
		/// The Network Status tracker.
		/// </summary>
		INetStatus NetStatus { get; }

		/// <summary>
		/// The NetTransportFactory object.
		/// </summary>
		TransportFactoryBase TransportFactory { get;}
	}
}
