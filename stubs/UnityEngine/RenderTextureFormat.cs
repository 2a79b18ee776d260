// Stands in for the Unity engine's RenderTextureFormat: the pixel format of a render texture.
namespace UnityEngine
{
	public enum RenderTextureFormat
	{
		Default,
		Depth
	}
}
