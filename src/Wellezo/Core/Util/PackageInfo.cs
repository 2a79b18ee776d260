namespace Wellezo.Core.Util
{
	/// <summary>
	/// PackageInfo for the Wellezo.Core.Util package.
	/// 
	/// This provides discoverability of version and name for the Wellezo.Core.Util package.
	/// </summary>
	public static class PackageInfo
	{
		/// <summary>
		/// The name of the Wellezo.Core.Util package.
		/// </summary>
		public const string PackageName = "Wellezo.Core.Util";

		/// <summary>
		/// The version of the Wellezo.Core.Util package.
		/// </summary>
		public const string PackageVersion = "1.1.27";
	}
}
