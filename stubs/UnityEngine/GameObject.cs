// Stands in for the Unity engine: an object of the scene holding a Transform and components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		/// <summary>The state the components last saw (Awake/OnEnable or OnDisable delivered).</summary>
		internal bool m_activeSeen;
		internal bool m_dontDestroy;
		/// <summary>A prefab template (loaded by Resources): no life cycle, not in the scene.</summary>
		internal bool m_template;
		/// <summary>Under construction (Instantiate): the life cycle waits until the copy is complete.</summary>
		internal bool m_building;
		string m_tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, EngineLoop.s_buildingTemplate, false)
		{
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components)
			{
				AddComponent(t);
			}
		}

		internal GameObject(string name, bool template, bool building)
		{
			base.name = name;
			m_template = template;
			m_building = building;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			if (!template)
			{
				m_activeSeen = !building;
				EngineLoop.Register(this);
			}
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		/// <summary>
		/// Any integer is stored, with no range check; Unity rejects layers outside 0 to 31.
		/// </summary>
		public int layer { get; set; }

		public bool isStatic { get; set; }

		public string tag
		{
			get { return m_tag; }
			// Any string is stored, including one never defined as a tag; Unity throws for a tag
			// that is not defined in its tag list.
			set { m_tag = value; }
		}

		public bool activeSelf
		{
			get { return m_activeSelf; }
		}

		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		/// <summary>Active itself and all its parents (whether live or a template).</summary>
		internal bool ChainActive
		{
			get
			{
				for (Transform t = m_transform; t != null; t = t.m_parent)
				{
					if (!t.m_gameObject.m_activeSelf)
					{
						return false;
					}
				}
				return true;
			}
		}

		public bool activeInHierarchy
		{
			get { return !m_destroyed && !m_template && ChainActive; }
		}

		/// <summary>Whether the components should be awake and enabled now.</summary>
		internal bool Live
		{
			get { return !m_destroyed && !m_template && !m_building && ChainActive; }
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value)
			{
				return;
			}
			m_activeSelf = value;
			EngineLoop.RefreshActivation(this);
		}

		public bool CompareTag(string tag)
		{
			// This is a plain string comparison, so an undefined tag simply gives false; Unity
			// logs an error for a tag that is not defined.
			return m_tag == tag;
		}

		// ---- components ----

		public Component AddComponent(Type componentType)
		{
			return EngineLoop.AddComponent(this, componentType);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)EngineLoop.AddComponent(this, typeof(T));
		}

		public Component AddComponent(string className)
		{
			Type t = EngineLoop.FindType(className);
			return t != null ? AddComponent(t) : null;
		}

		static bool Matches(Component c, Type type)
		{
			return (object)c != null && !c.m_destroyed && type.IsInstanceOfType(c);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (Matches(c, type))
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>()
		{
			object c = GetComponent(typeof(T));
			return c == null ? default(T) : (T)c;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_components)
			{
				if ((object)c != null && !c.m_destroyed)
				{
					for (Type t = c.GetType(); t != null; t = t.BaseType)
					{
						if (t.Name == type || t.FullName == type)
						{
							return c;
						}
					}
				}
			}
			return null;
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in m_components)
			{
				if (Matches(c, type))
				{
					list.Add(c);
				}
			}
			return list.ToArray();
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			GetComponents<T>(list);
			return list.ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (Component c in m_components)
			{
				if (Matches(c, typeof(T)))
				{
					results.Add((T)(object)c);
				}
			}
		}

		internal void CollectInChildren(Type type, bool includeInactive, List<Component> into, bool firstOnly)
		{
			if (!includeInactive && !ChainActive)
			{
				return;
			}
			foreach (Component c in m_components)
			{
				if (Matches(c, type))
				{
					into.Add(c);
					if (firstOnly)
					{
						return;
					}
				}
			}
			foreach (Transform child in m_transform.m_children.ToArray())
			{
				child.m_gameObject.CollectInChildren(type, includeInactive, into, firstOnly);
				if (firstOnly && into.Count > 0)
				{
					return;
				}
			}
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentInChildren(type, false);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(type, includeInactive, list, true);
			return list.Count > 0 ? list[0] : null;
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			object c = GetComponentInChildren(typeof(T), includeInactive);
			return c == null ? default(T) : (T)c;
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren(type, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(type, includeInactive, list, false);
			return list.ToArray();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			GetComponentsInChildren<T>(includeInactive, list);
			return list.ToArray();
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			List<Component> list = new List<Component>();
			CollectInChildren(typeof(T), includeInactive, list, false);
			foreach (Component c in list)
			{
				results.Add((T)(object)c);
			}
		}

		public void GetComponentsInChildren<T>(List<T> results)
		{
			GetComponentsInChildren<T>(false, results);
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_transform; t != null; t = t.m_parent)
			{
				if (t.m_gameObject.ChainActive)
				{
					Component c = t.m_gameObject.GetComponent(type);
					if (c != null)
					{
						return c;
					}
				}
			}
			return null;
		}

		public T GetComponentInParent<T>()
		{
			object c = GetComponentInParent(typeof(T));
			return c == null ? default(T) : (T)c;
		}

		// ---- messages ----

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = Messages.Send(this, methodName, value, true);
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void BroadcastMessage(string methodName)
		{
			BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = false;
			foreach (Transform t in m_transform.AllInTree())
			{
				received |= Messages.Send(t.m_gameObject, methodName, parameter, true);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
			}
		}

		// ---- finding ----

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			bool fromRoot = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in EngineLoop.LiveObjects())
			{
				if (!go.activeInHierarchy || go.name != parts[parts.Length - 1])
				{
					continue;
				}
				Transform t = go.m_transform;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0; i--)
				{
					t = t.m_parent;
					if (t == null || t.m_gameObject.name != parts[i])
					{
						ok = false;
						break;
					}
				}
				if (ok && fromRoot && t.m_parent != null)
				{
					ok = false;
				}
				if (ok)
				{
					return go;
				}
			}
			return null;
		}

		internal override void DestroyInternal()
		{
			base.DestroyInternal();
		}
	}
}
