// Stands in for the Unity engine's RigidbodyConstraints2D: the motions a 2D body may not make (flags).
using System;

namespace UnityEngine
{
	[Flags]
	public enum RigidbodyConstraints2D
	{
		None = 0,
		FreezePositionX = 1,
		FreezePositionY = 2
	}
}
