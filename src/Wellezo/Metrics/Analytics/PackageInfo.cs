namespace Wellezo.Metrics.Analytics
{
	/// <summary>
	/// Metrics package.
	/// </summary>
	public static class PackageInfo
	{
		/// <summary>
		/// The name of the package.
		/// </summary>
		public const string PackageName = "Wellezo.Metrics.Analytics";

		/// <summary>
		/// The package version.
		/// </summary>
		public const string PackageVersion = "0.9.1";
	}
}
