// Stands in for the Unity engine: a UnityWebRequest body of raw bytes.
namespace UnityEngine.Networking
{
	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data)
		{
			m_data = data;
		}
	}
}
