namespace Wellezo.Core.Platform
{
	/// <summary>
	/// Platform PackageInfo.
	/// </summary>
	public static class PackageInfo
	{
		/// <summary>
		/// The name of the package.
		/// </summary>
		public const string PackageName = "Wellezo.Core.Platform";

		/// <summary>
		/// The DRAVALIN package version.
		/// </summary>
		public const string PackageVersion = "0.1.2";
	}
}
