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

			/// <summary>Sets the transform whose plane the particles collide with, at that slot.</summary>
			public void SetPlane(int index, Transform transform)
			{
				Transform[] planes = m_system.m_collisionPlanes;
				if (index >= planes.Length)
				{
					System.Array.Resize(ref planes, index + 1);
				}
				else
				{
					planes = (Transform[])planes.Clone();
				}
				planes[index] = transform;
				m_system.m_collisionPlanes = planes;
			}
		}
	}
}
