// Stands in for the Unity engine's Renderer. Nothing is drawn here: a renderer holds whether it is
// on and its materials, and gives its world bounds from the mesh it shows.
namespace UnityEngine
{
	public class Renderer : Component
	{
		// Replaced, never changed in place: a copy of this renderer may share the array.
		Material[] m_Materials = new Material[0];
		bool m_Enabled = true;
		bool m_instanced;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		/// <summary>True while on and in an active object (no camera culls anything here).</summary>
		public bool isVisible
		{
			get { return m_Enabled && gameObject != null && gameObject.activeInHierarchy; }
		}

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				Material[] materials = (Material[])m_Materials.Clone();
				if (materials.Length == 0)
				{
					materials = new Material[1];
				}
				materials[0] = value;
				m_Materials = materials;
				m_instanced = false;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set
			{
				m_Materials = value != null ? (Material[])value.Clone() : new Material[0];
				m_instanced = false;
			}
		}

		/// <summary>This renderer's own copy of its first material, made on first use.</summary>
		public Material material
		{
			get
			{
				Instance();
				return sharedMaterial;
			}
			set
			{
				sharedMaterial = value;
				m_instanced = true;
			}
		}

		/// <summary>This renderer's own copies of its materials, made on first use.</summary>
		public Material[] materials
		{
			get
			{
				Instance();
				return sharedMaterials;
			}
			set
			{
				sharedMaterials = value;
				m_instanced = true;
			}
		}

		void Instance()
		{
			if (m_instanced)
			{
				return;
			}
			Material[] materials = (Material[])m_Materials.Clone();
			for (int i = 0; i < materials.Length; i++)
			{
				if (materials[i] != null)
				{
					Material copy = new Material(materials[i]);
					copy.name = materials[i].name + " (Instance)";
					materials[i] = copy;
				}
			}
			m_Materials = materials;
			m_instanced = true;
		}

		/// <summary>The mesh this renderer shows, if any.</summary>
		internal virtual Mesh DrawnMesh
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				return filter != null ? filter.sharedMesh : null;
			}
		}

		/// <summary>The world box around the shown mesh (a point at the object when it has none).</summary>
		public Bounds bounds
		{
			get
			{
				Mesh mesh = DrawnMesh;
				if (mesh == null)
				{
					return new Bounds(transform.position, Vector3.zero);
				}
				return WorldBounds.Of(transform, mesh.bounds);
			}
		}
	}
}
