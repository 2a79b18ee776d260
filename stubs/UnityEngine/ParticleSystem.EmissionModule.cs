// Stands in for the Unity engine's ParticleSystem.EmissionModule: the emission settings of a
// system, read and written through to it.
namespace UnityEngine
{
	public partial class ParticleSystem
	{
		public struct EmissionModule
		{
			readonly ParticleSystem m_system;

			internal EmissionModule(ParticleSystem system)
			{
				m_system = system;
			}

			public bool enabled
			{
				get { return m_system.m_emissionEnabled; }
				set { m_system.m_emissionEnabled = value; }
			}

			/// <summary>Particles emitted per second.</summary>
			public MinMaxCurve rate
			{
				get { return m_system.m_emissionRate; }
				set { m_system.m_emissionRate = value; }
			}
		}
	}
}
