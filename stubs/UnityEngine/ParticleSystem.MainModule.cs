// Stands in for the Unity engine's ParticleSystem.MainModule: a system's main settings, read
// through to it.
namespace UnityEngine
{
	public partial class ParticleSystem
	{
		public struct MainModule
		{
			readonly ParticleSystem m_system;

			internal MainModule(ParticleSystem system)
			{
				m_system = system;
			}

			public float duration
			{
				get { return m_system.duration; }
			}
		}
	}
}
