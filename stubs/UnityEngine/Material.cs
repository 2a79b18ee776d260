// Stands in for the Unity engine's Material. Nothing is drawn here: a material holds its shader,
// the property values set on it (colors, floats, vectors, textures, matrices, offsets) and its
// keywords, and answers them back.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		static readonly int s_color = Shader.PropertyToID("_Color");
		static readonly int s_mainTex = Shader.PropertyToID("_MainTex");

		Dictionary<int, object> m_values = new Dictionary<int, object>();
		HashSet<string> m_keywords = new HashSet<string>();
		// The material the two sets above were made for: a field-by-field copy of a material
		// (Instantiate) takes its own sets before its first change.
		Material m_setsOwner;

		public Material(Shader shader)
		{
			this.shader = shader;
			name = "";
			m_setsOwner = this;
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			renderQueue = source.renderQueue;
			m_values = new Dictionary<int, object>(source.m_values);
			m_keywords = new HashSet<string>(source.m_keywords);
			m_setsOwner = this;
		}

		void OwnSets()
		{
			if (m_setsOwner != (object)this)
			{
				m_values = new Dictionary<int, object>(m_values);
				m_keywords = new HashSet<string>(m_keywords);
				m_setsOwner = this;
			}
		}

		void Set(int nameID, object value)
		{
			OwnSets();
			m_values[nameID] = value;
		}

		public Shader shader { get; set; }

		public int renderQueue { get; set; }

		public Color color
		{
			get { return GetColor(s_color); }
			set { SetColor(s_color, value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture(s_mainTex); }
			set { Set(s_mainTex, value); }
		}

		public Vector2 mainTextureScale
		{
			get
			{
				object value;
				return m_values.TryGetValue(Shader.PropertyToID("_MainTex_ST.scale"), out value) && value is Vector2 ? (Vector2)value : new Vector2(1f, 1f);
			}
			set { Set(Shader.PropertyToID("_MainTex_ST.scale"), value); }
		}

		T Get<T>(int nameID)
		{
			object value;
			if (m_values.TryGetValue(nameID, out value) && value is T)
			{
				return (T)value;
			}
			return default(T);
		}

		public bool HasProperty(string name)
		{
			return m_values.ContainsKey(Shader.PropertyToID(name));
		}

		public void SetColor(string name, Color value)
		{
			SetColor(Shader.PropertyToID(name), value);
		}

		public void SetColor(int nameID, Color value)
		{
			Set(nameID, value);
		}

		public Color GetColor(string name)
		{
			return GetColor(Shader.PropertyToID(name));
		}

		/// <summary>A color set as a vector reads back as that color.</summary>
		public Color GetColor(int nameID)
		{
			object value;
			if (m_values.TryGetValue(nameID, out value) && value is Vector4)
			{
				Vector4 v = (Vector4)value;
				return new Color(v.x, v.y, v.z, v.w);
			}
			return Get<Color>(nameID);
		}

		public void SetFloat(string name, float value)
		{
			SetFloat(Shader.PropertyToID(name), value);
		}

		public void SetFloat(int nameID, float value)
		{
			Set(nameID, value);
		}

		public void SetVector(string name, Vector4 value)
		{
			SetVector(Shader.PropertyToID(name), value);
		}

		public void SetVector(int nameID, Vector4 value)
		{
			Set(nameID, value);
		}

		public void SetTexture(string name, Texture value)
		{
			Set(Shader.PropertyToID(name), value);
		}

		Texture GetTexture(int nameID)
		{
			return Get<Texture>(nameID);
		}

		public void SetMatrix(int nameID, Matrix4x4 value)
		{
			Set(nameID, value);
		}

		public void SetTextureOffset(string name, Vector2 value)
		{
			Set(Shader.PropertyToID(name + "_ST.offset"), value);
		}

		public void EnableKeyword(string keyword)
		{
			OwnSets();
			m_keywords.Add(keyword);
		}

		public void DisableKeyword(string keyword)
		{
			OwnSets();
			m_keywords.Remove(keyword);
		}

	}
}
