// Stands in for the Unity engine: the base of every engine object (name, identity, the null
// semantics of a destroyed object, Instantiate, Destroy, FindObjectOfType).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextId = 1;

		int m_id = s_nextId++;
		string m_name;
		internal bool m_destroyed;

		/// <summary>A copy made field by field takes a new identity.</summary>
		internal void NewIdentity()
		{
			m_id = s_nextId++;
			m_destroyed = false;
		}

		public string name
		{
			get
			{
				if (this is Component c && c.m_gameObject != null)
				{
					return c.m_gameObject.name;
				}
				return m_name;
			}
			set
			{
				if (this is Component c && c.m_gameObject != null)
				{
					c.m_gameObject.name = value;
					return;
				}
				m_name = value;
			}
		}

		public HideFlags hideFlags { get; set; }

		public override int GetHashCode()
		{
			return m_id;
		}

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object))
			{
				return false;
			}
			return this == (Object)other;
		}

		public override string ToString()
		{
			return (name ?? "") + " (" + GetType().FullName + ")";
		}

		static bool IsAlive(Object o)
		{
			return (object)o != null && !o.m_destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !IsAlive(a);
			bool bNull = !IsAlive(b);
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object exists)
		{
			return IsAlive(exists);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!IsAlive(obj))
			{
				return;
			}
			EngineLoop.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			DestroyImmediate(obj, false);
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (!IsAlive(obj))
			{
				return;
			}
			// allowDestroyingAssets is ignored, so any live object is destroyed at once; Unity
			// refuses to destroy an asset unless it is true.
			EngineLoop.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if (!IsAlive(target))
			{
				return;
			}
			GameObject go = target as GameObject;
			if (go == null && target is Component c)
			{
				go = c.gameObject;
			}
			if (go != null)
			{
				go.transform.root.gameObject.m_dontDestroy = true;
			}
		}

		/// <summary>Called on an object that is being destroyed: components and game objects override it.</summary>
		internal virtual void DestroyInternal()
		{
			m_destroyed = true;
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original, null, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, null, true, position, rotation);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			return Cloner.Clone(original, parent, true, position, rotation);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return Cloner.Clone(original, parent, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			return Cloner.Clone(original, parent, false, Vector3.zero, Quaternion.identity, instantiateInWorldSpace);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation, parent);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, parent);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Instantiate((Object)original, parent, worldPositionStays);
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in EngineLoop.FindObjects(type, false))
			{
				return o;
			}
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		/// <summary>
		/// As the engine's, the array is of the type asked for, so callers may cast it to that type's array.
		/// </summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = EngineLoop.FindObjects(type, false);
			Object[] result = typeof(Object).IsAssignableFrom(type) ? (Object[])Array.CreateInstance(type, found.Count) : new Object[found.Count];
			found.CopyTo(result);
			return result;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<Object> found = EngineLoop.FindObjects(typeof(T), false);
			T[] result = new T[found.Count];
			for (int i = 0; i < found.Count; i++)
			{
				result[i] = (T)found[i];
			}
			return result;
		}
	}
}
