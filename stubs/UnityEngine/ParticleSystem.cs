// Stands in for the Unity engine's ParticleSystem. Nothing is drawn or moved here: a system holds
// its settings and modules, whether it plays, and the particles emitted into it, each alive for
// its lifetime on the system's clock (the game clock, Time.time, times playbackSpeed). Playing,
// stopping, clearing and asking whether it is alive reach the systems below it too, as asked.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class ParticleSystem : Component
	{
		struct Living
		{
			public Particle particle;
			public float bornAt;
		}

		// Replaced, never changed in place: a copy of this system may share the list.
		List<Living> m_particles = new List<Living>();
		bool m_playing;
		float m_startClock;
		float m_clockBase;
		float m_clockStamp;
		float m_playbackSpeed = 1f;

		internal bool m_emissionEnabled = true;
		internal MinMaxCurve m_emissionRate = new MinMaxCurve(10f);
		internal bool m_collisionEnabled;
		internal Transform[] m_collisionPlanes = new Transform[0];
		internal Vector3 m_shapeBox = Vector3.one;
		internal bool m_forceEnabled;
		internal ParticleSystemSimulationSpace m_forceSpace;
		internal MinMaxCurve m_forceX;
		internal MinMaxCurve m_forceY;
		internal MinMaxCurve m_forceZ;

		public ParticleSystem()
		{
			duration = 5f;
			loop = true;
			startLifetime = 5f;
			startSize = 1f;
			startSpeed = 5f;
			startColor = new Color(1f, 1f, 1f, 1f);
			maxParticles = 1000;
		}

		public float duration { get; set; }

		public bool loop { get; set; }

		public float startLifetime { get; set; }

		public float startSize { get; set; }

		public float startSpeed { get; set; }

		public Color startColor { get; set; }

		public int maxParticles { get; set; }

		public ParticleSystemSimulationSpace simulationSpace { get; set; }

		public bool enableEmission
		{
			get { return m_emissionEnabled; }
			set { m_emissionEnabled = value; }
		}

		public EmissionModule emission
		{
			get { return new EmissionModule(this); }
		}

		public CollisionModule collision
		{
			get { return new CollisionModule(this); }
		}

		public ShapeModule shape
		{
			get { return new ShapeModule(this); }
		}

		public MainModule main
		{
			get { return new MainModule(this); }
		}

		public ForceOverLifetimeModule forceOverLifetime
		{
			get { return new ForceOverLifetimeModule(this); }
		}

		/// <summary>The system's clock: game time run at the playback speed.</summary>
		float Clock
		{
			get { return m_clockBase + (Time.time - m_clockStamp) * m_playbackSpeed; }
		}

		public float playbackSpeed
		{
			get { return m_playbackSpeed; }
			set
			{
				m_clockBase = Clock;
				m_clockStamp = Time.time;
				m_playbackSpeed = value;
			}
		}

		/// <summary>Seconds into the current play (within one loop when it loops).</summary>
		public float time
		{
			get
			{
				if (!m_playing)
				{
					return 0f;
				}
				float elapsed = Clock - m_startClock;
				return loop && duration > 0f ? elapsed % duration : Mathf.Min(elapsed, duration);
			}
			set { m_startClock = Clock - value; }
		}

		bool Emitting
		{
			get { return m_playing && (loop || Clock - m_startClock < duration); }
		}

		int AliveCount
		{
			get
			{
				float now = Clock;
				int count = 0;
				foreach (Living living in m_particles)
				{
					if (now - living.bornAt < living.particle.startLifetime)
					{
						count++;
					}
				}
				return count;
			}
		}

		/// <summary>True while emitting or while particles it emitted live.</summary>
		public bool isPlaying
		{
			get { return Emitting || (m_playing && AliveCount > 0); }
		}

		public bool isStopped
		{
			get { return !isPlaying && AliveCount == 0; }
		}

		List<ParticleSystem> Systems(bool withChildren)
		{
			List<ParticleSystem> systems = new List<ParticleSystem>();
			if (withChildren && gameObject != null)
			{
				systems.AddRange(GetComponentsInChildren<ParticleSystem>());
			}
			if (!systems.Contains(this))
			{
				systems.Insert(0, this);
			}
			return systems;
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				if (!system.Emitting)
				{
					system.m_playing = true;
					system.m_startClock = system.Clock;
				}
			}
		}

		public void Stop()
		{
			Stop(true);
		}

		/// <summary>Stops emitting; the particles out live on to their end.</summary>
		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system.m_playing = false;
			}
		}

		public void Clear()
		{
			Clear(true);
		}

		void Clear(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system.m_particles = new List<Living>();
			}
		}

		public bool IsAlive(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				if (system.Emitting || system.AliveCount > 0)
				{
					return true;
				}
			}
			return false;
		}

		public void Emit(int count)
		{
			for (int i = 0; i < count; i++)
			{
				Particle particle = new Particle();
				particle.position = simulationSpace == ParticleSystemSimulationSpace.World && transform != null ? transform.position : Vector3.zero;
				particle.startSize = startSize;
				particle.startLifetime = startLifetime;
				particle.startColor = startColor;
				Add(particle);
			}
		}

		public void Emit(EmitParams emitParams, int count)
		{
			for (int i = 0; i < count; i++)
			{
				Particle particle = new Particle();
				particle.position = emitParams.position;
				particle.startSize = emitParams.startSizeSet ? emitParams.startSize : startSize;
				particle.startLifetime = emitParams.startLifetimeSet ? emitParams.startLifetime : startLifetime;
				particle.startColor = startColor;
				Add(particle);
			}
		}

		/// <summary>Adds a particle born now, dropping the dead first; none past maxParticles.</summary>
		void Add(Particle particle)
		{
			float now = Clock;
			List<Living> particles = new List<Living>();
			foreach (Living living in m_particles)
			{
				if (now - living.bornAt < living.particle.startLifetime)
				{
					particles.Add(living);
				}
			}
			if (particles.Count < maxParticles)
			{
				Living born = new Living();
				born.particle = particle;
				born.bornAt = now;
				particles.Add(born);
			}
			m_particles = particles;
		}

		/// <summary>Copies the living particles into the array; answers how many.</summary>
		public int GetParticles(Particle[] particles)
		{
			float now = Clock;
			int count = 0;
			foreach (Living living in m_particles)
			{
				if (count >= particles.Length)
				{
					break;
				}
				float age = now - living.bornAt;
				if (age < living.particle.startLifetime)
				{
					Particle particle = living.particle;
					particle.remainingLifetime = particle.startLifetime - age;
					particles[count++] = particle;
				}
			}
			return count;
		}

		/// <summary>Replaces the particles with the first size of the array.</summary>
		public void SetParticles(Particle[] particles, int size)
		{
			float now = Clock;
			List<Living> replaced = new List<Living>();
			for (int i = 0; i < size && i < particles.Length; i++)
			{
				if (particles[i].remainingLifetime <= 0f)
				{
					continue;
				}
				Living living = new Living();
				living.particle = particles[i];
				living.bornAt = now - (particles[i].startLifetime - particles[i].remainingLifetime);
				replaced.Add(living);
			}
			m_particles = replaced;
		}
	}
}
