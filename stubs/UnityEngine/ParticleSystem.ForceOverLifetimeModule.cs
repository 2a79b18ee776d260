// Stands in for the Unity engine's ParticleSystem.ForceOverLifetimeModule: the force on a
// system's particles, written through to it (nothing moves here).
namespace UnityEngine
{
	public partial class ParticleSystem
	{
		public struct ForceOverLifetimeModule
		{
			readonly ParticleSystem m_system;

			internal ForceOverLifetimeModule(ParticleSystem system)
			{
				m_system = system;
			}

			public bool enabled
			{
				get { return m_system.m_forceEnabled; }
				set { m_system.m_forceEnabled = value; }
			}

			public ParticleSystemSimulationSpace space
			{
				get { return m_system.m_forceSpace; }
				set { m_system.m_forceSpace = value; }
			}

			public MinMaxCurve x
			{
				get { return m_system.m_forceX; }
				set { m_system.m_forceX = value; }
			}

			public MinMaxCurve y
			{
				get { return m_system.m_forceY; }
				set { m_system.m_forceY = value; }
			}

			public MinMaxCurve z
			{
				get { return m_system.m_forceZ; }
				set { m_system.m_forceZ = value; }
			}
		}
	}
}
