// Stands in for the Unity engine: a loaded scene, named as it was registered.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		readonly string m_name;

		internal Scene(string name)
		{
			m_name = name;
		}

		public string name
		{
			get { return m_name; }
		}

		public string path
		{
			get { return m_name; }
		}

		public bool isLoaded
		{
			get { return m_name != null && SceneManager.s_loaded.Contains(m_name); }
		}

		public bool IsValid()
		{
			return m_name != null;
		}

		public static bool operator ==(Scene a, Scene b)
		{
			return a.m_name == b.m_name;
		}

		public static bool operator !=(Scene a, Scene b)
		{
			return a.m_name != b.m_name;
		}

		public override bool Equals(object other)
		{
			return other is Scene s && s == this;
		}

		public override int GetHashCode()
		{
			return m_name == null ? 0 : m_name.GetHashCode();
		}
	}
}
