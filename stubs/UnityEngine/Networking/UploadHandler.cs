// Stands in for the Unity engine: what a UnityWebRequest sends.
namespace UnityEngine.Networking
{
	public class UploadHandler
	{
		internal byte[] m_data;

		public byte[] data
		{
			get { return m_data; }
		}
	}
}
