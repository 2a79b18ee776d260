using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Applies the experiments' overrides to the game data: each value an experiment overrides (the
/// proto's id, the field path and the value) is written into the proto through the serializer's
/// OverrideValue for its type, and then raised as overrode, with the name of the field written.
/// </summary>
public static class GameExperimentOverrideManager
{
	public delegate void OnOverrodeValueHandler(string id, string path, string overrideValue, string fieldName);

	/// <summary>
	/// Raised after an override has been written into the game data.
	/// </summary>
	public static event OnOverrodeValueHandler OnOverrodeValue;

	// The serializer's OverrideValue by the proto type it writes.
	private static Dictionary<Type, MethodInfo> _overriders;

	/// <summary>
	/// Starts listening to the experiments' overrides (once the game data is loaded).
	/// </summary>
	public static void Initialize()
	{
		SVExperimentManagerBase.OnOverrideValue -= OverrideValue;
		SVExperimentManagerBase.OnOverrideValue += OverrideValue;
	}

	private static void OverrideValue(string id, string path, string overrideValue)
	{
		ProtoData proto = PelneVexDatabase.GetDataByID(id);
		if (proto == null)
		{
			SVDebugLog.SplunkLog("GameExperimentOverrideManager: no data " + id + " for the override of " + path);
			return;
		}
		MethodInfo overrider = FindOverrider(proto.GetType());
		if (overrider == null)
		{
			SVDebugLog.SplunkLog("GameExperimentOverrideManager: " + proto.GetType().Name + " takes no overrides (" + id + " " + path + ")");
			return;
		}
		string fieldName = (string)overrider.Invoke(null, new object[] { proto, path, overrideValue });
		if (fieldName != null && OnOverrodeValue != null)
		{
			OnOverrodeValue(id, path, overrideValue, fieldName);
		}
	}

	/// <summary>
	/// The OverrideValue of the type, or of its nearest base type that has one.
	/// </summary>
	private static MethodInfo FindOverrider(Type type)
	{
		if (_overriders == null)
		{
			_overriders = new Dictionary<Type, MethodInfo>();
			foreach (MethodInfo method in typeof(PelneVexSerializer2Overrides).GetMethods(BindingFlags.Public | BindingFlags.Static))
			{
				ParameterInfo[] parameters = method.GetParameters();
				if (method.Name == "OverrideValue" && parameters.Length == 3 && parameters[1].ParameterType == typeof(string) && method.ReturnType == typeof(string))
				{
					_overriders[parameters[0].ParameterType] = method;
				}
			}
		}
		for (Type t = type; t != null; t = t.BaseType)
		{
			MethodInfo method;
			if (_overriders.TryGetValue(t, out method))
			{
				return method;
			}
		}
		return null;
	}
}
