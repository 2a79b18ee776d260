namespace Wellezo.Metrics.UserAcquisition
{
	/// <summary>
	/// Log levels for the user acquisition tracker.
	/// </summary>
	public enum TrackerLogLevel
	{
		/// <summary>
		/// Values start at 1, so zero names no level.
		/// </summary>
		Verbose = 1,
		Debug = 2,
		Info = 3,
		Warning = 4,
		Error = 5,
		Assert = 6
	}
}
