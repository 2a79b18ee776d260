using Wellezo.Core.Util;

namespace Wellezo.Core.ZLogger
{
	/// <summary>
	/// The outcome of loading a log <see cref="Config"/>: the config, or why it could not be
	/// loaded.
	/// </summary>
	public class LoadConfigResult : Result<ZLoggerLoadError>
	{
		public LoadConfigResult(Config config)
		{
			this.Config = config;
		}

		public LoadConfigResult(ZLoggerLoadError error)
			: base(new ErrorInfo<ZLoggerLoadError>(error))
		{
		}

		/// <summary>
		/// The loaded config; null on failure.
		/// </summary>
		public Config Config { get; private set; }
	}
}
