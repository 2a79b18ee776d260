/*
 * Constant name and version string identifying the Unity utility package.
 */
namespace Wellezo.Core.UnityUtil
{
	public static class PackageInfo
	{
		public const string PackageName = "Wellezo.Core.UnityUtil";

		public const string PackageVersion = "1.0.30";
	}
}
