/*
 * Holds the immutable settings for reaching the services: app id, base URL, request timeout and
 * thread dispatcher. Instances come from the Builder, which starts from defaults or copies an
 * existing instance.
 */
using System;
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Common
{
    public class ServicesSettings
	{
		public string WellezoAppId { get; private set; }
		public string WellezoServiceUrl { get; private set; }

		/// <summary>
		/// Kept for float-seconds callers; derived from the TimeSpan, so a 10-second span gives
		/// 10f.
		/// </summary>
		[Obsolete("Use ServiceTimeoutTimeSpan instead")]
		public float ServiceTimeout { get { return (float)ServiceTimeoutTimeSpan.TotalSeconds; } }
		public TimeSpan ServiceTimeoutTimeSpan { get; private set; }

		public ThreadDispatcherBase ThreadDispatcher { get; private set; }

		/// <summary>
		/// Private so that new instances come from the Builder or the obsolete constructor.
		/// </summary>
		private ServicesSettings() { }

		[Obsolete("Use this settings class' Builder")]
		public ServicesSettings(string wellezoAppId, string serviceUrl = "https://api.gameservices.example/", float serviceTimeout = 10f)
		{
			this.WellezoAppId = wellezoAppId;
			this.WellezoServiceUrl = serviceUrl;
			// This constructor leaves ThreadDispatcher null.
			this.ServiceTimeoutTimeSpan = TimeSpan.FromSeconds(serviceTimeout);
		}

		public class Builder
		{
            public string WellezoAppId;
			/// <summary>
			/// The base URL ends with a slash because ServiceClient joins paths to it by plain
			/// concatenation after trimming their leading slash.
			/// </summary>
			public string WellezoServiceUrl = "https://api.gameservices.example/";
			public TimeSpan ServiceTimeoutTimeSpan = TimeSpan.FromSeconds(10.0f);
			public ThreadDispatcherBase ThreadDispatcher;

			public Builder() {}

			/// <summary>
			/// Copies every field, so Build can return a modified clone of an existing settings
			/// object.
			/// </summary>
			public Builder(ServicesSettings settings)
			{
				this.WellezoAppId = settings.WellezoAppId;
				this.WellezoServiceUrl = settings.WellezoServiceUrl;
				this.ServiceTimeoutTimeSpan = settings.ServiceTimeoutTimeSpan;
				this.ThreadDispatcher = settings.ThreadDispatcher;
			}

			public ServicesSettings Build()
			{
				// Values are copied at build time; changing the builder afterwards does not affect
				// an instance already built.
				return new ServicesSettings()
				{
					WellezoAppId = this.WellezoAppId,
					WellezoServiceUrl = this.WellezoServiceUrl,
					ServiceTimeoutTimeSpan = this.ServiceTimeoutTimeSpan,
					ThreadDispatcher = this.ThreadDispatcher,
				};
			}
		}
	}
}
