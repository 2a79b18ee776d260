using System;

/// <summary>
/// Class checks by name, for data that names a class as a string.
/// </summary>
public static class SVClassHelper
{
	/// <summary>
	/// True when the object's class, or one of its base classes, has the given name (with or
	/// without its namespace).
	/// </summary>
	public static bool IsOfTypeRepresentedByString(object obj, string className)
	{
		if (obj == null || string.IsNullOrEmpty(className))
		{
			return false;
		}
		for (Type type = obj.GetType(); type != null; type = type.BaseType)
		{
			if (type.Name == className || type.FullName == className)
			{
				return true;
			}
		}
		return false;
	}
}
