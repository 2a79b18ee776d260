// Stands in for the Unity engine's Texture: an image's size and sampling settings (nothing is drawn).
namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }

		public virtual int height { get; set; }

		public FilterMode filterMode { get; set; }

		public int anisoLevel { get; set; }
	}
}
