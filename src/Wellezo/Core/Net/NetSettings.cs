using System;

namespace Wellezo.Core.Net
{
	/// <summary>
	/// Settings of the net package: request timeouts and retries, the request queue, and the
	/// connectivity check. The check connects to ActiveCheckUrl:ActiveCheckPort; by default that
	/// is this machine, change it to point elsewhere.
	/// </summary>
	public class NetSettings
	{
		/// <summary>
		/// The engine API that requests are made with.
		/// </summary>
		public enum Implementation
		{
			WWW,
			UnityWebRequest
		}

		public NetSettings()
		{
			RequestImplementation = Implementation.WWW;
			DefaultTimeoutTimeSpan = TimeSpan.FromSeconds(30);
			DefaultProgressTimeoutTimeSpan = TimeSpan.FromSeconds(15);
			MaxInternalErrorRetries = 2;
			MaxConcurrentRequests = 4;
			WebQueueWaitForInternetTimeoutTimeSpan = TimeSpan.FromSeconds(30);
			ActiveCheckUrl = "localhost";
			ActiveCheckPort = 80;
			ActiveCheckTimeoutTimeSpan = TimeSpan.FromSeconds(5);
			PeriodicCheckDelayTimeSpan = TimeSpan.FromSeconds(30);
			LagSignalThresholdFraction = 0.5f;
		}

		/// <summary>
		/// The engine API that requests are made with.
		/// </summary>
		public Implementation RequestImplementation { get; set; }

		/// <summary>
		/// How long a request may take in all.
		/// </summary>
		public TimeSpan DefaultTimeoutTimeSpan { get; set; }

		/// <summary>
		/// How long a request may go without progress.
		/// </summary>
		public TimeSpan DefaultProgressTimeoutTimeSpan { get; set; }

		/// <summary>
		/// How often a request is retried after a low-level network error.
		/// </summary>
		public int MaxInternalErrorRetries { get; set; }

		/// <summary>
		/// How many requests the queued web client runs at once; the rest wait.
		/// </summary>
		public int MaxConcurrentRequests { get; set; }

		/// <summary>
		/// How long queued requests wait for the device to come online before they fail; zero
		/// fails them at once.
		/// </summary>
		public TimeSpan WebQueueWaitForInternetTimeoutTimeSpan { get; set; }

		/// <summary>
		/// The host the connectivity check connects to.
		/// </summary>
		public string ActiveCheckUrl { get; set; }

		/// <summary>
		/// The port the connectivity check connects to.
		/// </summary>
		public int ActiveCheckPort { get; set; }

		/// <summary>
		/// How long each step of the connectivity check (lookup, connect) may take.
		/// </summary>
		public TimeSpan ActiveCheckTimeoutTimeSpan { get; set; }

		/// <summary>
		/// The pause between two connectivity checks.
		/// </summary>
		public TimeSpan PeriodicCheckDelayTimeSpan { get; set; }

		/// <summary>
		/// The part of a request's timeout after which it counts as lagging.
		/// </summary>
		public float LagSignalThresholdFraction { get; set; }
	}
}
