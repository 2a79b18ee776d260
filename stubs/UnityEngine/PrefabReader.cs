// Stands in for the Unity engine: reads a prefab file (Resources/<path>.prefab) into a prefab template,
// a tree of game objects that is not part of the scene (no Awake, Start or Update) and that Instantiate copies.
//
// The file is JSON (comments and trailing commas allowed). An object:
//   {
//     "name": "Root",                 the game object's name (default: the file name)
//     "active": true,                 activeSelf (default true)
//     "tag": "Untagged", "layer": 0,
//     "position": [0, 0, 0],          local position
//     "rotation": [0, 0, 0],          local rotation as Euler angles in degrees
//     "scale": [1, 1, 1],             local scale
//     "components": [
//       { "type": "UILabel",          class name (simple or with namespace)
//         "enabled": true,            for behaviours (default true)
//         "fields": { "name": value, ... } }
//     ],
//     "children": [ { another object }, ... ]
//   }
// A field value is set on the field of that name (any visibility), else on a settable property.
// Values: numbers, strings, true/false; enums by name ("A, B" for flags) or number; vectors, colours,
// rects and other small structs as an array of their fields in order ([x, y, z], [r, g, b, a]) or as an
// object by field name; a quaternion as [x, y, z] Euler angles or [x, y, z, w]; arrays and lists as
// arrays; any other class as an object of its fields. An engine object is given as
//   { "ref": "Child/Grandchild" }            an object of this prefab by path from the root ("" is the
//   { "ref": "Child", "component": "UIButton" }   root); the field's type picks the game object, its
//                                            transform or the component of that type, or "component" names it
//   { "asset": "Textures/Icon" }             an asset loaded with Resources.Load as the field's type
//   { "name": "Open", "length": 0.5 }        an animation clip, a material or an animator's controller
//                                            (a field of that type, "animationClips": [...]), by its members
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	internal static class PrefabReader
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

		sealed class Build
		{
			public GameObject root;
			public string file;
			public readonly List<Action> fixups = new List<Action>();
		}

		internal static GameObject Read(string file)
		{
			JsonDocumentOptions options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), options))
			{
				Build build = new Build { file = file };
				bool was = EngineLoop.s_buildingTemplate;
				EngineLoop.s_buildingTemplate = true;
				try
				{
					build.root = ReadObject(doc.RootElement, null, build, Path.GetFileNameWithoutExtension(file));
					foreach (Action fix in build.fixups)
					{
						fix();
					}
				}
				finally
				{
					EngineLoop.s_buildingTemplate = was;
				}
				return build.root;
			}
		}

		static GameObject ReadObject(JsonElement e, Transform parent, Build build, string defaultName)
		{
			string name = e.TryGetProperty("name", out JsonElement n) ? n.GetString() : defaultName;
			GameObject go = new GameObject(name, true, false);
			if (build.root == null)
			{
				build.root = go;
			}
			if (parent != null)
			{
				go.m_transform.m_parent = parent;
				parent.m_children.Add(go.m_transform);
			}
			if (e.TryGetProperty("active", out JsonElement active))
			{
				go.m_activeSelf = active.GetBoolean();
			}
			if (e.TryGetProperty("tag", out JsonElement tag))
			{
				go.tag = tag.GetString();
			}
			if (e.TryGetProperty("layer", out JsonElement layer))
			{
				go.layer = layer.ValueKind == JsonValueKind.String ? LayerMask.NameToLayer(layer.GetString()) : layer.GetInt32();
			}
			Transform t = go.m_transform;
			if (e.TryGetProperty("position", out JsonElement pos))
			{
				t.m_localPosition = (Vector3)Convert(pos, typeof(Vector3), build);
			}
			if (e.TryGetProperty("rotation", out JsonElement rot))
			{
				t.m_localRotation = (Quaternion)Convert(rot, typeof(Quaternion), build);
			}
			if (e.TryGetProperty("scale", out JsonElement scale))
			{
				t.m_localScale = (Vector3)Convert(scale, typeof(Vector3), build);
			}
			if (e.TryGetProperty("components", out JsonElement comps))
			{
				List<Component> autoAdded = new List<Component>();
				foreach (JsonElement ce in comps.EnumerateArray())
				{
					ReadComponent(ce, go, build, autoAdded);
				}
			}
			if (e.TryGetProperty("children", out JsonElement children))
			{
				foreach (JsonElement ch in children.EnumerateArray())
				{
					ReadObject(ch, t, build, "GameObject");
				}
			}
			return go;
		}

		static void ReadComponent(JsonElement ce, GameObject go, Build build, List<Component> autoAdded)
		{
			string typeName = ce.GetProperty("type").GetString();
			Type type = FindType(typeName);
			if (type == null)
			{
				Debug.LogError("Prefab " + build.file + ": no component class named " + typeName);
				return;
			}
			Component c = autoAdded.Find(a => a.GetType() == type);
			if (c != null)
			{
				autoAdded.Remove(c);
			}
			else
			{
				List<Component> before = new List<Component>(go.m_components);
				c = go.AddComponent(type);
				if (c == null)
				{
					return;
				}
				foreach (Component added in go.m_components)
				{
					if (added != c && !before.Contains(added))
					{
						autoAdded.Add(added);
					}
				}
			}
			if (c is Behaviour b && ce.TryGetProperty("enabled", out JsonElement en))
			{
				b.m_enabled = en.GetBoolean();
			}
			if (ce.TryGetProperty("fields", out JsonElement fields))
			{
				SetMembers(c, fields, build);
			}
		}

		/// <summary>Sets the object's fields (else settable properties) from the JSON object; gives back the object (boxed structs change).</summary>
		static object SetMembers(object target, JsonElement fields, Build build)
		{
			Type type = target.GetType();
			foreach (JsonProperty p in fields.EnumerateObject())
			{
				FieldInfo f = FindField(type, p.Name);
				if (f != null)
				{
					object boxed = target;
					SetLater(p.Value, f.FieldType, build, v => f.SetValue(boxed, v));
					continue;
				}
				PropertyInfo prop = type.GetProperty(p.Name, Flags);
				if (prop != null && prop.CanWrite && prop.GetIndexParameters().Length == 0)
				{
					object boxed = target;
					SetLater(p.Value, prop.PropertyType, build, v => prop.SetValue(boxed, v));
					continue;
				}
				Debug.LogError("Prefab " + build.file + ": " + type.Name + " has no field " + p.Name);
			}
			return target;
		}

		static FieldInfo FindField(Type type, string name)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, Flags | BindingFlags.DeclaredOnly);
				if (f != null && !f.IsInitOnly && !f.IsLiteral)
				{
					return f;
				}
			}
			return null;
		}

		/// <summary>A reference waits until the whole tree exists; other values are set now.</summary>
		static void SetLater(JsonElement e, Type type, Build build, Action<object> set)
		{
			if (e.ValueKind == JsonValueKind.Object && e.TryGetProperty("ref", out _))
			{
				build.fixups.Add(() => set(Convert(e, type, build)));
				return;
			}
			set(Convert(e, type, build));
		}

		static Type FindType(string name)
		{
			Type t;
			if (!s_types.TryGetValue(name, out t))
			{
				t = EngineLoop.FindType(name);
				s_types[name] = t;
			}
			return t;
		}

		static object Convert(JsonElement e, Type type, Build build)
		{
			Type underlying = Nullable.GetUnderlyingType(type);
			if (underlying != null)
			{
				return e.ValueKind == JsonValueKind.Null ? null : Convert(e, underlying, build);
			}
			if (e.ValueKind == JsonValueKind.Null)
			{
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			if (type == typeof(string))
			{
				return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
			}
			if (type == typeof(object))
			{
				return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Number ? (object)e.GetDouble() : e.ValueKind == JsonValueKind.True ? true : e.ValueKind == JsonValueKind.False ? false : e.GetRawText();
			}
			if (type == typeof(bool))
			{
				return e.ValueKind == JsonValueKind.String ? bool.Parse(e.GetString()) : e.GetBoolean();
			}
			if (type.IsEnum)
			{
				if (e.ValueKind == JsonValueKind.String)
				{
					return Enum.Parse(type, e.GetString(), true);
				}
				return Enum.ToObject(type, e.GetInt64());
			}
			if (type.IsPrimitive || type == typeof(decimal))
			{
				string raw = e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
				return System.Convert.ChangeType(double.Parse(raw, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				return ObjectValue(e, type, build);
			}
			if (type == typeof(Quaternion) && e.ValueKind == JsonValueKind.Array && e.GetArrayLength() == 3)
			{
				return Quaternion.Euler((float)e[0].GetDouble(), (float)e[1].GetDouble(), (float)e[2].GetDouble());
			}
			if (type == typeof(Color) && e.ValueKind == JsonValueKind.Array && e.GetArrayLength() == 3)
			{
				return new Color((float)e[0].GetDouble(), (float)e[1].GetDouble(), (float)e[2].GetDouble());
			}
			if (type.IsArray)
			{
				Type et = type.GetElementType();
				Array a = Array.CreateInstance(et, e.GetArrayLength());
				int i = 0;
				foreach (JsonElement item in e.EnumerateArray())
				{
					int index = i++;
					SetLater(item, et, build, v => a.SetValue(v, index));
				}
				return a;
			}
			if (typeof(IList).IsAssignableFrom(type) && type.IsGenericType)
			{
				Type et = type.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(type);
				List<int> slots = new List<int>();
				foreach (JsonElement item in e.EnumerateArray())
				{
					int index = list.Add(et.IsValueType ? Activator.CreateInstance(et) : null);
					SetLater(item, et, build, v => list[index] = v);
				}
				return list;
			}
			object obj = type.IsValueType ? Activator.CreateInstance(type) : Activator.CreateInstance(type, true);
			if (e.ValueKind == JsonValueKind.Array)
			{
				List<FieldInfo> fields = new List<FieldInfo>();
				foreach (FieldInfo f in type.GetFields(Flags))
				{
					if (!f.IsStatic && !f.IsLiteral)
					{
						fields.Add(f);
					}
				}
				fields.Sort((a, b) => a.MetadataToken.CompareTo(b.MetadataToken));
				int i = 0;
				foreach (JsonElement item in e.EnumerateArray())
				{
					if (i < fields.Count)
					{
						FieldInfo f = fields[i++];
						f.SetValue(obj, Convert(item, f.FieldType, build));
					}
				}
				return obj;
			}
			return SetMembers(obj, e, build);
		}

		static object ObjectValue(JsonElement e, Type type, Build build)
		{
			if (e.ValueKind == JsonValueKind.Object && e.TryGetProperty("asset", out JsonElement asset))
			{
				return Resources.Load(asset.GetString(), type);
			}
			if (e.ValueKind == JsonValueKind.Object && type == typeof(AnimationClip) && !e.TryGetProperty("ref", out _))
			{
				return SetMembers(new AnimationClip(), e, build);
			}
			if (e.ValueKind == JsonValueKind.Object && type == typeof(Material) && !e.TryGetProperty("ref", out _))
			{
				return SetMembers(new Material((Shader)null), e, build);
			}
			if (e.ValueKind == JsonValueKind.Object && type == typeof(RuntimeAnimatorController) && !e.TryGetProperty("ref", out _))
			{
				return SetMembers(new RuntimeAnimatorController(), e, build);
			}
			if (e.ValueKind != JsonValueKind.Object || !e.TryGetProperty("ref", out JsonElement r))
			{
				Debug.LogError("Prefab " + build.file + ": an engine object is given as {\"ref\": path} or {\"asset\": path}");
				return null;
			}
			string path = r.GetString();
			Transform t = string.IsNullOrEmpty(path) || path == "." ? build.root.m_transform : build.root.m_transform.Find(path);
			if (t == null)
			{
				Debug.LogError("Prefab " + build.file + ": no object at " + path);
				return null;
			}
			if (e.TryGetProperty("component", out JsonElement comp))
			{
				return t.m_gameObject.GetComponent(comp.GetString());
			}
			if (type.IsAssignableFrom(typeof(GameObject)))
			{
				return t.m_gameObject;
			}
			return t.m_gameObject.GetComponent(type);
		}
	}
}
