namespace Wellezo.Metrics.UserAcquisition
{
	/// <summary>
	/// User acquisition environment
	/// </summary>
	public enum TrackerEnvironment
	{
		/// <summary>
		/// Sandbox
		/// </summary>
		Sandbox = 0,

		/// <summary>
		/// Production
		/// </summary>
		Production = 1
	}
}
