// Stands in for the Unity engine: what a UnityWebRequest received.
using System.Text;

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		internal byte[] m_data;

		public byte[] data
		{
			get { return m_data; }
		}

		public string text
		{
			get { return m_data == null ? null : Encoding.UTF8.GetString(m_data); }
		}
	}
}
