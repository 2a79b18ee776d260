/*
 * Every updateInterval seconds, reads the live particles and flips random ones by toggling their y
 * rotation between 0 and 180 degrees.
 */
using UnityEngine;

/// <summary>
/// Randomly flips particles about the y axis by rotating them 180 degrees at random intervals
/// </summary>
public class VfxParticleSpriteRotate : MonoBehaviour
{
	public float updateInterval = 0.5f;
	public float turnChance = 0.4f;
	
	private float _updateTimer = 0;

	private ParticleSystem _particleSystem;
	
	private ParticleSystem.Particle[] _particles;
	
	void Start ()
	{
		_particleSystem = GetComponent<ParticleSystem>();
		if(_particleSystem)
		{
			// The buffer is sized once from maxParticles at Start.
			_particles = new ParticleSystem.Particle[_particleSystem.maxParticles];
		}
	}
	
	void Update () 
	{
		if(_particleSystem == null) return;
		
		_updateTimer -= Time.deltaTime;
		if(_updateTimer < 0)
		{
			_updateTimer = updateInterval;
			
			int particleCount = _particleSystem.GetParticles(_particles);
			
			bool updateParticles = false;
			
			// This is the chance per particle per tick. With 0.4 and 0.5 it is 0.2, about 0.4
			// flips per particle per second.
			float changePerFrame = turnChance * updateInterval;
			for(int i = 0; i < particleCount; i++)
			{
				if(Random.value < changePerFrame)
				{
					Vector3 rot3d = _particles[i].rotation3D;
					// Any y rotation not close to 0 becomes 0, not only 180.
					rot3d.y = Mathf.Approximately(rot3d.y, 0.0f) ? 180.0f : 0.0f;
					
					_particles[i].rotation3D = rot3d;
					
					updateParticles = true;
				}
			}
			// Writes back only when at least one particle changed.
			if(updateParticles)
			{
				_particleSystem.SetParticles(_particles, particleCount);
			}
			
		}
	}
}
