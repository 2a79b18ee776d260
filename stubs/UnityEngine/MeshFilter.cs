// Stands in for the Unity engine's MeshFilter: holds the mesh of its object; mesh gives this
// filter's own copy of it.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		Mesh m_Mesh;
		bool m_instanced;

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set
			{
				m_Mesh = value;
				m_instanced = false;
			}
		}

		public Mesh mesh
		{
			get
			{
				if (!m_instanced)
				{
					m_Mesh = m_Mesh != null ? m_Mesh.Copy() : new Mesh();
					m_instanced = true;
				}
				return m_Mesh;
			}
			set
			{
				m_Mesh = value;
				m_instanced = true;
			}
		}
	}
}
