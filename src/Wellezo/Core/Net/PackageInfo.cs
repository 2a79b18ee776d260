/*
 * Constant name and version string identifying the networking package.
 */
namespace Wellezo.Core.Net
{
	public static class PackageInfo
	{
		public const string PackageName = "Wellezo.Core.Net";
		
		public const string PackageVersion = "1.1.18";
	}
}
