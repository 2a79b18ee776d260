using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// The methods and property getters of view models, looked up by name once per view model type.
/// The cache can be filled ahead on another thread (Build); a lookup that misses fills it then.
/// </summary>
public class ViewModelMethodCache
{
	const BindingFlags kFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;

	readonly object _lock = new object();
	readonly Dictionary<Type, Dictionary<string, MethodInfo>> _functions = new Dictionary<Type, Dictionary<string, MethodInfo>>();
	readonly Dictionary<Type, Dictionary<string, MethodInfo>> _properties = new Dictionary<Type, Dictionary<string, MethodInfo>>();

	/// <summary>
	/// The method of the caller's type with the given name, or null.
	/// </summary>
	public MethodInfo GetFunctionInfo(ViewModelBase caller, string functionName)
	{
		if (caller == null || string.IsNullOrEmpty(functionName))
		{
			return null;
		}
		MethodInfo method;
		Dictionary<string, MethodInfo> functions = Functions(caller.GetType());
		lock (_lock)
		{
			functions.TryGetValue(functionName, out method);
		}
		return method;
	}

	/// <summary>
	/// The getter of the caller's property with the given name, or null.
	/// </summary>
	public MethodInfo GetPropertyInfo(ViewModelBase caller, string propertyName)
	{
		if (caller == null || string.IsNullOrEmpty(propertyName))
		{
			return null;
		}
		MethodInfo getter;
		Dictionary<string, MethodInfo> properties = Properties(caller.GetType());
		lock (_lock)
		{
			properties.TryGetValue(propertyName, out getter);
		}
		return getter;
	}

	/// <summary>
	/// Fills the cache for the given view model types.
	/// </summary>
	public void Build(IEnumerable<Type> types)
	{
		foreach (Type type in types)
		{
			Functions(type);
			Properties(type);
		}
	}

	Dictionary<string, MethodInfo> Functions(Type type)
	{
		lock (_lock)
		{
			Dictionary<string, MethodInfo> functions;
			if (_functions.TryGetValue(type, out functions))
			{
				return functions;
			}
			functions = new Dictionary<string, MethodInfo>();
			foreach (MethodInfo method in type.GetMethods(kFlags))
			{
				// The most derived method of a name wins; GetMethods lists the type's own first.
				if (!functions.ContainsKey(method.Name))
				{
					functions.Add(method.Name, method);
				}
			}
			_functions[type] = functions;
			return functions;
		}
	}

	Dictionary<string, MethodInfo> Properties(Type type)
	{
		lock (_lock)
		{
			Dictionary<string, MethodInfo> properties;
			if (_properties.TryGetValue(type, out properties))
			{
				return properties;
			}
			properties = new Dictionary<string, MethodInfo>();
			foreach (PropertyInfo property in type.GetProperties(kFlags))
			{
				MethodInfo getter = property.GetGetMethod(true);
				if (getter != null && !properties.ContainsKey(property.Name))
				{
					properties.Add(property.Name, getter);
				}
			}
			_properties[type] = properties;
			return properties;
		}
	}
}
