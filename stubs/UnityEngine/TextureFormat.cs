// Stands in for the Unity engine's TextureFormat: the pixel format of a texture.
namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24,
		ARGB32
	}
}
