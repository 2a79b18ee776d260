// Stands in for the Unity engine's ParticleSystemSimulationSpace: the space particles move in.
namespace UnityEngine
{
	public enum ParticleSystemSimulationSpace
	{
		Local,
		World
	}
}
