// Stands in for the Unity engine's Shader. Nothing is drawn here: a shader is a name, property
// names get stable ids, and the global shader values and keywords are kept for whoever reads them.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, int> s_propertyIds = new Dictionary<string, int>();
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<int, object> s_globals = new Dictionary<int, object>();
		static readonly HashSet<string> s_keywords = new HashSet<string>();

		public static int globalMaximumLOD { get; set; }

		public bool isSupported
		{
			get { return true; }
		}

		/// <summary>The shader of that name; every name is known here, one shader a name.</summary>
		public static Shader Find(string name)
		{
			Shader shader;
			if (!s_shaders.TryGetValue(name, out shader))
			{
				shader = new Shader();
				shader.name = name;
				s_shaders[name] = shader;
			}
			return shader;
		}

		public static int PropertyToID(string name)
		{
			int id;
			if (!s_propertyIds.TryGetValue(name, out id))
			{
				id = s_propertyIds.Count + 1;
				s_propertyIds[name] = id;
			}
			return id;
		}

		public static void SetGlobalFloat(string name, float value)
		{
			s_globals[PropertyToID(name)] = value;
		}

		public static void SetGlobalVector(string name, Vector4 value)
		{
			s_globals[PropertyToID(name)] = value;
		}

		public static void SetGlobalColor(string name, Color value)
		{
			s_globals[PropertyToID(name)] = value;
		}

		public static void SetGlobalTexture(string name, Texture value)
		{
			s_globals[PropertyToID(name)] = value;
		}

		public static void SetGlobalMatrix(string name, Matrix4x4 value)
		{
			s_globals[PropertyToID(name)] = value;
		}

		public static void EnableKeyword(string keyword)
		{
			s_keywords.Add(keyword);
		}

		public static void DisableKeyword(string keyword)
		{
			s_keywords.Remove(keyword);
		}

		public static bool IsKeywordEnabled(string keyword)
		{
			return s_keywords.Contains(keyword);
		}
	}
}
