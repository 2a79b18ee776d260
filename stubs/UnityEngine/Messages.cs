// Stands in for the Unity engine: calls script methods by name (life cycle messages, SendMessage, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string), MethodInfo[]> s_cache = new Dictionary<(Type, string), MethodInfo[]>();

		/// <summary>The methods named so on the type or its nearest base that declares one, with at most one parameter.</summary>
		internal static MethodInfo[] Find(Type type, string name)
		{
			MethodInfo[] found;
			if (s_cache.TryGetValue((type, name), out found))
			{
				return found;
			}
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Flags))
				{
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition && !m.IsAbstract)
					{
						list.Add(m);
					}
				}
				if (list.Count > 0)
				{
					break;
				}
			}
			found = list.ToArray();
			s_cache[(type, name)] = found;
			return found;
		}

		static MethodInfo Pick(MethodInfo[] methods, object value, bool hasValue)
		{
			MethodInfo none = null;
			MethodInfo one = null;
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0)
				{
					none = none ?? m;
				}
				else if (value == null ? !ps[0].ParameterType.IsValueType || Nullable.GetUnderlyingType(ps[0].ParameterType) != null : ps[0].ParameterType.IsInstanceOfType(value))
				{
					one = one ?? m;
				}
			}
			if (hasValue && value != null)
			{
				return one ?? none;
			}
			return none ?? one;
		}

		/// <summary>Calls the method; a returned enumerator starts as a coroutine. False when there is no such method.</summary>
		internal static bool Call(Object target, string name, object value, bool hasValue)
		{
			MethodInfo m = Pick(Find(target.GetType(), name), value, hasValue);
			if (m == null)
			{
				return false;
			}
			object result = Invoke(target, m, value);
			if (result is IEnumerator routine && target is MonoBehaviour mb)
			{
				EngineLoop.StartCoroutine(mb, routine, name);
			}
			return true;
		}

		/// <summary>Calls the method and gives back what it returned (null when there is none).</summary>
		internal static object CallForResult(Object target, string name, object value)
		{
			MethodInfo m = Pick(Find(target.GetType(), name), value, value != null);
			return m == null ? null : Invoke(target, m, value);
		}

		internal static object Invoke(object target, MethodInfo m, object value)
		{
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				if (value == null && ps[0].ParameterType.IsValueType)
				{
					value = Activator.CreateInstance(ps[0].ParameterType);
				}
				args = new object[] { value };
			}
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				EngineLoop.Report(e.InnerException ?? e, target as Object);
				return null;
			}
		}

		/// <summary>SendMessage to one game object: every script on it that has the method.</summary>
		internal static bool Send(GameObject go, string name, object value, bool hasValue)
		{
			if (!go.activeInHierarchy)
			{
				return false;
			}
			bool received = false;
			foreach (Component c in go.m_components.ToArray())
			{
				if (c is MonoBehaviour && !c.m_destroyed)
				{
					received |= Call(c, name, value, hasValue);
				}
			}
			return received;
		}

		/// <summary>A delegate for a parameterless life cycle method of the script, or null.</summary>
		internal static Action Bind(MonoBehaviour target, string name)
		{
			foreach (MethodInfo m in Find(target.GetType(), name))
			{
				if (m.GetParameters().Length == 0 && m.ReturnType == typeof(void))
				{
					return (Action)Delegate.CreateDelegate(typeof(Action), target, m);
				}
			}
			return null;
		}
	}
}
