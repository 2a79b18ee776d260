// Stands in for the Unity engine's WrapMode: how an animation clip goes on past its end (Default: as the clip says).
namespace UnityEngine
{
	public enum WrapMode
	{
		Default,
		Once,
		Loop,
		ClampForever
	}
}
