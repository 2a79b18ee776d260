// Stands in for the Unity engine's DepthTextureMode: the depth textures a camera makes (flags).
using System;

namespace UnityEngine
{
	[Flags]
	public enum DepthTextureMode
	{
		None = 0,
		Depth = 1
	}
}
