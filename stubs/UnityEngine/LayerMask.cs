// Stands in for the Unity engine: a set of layers as bits. Layer names are the engine's built-in ones;
// a name the project uses that is not among them gets the next free user layer (8 and up).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly List<string> s_names = new List<string>
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", ""
		};

		int m_Mask;

		public int value
		{
			get { return m_Mask; }
			set { m_Mask = value; }
		}

		public static implicit operator int(LayerMask mask)
		{
			return mask.m_Mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask m;
			m.m_Mask = intVal;
			return m;
		}

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
			{
				return -1;
			}
			int i = s_names.IndexOf(layerName);
			if (i >= 0)
			{
				return i;
			}
			if (s_names.Count >= 32)
			{
				return -1;
			}
			s_names.Add(layerName);
			return s_names.Count - 1;
		}
	}
}
