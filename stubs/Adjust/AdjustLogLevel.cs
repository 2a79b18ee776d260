// Stands in for AdjustLogLevel of the Adjust SDK for Unity.
namespace com.adjust.sdk
{
	/// <summary>
	/// How much the Adjust SDK logs, from everything (Verbose) to failed assertions only.
	/// </summary>
	public enum AdjustLogLevel
	{
		Verbose = 1,
		Debug,
		Info,
		Warn,
		Error,
		Assert
	}
}
