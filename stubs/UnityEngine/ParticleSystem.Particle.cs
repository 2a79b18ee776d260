// Stands in for the Unity engine's ParticleSystem.Particle: one particle of a system.
namespace UnityEngine
{
	public partial class ParticleSystem
	{
		public struct Particle
		{
			public Vector3 position { get; set; }

			public Vector3 rotation3D { get; set; }

			public float startSize { get; set; }

			public Color startColor { get; set; }

			public float startLifetime { get; set; }

			public float remainingLifetime { get; set; }
		}
	}
}
