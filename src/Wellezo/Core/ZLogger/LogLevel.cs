namespace Wellezo.Core.ZLogger
{
	/// <summary>
	/// The Wellezo.Core.ZLogger LogLevel describing different levels of logging.
	/// </summary>
	public enum LogLevel
	{
		/// <summary>
		/// Ordered from most to least verbose, so comparing the numbers filters by severity.
		/// </summary>
		Trace, 
		Debug, 
		Info, 
		Warn, 
		Error
	}
}
