using System;
using System.Collections.Generic;

namespace Wellezo.Core.AndroidPermissions
{
	/// <summary>
	/// Checks and asks for runtime permissions (see <see cref="Data.PermissionTypes"/>).
	/// </summary>
	public interface IAndroidPermissions
	{
		/// <summary>
		/// Whether the permission is granted.
		/// </summary>
		bool CheckPermission(string permission);

		/// <summary>
		/// Asks for the permissions; the callback gets each permission with whether it was granted.
		/// </summary>
		void RequestPermissions(string[] permissions, Action<Dictionary<string, bool>> callback);
	}
}
