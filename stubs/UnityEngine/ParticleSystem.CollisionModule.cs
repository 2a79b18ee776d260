// Stands in for the Unity engine's ParticleSystem.CollisionModule: whether a system's particles
// collide, written through to it (nothing moves here).
namespace UnityEngine
{
	public partial class ParticleSystem
	{
		public struct CollisionModule
		{
			readonly ParticleSystem m_system;

			internal CollisionModule(ParticleSystem system)
			{
				m_system = system;
			}

			public bool enabled
			{
				get { return m_system.m_collisionEnabled; }
				set { m_system.m_collisionEnabled = value; }
			}
		}
	}
}
