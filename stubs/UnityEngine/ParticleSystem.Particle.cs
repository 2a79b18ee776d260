// Stands in for the Unity engine's ParticleSystem.Particle: one particle of a system.
namespace UnityEngine
{
	public partial class ParticleSystem
	{
		public struct Particle
		{
			internal Vector3 position { get; set; }

			public Vector3 rotation3D { get; set; }

			internal float startSize { get; set; }

			internal Color startColor { get; set; }

			internal float startLifetime { get; set; }

			internal float remainingLifetime { get; set; }
		}
	}
}
