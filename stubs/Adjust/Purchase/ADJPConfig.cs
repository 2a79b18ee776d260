// Stands in for ADJPConfig of the Adjust purchase verification SDK for Unity.
namespace com.adjust.sdk.purchase
{
	/// <summary>
	/// The settings AdjustPurchase.Init takes.
	/// </summary>
	public class ADJPConfig
	{
		public ADJPConfig(string appToken, ADJPEnvironment environment)
		{
			AppToken = appToken;
			Environment = environment;
			LogLevel = ADJPLogLevel.Info;
		}

		public string AppToken { get; private set; }

		public ADJPEnvironment Environment { get; private set; }

		public ADJPLogLevel LogLevel { get; private set; }

		public void SetLogLevel(ADJPLogLevel logLevel)
		{
			LogLevel = logLevel;
		}
	}
}
