namespace Wellezo.Core.AndroidPermissions.Data
{
	/// <summary>
	/// Names of the runtime permissions the game asks for.
	/// </summary>
	public static class PermissionTypes
	{
		/// <summary>
		/// Writing to shared storage.
		/// </summary>
		public const string PermissionStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
	}
}
