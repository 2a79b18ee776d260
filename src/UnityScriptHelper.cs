using System;
using System.Reflection;

/// <summary>
/// Reflection over the game's scripts.
/// </summary>
public static class UnityScriptHelper
{
	/// <summary>
	/// Every assembly loaded now.
	/// </summary>
	public static Assembly[] Assemblies
	{
		get { return AppDomain.CurrentDomain.GetAssemblies(); }
	}
}
