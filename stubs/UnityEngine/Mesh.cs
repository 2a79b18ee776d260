// Stands in for the Unity engine's Mesh: vertex data held in arrays (positions, uvs, colors,
// normals, triangles), with bounds and normals computed from them. Nothing is drawn.
namespace UnityEngine
{
	public class Mesh : Object
	{
		Vector3[] m_vertices = new Vector3[0];
		Vector3[] m_normals = new Vector3[0];
		Vector2[] m_uv = new Vector2[0];
		Vector2[] m_uv2 = new Vector2[0];
		Color[] m_colors = new Color[0];
		int[] m_triangles = new int[0];

		public Mesh()
		{
			name = "";
			subMeshCount = 1;
		}

		internal Mesh Copy()
		{
			Mesh copy = new Mesh();
			copy.name = name + " Instance";
			copy.m_vertices = (Vector3[])m_vertices.Clone();
			copy.m_normals = (Vector3[])m_normals.Clone();
			copy.m_uv = (Vector2[])m_uv.Clone();
			copy.m_uv2 = (Vector2[])m_uv2.Clone();
			copy.m_colors = (Color[])m_colors.Clone();
			copy.m_triangles = (int[])m_triangles.Clone();
			copy.bounds = bounds;
			copy.subMeshCount = subMeshCount;
			return copy;
		}

		public int subMeshCount { get; set; }

		/// <summary>True: every mesh's data is held in memory here.</summary>
		public bool isReadable
		{
			// Fixed at true for every mesh, whereas Unity gives false for a mesh whose data is not
			// kept readable on the CPU.
			get { return true; }
		}

		/// <summary>
		/// Internal here, so scripts can neither read nor set a mesh's bounds, as they can through
		/// Unity's public property.
		/// </summary>
		internal Bounds bounds { get; set; }

		public int vertexCount
		{
			get { return m_vertices.Length; }
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])m_vertices.Clone(); }
			set { m_vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}

		public Vector3[] normals
		{
			get { return (Vector3[])m_normals.Clone(); }
			set { m_normals = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])m_uv.Clone(); }
			set { m_uv = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
		}

		public Vector2[] uv2
		{
			get { return (Vector2[])m_uv2.Clone(); }
			set { m_uv2 = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
		}

		public Color[] colors
		{
			get { return (Color[])m_colors.Clone(); }
			set { m_colors = value != null ? (Color[])value.Clone() : new Color[0]; }
		}

		public Color32[] colors32
		{
			get
			{
				Color32[] result = new Color32[m_colors.Length];
				for (int i = 0; i < result.Length; i++)
				{
					result[i] = m_colors[i];
				}
				return result;
			}
			set
			{
				m_colors = new Color[value != null ? value.Length : 0];
				for (int i = 0; i < m_colors.Length; i++)
				{
					m_colors[i] = value[i];
				}
			}
		}

		public int[] triangles
		{
			get { return (int[])m_triangles.Clone(); }
			// This setter only copies the array: Unity also checks every index against the vertex
			// count and recalculates the bounds on assignment, and neither happens here.
			set { m_triangles = value != null ? (int[])value.Clone() : new int[0]; }
		}

		public void Clear()
		{
			m_vertices = new Vector3[0];
			m_normals = new Vector3[0];
			m_uv = new Vector2[0];
			m_uv2 = new Vector2[0];
			m_colors = new Color[0];
			m_triangles = new int[0];
			bounds = new Bounds();
		}

		/// <summary>The box around the vertices.</summary>
		public void RecalculateBounds()
		{
			if (m_vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(m_vertices[0], Vector3.zero);
			for (int i = 1; i < m_vertices.Length; i++)
			{
				b.Encapsulate(m_vertices[i]);
			}
			bounds = b;
		}

		/// <summary>Each vertex's normal: the normalized sum of the face normals of its triangles.</summary>
		public void RecalculateNormals()
		{
			Vector3[] sums = new Vector3[m_vertices.Length];
			for (int t = 0; t + 2 < m_triangles.Length; t += 3)
			{
				int a = m_triangles[t];
				int b = m_triangles[t + 1];
				int c = m_triangles[t + 2];
				Vector3 face = Vector3.Cross(m_vertices[b] - m_vertices[a], m_vertices[c] - m_vertices[a]);
				sums[a] += face;
				sums[b] += face;
				sums[c] += face;
			}
			for (int i = 0; i < sums.Length; i++)
			{
				sums[i] = sums[i].normalized;
			}
			m_normals = sums;
		}
	}
}
