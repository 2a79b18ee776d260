/*
 * Constant name and version string identifying the tasks package.
 */
namespace Wellezo.Core.Tasks
{
	public static class PackageInfo
	{
		public const string PackageName = "Wellezo.Core.Tasks";
		public const string PackageVersion = "1.0.18";
	}
}
