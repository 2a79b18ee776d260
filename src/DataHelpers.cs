using System;
using System.Reflection;

/// <summary>
/// Helpers for data entries that name other entries: a boost config's target list, and values
/// read from the targeted entries.
/// </summary>
public static class DataHelpers
{
	/// <summary>
	/// True when the config's target (one id, or several separated by commas) names the id.
	/// </summary>
	public static bool DoesTarget(ProtoBoostConfig config, string id)
	{
		if (config == null || string.IsNullOrEmpty(config.target) || string.IsNullOrEmpty(id))
		{
			return false;
		}
		foreach (string target in config.target.Split(','))
		{
			if (target.Trim() == id)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The value of the named field (the string, without a leading '.') of the first entry among
	/// the ids that has it; the string itself when none has.
	/// </summary>
	public static object GetReplacementForStringAndIDs(string fieldName, string[] ids)
	{
		string name = fieldName.TrimStart('.', ':', '_');
		foreach (string id in ids)
		{
			if (string.IsNullOrEmpty(id))
			{
				continue;
			}
			ProtoData data = PelneVexDatabase.GetDataByID(id);
			if (data == null)
			{
				continue;
			}
			Type type = data.GetType();
			FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.Instance);
			if (field != null)
			{
				return field.GetValue(data);
			}
			PropertyInfo property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
			if (property != null)
			{
				return property.GetValue(data, null);
			}
		}
		return fieldName;
	}
}
