using System;
using System.Collections.Generic;

namespace Wellezo.Core.AndroidPermissions
{
	/// <summary>
	/// Holds the permissions controller. This build runs where no runtime permission is asked
	/// for, so the controller reports every permission as granted and a request grants at once.
	/// </summary>
	public static class AndroidPermissionsHelper
	{
		/// <summary>
		/// The controller; null until Initialize.
		/// </summary>
		public static IAndroidPermissions Controller { get; private set; }

		public static void Initialize()
		{
			if (Controller == null)
			{
				Controller = new GrantedPermissions();
			}
		}

		/// <summary>
		/// Whether a request's result grants every permission it names; an empty or null result
		/// grants nothing.
		/// </summary>
		public static bool ValidatePermissions(Dictionary<string, bool> permissionsResult)
		{
			if (permissionsResult == null || permissionsResult.Count == 0)
			{
				return false;
			}
			foreach (var granted in permissionsResult.Values)
			{
				if (!granted)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Permissions on a platform without runtime permissions: all granted.
		/// </summary>
		private sealed class GrantedPermissions : IAndroidPermissions
		{
			public bool CheckPermission(string permission)
			{
				return true;
			}

			public void RequestPermissions(string[] permissions, Action<Dictionary<string, bool>> callback)
			{
				var result = new Dictionary<string, bool>();
				foreach (var permission in permissions)
				{
					result[permission] = true;
				}
				callback(result);
			}
		}
	}
}
