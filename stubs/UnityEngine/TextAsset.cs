// Stands in for the Unity engine: a text or binary file loaded from Resources.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_bytes;

		public TextAsset() : this("")
		{
		}

		public TextAsset(string text)
		{
			m_bytes = Encoding.UTF8.GetBytes(text ?? "");
		}

		internal TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			m_bytes = bytes;
		}

		public string text
		{
			get
			{
				int start = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_bytes, start, m_bytes.Length - start);
			}
		}

		public byte[] bytes
		{
			get { return m_bytes; }
		}

		public override string ToString()
		{
			return text;
		}
	}
}
