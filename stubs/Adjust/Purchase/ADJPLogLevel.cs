// Stands in for ADJPLogLevel of the Adjust purchase verification SDK for Unity.
namespace com.adjust.sdk.purchase
{
	/// <summary>
	/// How much the purchase SDK logs, from everything (Verbose) to failed assertions only.
	/// </summary>
	public enum ADJPLogLevel
	{
		Verbose = 1,
		Debug,
		Info,
		Warn,
		Error,
		Assert
	}
}
