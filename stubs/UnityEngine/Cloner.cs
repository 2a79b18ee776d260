// Stands in for the Unity engine: Instantiate. A game object is copied with its whole tree and its
// components' serialized fields (public or [SerializeField]); references to objects inside the copied
// tree point at the copies, references outside it stay. The engine's own components copy all their state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, List<FieldInfo>> s_fields = new Dictionary<Type, List<FieldInfo>>();

		internal static Object Clone(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation, bool worldStays = false)
		{
			if ((object)original == null || original.m_destroyed)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject source = original as GameObject;
			if (source == null && original is Component comp)
			{
				source = comp.m_gameObject;
			}
			if (source == null)
			{
				return CloneLoose(original);
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			bool wasTemplateBuild = EngineLoop.s_buildingTemplate;
			EngineLoop.s_buildingTemplate = false;
			GameObject copy;
			try
			{
				copy = CopyTree(source, null, map);
				foreach (KeyValuePair<Object, Object> pair in map)
				{
					if (pair.Key is Component from && !(from is Transform))
					{
						CopyFields(from, (Component)pair.Value, map);
					}
				}
			}
			finally
			{
				EngineLoop.s_buildingTemplate = wasTemplateBuild;
			}
			copy.name = source.name + "(Clone)";
			Transform t = copy.m_transform;
			if (parent != null)
			{
				t.SetParent(parent, worldStays);
			}
			if (place)
			{
				t.position = position;
				t.rotation = rotation;
			}
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Value is GameObject g)
				{
					g.m_building = false;
				}
			}
			EngineLoop.RefreshActivation(copy);
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name, false, true);
			go.m_activeSelf = source.m_activeSelf;
			go.tag = source.tag;
			go.layer = source.layer;
			go.isStatic = source.isStatic;
			go.hideFlags = source.hideFlags;
			map[source] = go;
			Transform st = source.m_transform;
			Transform t = go.m_transform;
			map[st] = t;
			t.m_localPosition = st.m_localPosition;
			t.m_localRotation = st.m_localRotation;
			t.m_localScale = st.m_localScale;
			if (parent != null)
			{
				t.m_parent = parent;
				parent.m_children.Add(t);
			}
			foreach (Component c in source.m_components)
			{
				if (c is Transform || c.m_destroyed)
				{
					continue;
				}
				Component nc = (Component)RuntimeHelpers.GetUninitializedObject(c.GetType());
				nc.m_gameObject = go;
				ConstructorInfo ctor = c.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				try
				{
					ctor?.Invoke(nc, null);
				}
				catch (TargetInvocationException e)
				{
					EngineLoop.Report(e.InnerException ?? e, go);
				}
				if (c is Behaviour b)
				{
					((Behaviour)nc).m_enabled = b.m_enabled;
				}
				go.m_components.Add(nc);
				nc.OnAttached();
				map[c] = nc;
			}
			foreach (Transform child in st.m_children)
			{
				CopyTree(child.m_gameObject, t, map);
			}
			return go;
		}

		static Object CloneLoose(Object original)
		{
			// Every field is copied here, private and non-serialized ones included, whereas
			// Unity's Instantiate of a ScriptableObject carries over only its serialized fields.
			Object copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
			for (Type t = original.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Flags))
				{
					if (!f.IsLiteral)
					{
						f.SetValue(copy, f.GetValue(original));
					}
				}
			}
			copy.NewIdentity();
			copy.name = original.name + "(Clone)";
			if (copy is ScriptableObject)
			{
				EngineLoop.RegisterLoose(copy);
			}
			return copy;
		}

		/// <summary>Whether a field's value travels with a copy: a script's public or [SerializeField] fields,
		/// every field of the engine's own components.</summary>
		internal static List<FieldInfo> Fields(Type type)
		{
			List<FieldInfo> list;
			if (s_fields.TryGetValue(type, out list))
			{
				return list;
			}
			list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool engineOwn = t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal) && !typeof(MonoBehaviour).IsAssignableFrom(t);
				foreach (FieldInfo f in t.GetFields(Flags))
				{
					if (f.IsLiteral || f.IsInitOnly && !engineOwn)
					{
						continue;
					}
					if (engineOwn || IsSerialized(f))
					{
						list.Add(f);
					}
				}
			}
			s_fields[type] = list;
			return list;
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
			{
				return false;
			}
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false) || IsPublicAutoProperty(f);
		}

		/// <summary>The hidden field of a public auto-property (what a prefab file or a caller set through it travels too).</summary>
		static bool IsPublicAutoProperty(FieldInfo f)
		{
			// Unity serializes no property, so a public auto-property's backing field travels with
			// a copy there only when marked [field: SerializeField]; here a public getter is
			// enough.
			if (!f.Name.StartsWith("<", StringComparison.Ordinal) || !f.Name.EndsWith(">k__BackingField", StringComparison.Ordinal))
			{
				return false;
			}
			string name = f.Name.Substring(1, f.Name.IndexOf('>') - 1);
			PropertyInfo p = f.DeclaringType.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
			return p != null && p.GetMethod != null && p.GetMethod.IsPublic;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(from.GetType()))
			{
				object v = f.GetValue(from);
				bool engineOwn = f.DeclaringType.Namespace != null && f.DeclaringType.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal);
				object copied;
				if (CopyValue(v, f.FieldType, map, 0, engineOwn, out copied))
				{
					f.SetValue(to, copied);
				}
			}
		}

		/// <summary>The value for the copy; false when the type is not one that is copied (the copy keeps its own).</summary>
		static bool CopyValue(object v, Type type, Dictionary<Object, Object> map, int depth, bool any, out object result)
		{
			result = null;
			if (v == null)
			{
				return true;
			}
			if (v is Object o)
			{
				Object mapped;
				result = map.TryGetValue(o, out mapped) ? mapped : o;
				return true;
			}
			Type vt = v.GetType();
			if (vt.IsPrimitive || vt.IsEnum || v is string || v is decimal)
			{
				result = v;
				return true;
			}
			if (depth > 10)
			{
				return false;
			}
			if (vt.IsArray)
			{
				Array src = (Array)v;
				Type et = vt.GetElementType();
				if (src.Rank != 1)
				{
					// A multidimensional array is shallow-copied here, whereas Unity does not
					// serialize such arrays, so a script's copy would keep its own.
					result = src.Clone();
					return true;
				}
				Array dst = Array.CreateInstance(et, src.Length);
				for (int i = 0; i < src.Length; i++)
				{
					object e;
					if (!CopyValue(src.GetValue(i), et, map, depth + 1, any, out e))
					{
						return false;
					}
					dst.SetValue(e, i);
				}
				result = dst;
				return true;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)v;
				IList dst = (IList)Activator.CreateInstance(vt);
				Type et = vt.GetGenericArguments()[0];
				foreach (object item in src)
				{
					object e;
					if (!CopyValue(item, et, map, depth + 1, any, out e))
					{
						return false;
					}
					dst.Add(e);
				}
				result = dst;
				return true;
			}
			bool engineType = vt.Namespace != null && vt.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal);
			if (v is IDictionary dict && !vt.IsArray)
			{
				ConstructorInfo dctor = vt.GetConstructor(Type.EmptyTypes);
				if (dctor == null || !any)
				{
					return false;
				}
				IDictionary copyDict = (IDictionary)dctor.Invoke(null);
				foreach (DictionaryEntry entry in dict)
				{
					object value;
					if (!CopyValue(entry.Value, typeof(object), map, depth + 1, any, out value))
					{
						value = entry.Value;
					}
					copyDict[entry.Key] = value;
				}
				result = copyDict;
				return true;
			}
			bool serializable = vt.IsDefined(typeof(SerializableAttribute), false) || engineType;
			if (serializable && !typeof(Delegate).IsAssignableFrom(vt))
			{
				// A struct is copied whole here, every field with it, while Unity carries over
				// only the public or [SerializeField] fields of a script's serializable struct.
				object copy = vt.IsValueType ? v : RuntimeHelpers.GetUninitializedObject(vt);
				if (!vt.IsValueType)
				{
					ConstructorInfo ctor = vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
					ctor?.Invoke(copy, null);
				}
				for (Type t = vt; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(Flags))
					{
						if (f.IsStatic || f.IsLiteral || !(vt.IsValueType || engineType || IsSerialized(f)))
						{
							continue;
						}
						object e;
						if (CopyValue(f.GetValue(v), f.FieldType, map, depth + 1, any, out e))
						{
							f.SetValue(copy, e);
						}
					}
				}
				result = copy;
				return true;
			}
			if (any)
			{
				result = v;
				return true;
			}
			return false;
		}
	}
}
