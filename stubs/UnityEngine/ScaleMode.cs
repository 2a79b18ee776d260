// Stands in for the Unity engine's ScaleMode: how a texture is fitted into a rectangle when drawn.
namespace UnityEngine
{
	public enum ScaleMode
	{
		StretchToFill,
		ScaleAndCrop
	}
}
