using UnityEngine;

/// <summary>
/// Moves the particles in the system with a constantly varying perlin noise wind
/// </summary>
public class VfxParticleWind : MonoBehaviour
{
	
	public float frequency = 0.004f;//how rapidly changes occur in the wind force
	public float updateFrequency = 1.0f; //how often the direction and magnitude changes
	public Vector3 amplitude = new Vector3(100.0f, 0, 100.0f); //the magnitude range of the forces
	public Vector3 speed = new Vector3(-10.0f, 0, 20.0f); //the speed the wind pattern travels


	private float _updateTimer = 0;
	
	private ParticleSystem _particleSystem;
	private Vector3 _pos;
	
	
	private ParticleSystem.ForceOverLifetimeModule _forceOverLifetimeModule;
	
	void Start ()
	{
		// Sample position is fixed at Start, so moving the object later does not change its wind.
		_pos = transform.position;
		_particleSystem = GetComponent<ParticleSystem>();
		
		if(_particleSystem != null)
		{
			_forceOverLifetimeModule = _particleSystem.forceOverLifetime;
			_forceOverLifetimeModule.enabled = true;
			_forceOverLifetimeModule.space = ParticleSystemSimulationSpace.World;
		}
	}
	
	void Update () 
	{
		if(_particleSystem == null) return;
		
		_updateTimer -= Time.deltaTime;
		// Force is recomputed every updateFrequency seconds and held in between.
		if(_updateTimer > 0) return;
		
		_updateTimer = updateFrequency;
			
		float t = Time.timeSinceLevelLoad;
		Vector2 pos2d = new Vector2(_pos.x, _pos.z);
		// Scrolls the noise field over time. At t 10 s and speed.x -10 the x offset is +100, times
		// 0.004 gives 0.4 noise units.
		pos2d -= new Vector2(t*speed.x, t*speed.z);
		pos2d *= frequency;
		
		
		
		// Each axis spans -0.5 to 0.5, so force is within half the amplitude either way. x and y
		// share a sample, and z is offset by 500.
		Vector3 vector = new Vector3(
			(Mathf.PerlinNoise(pos2d.x, pos2d.y) - 0.5f),
			(Mathf.PerlinNoise(pos2d.x, pos2d.y) - 0.5f),
			(Mathf.PerlinNoise(pos2d.x+500, pos2d.y) - 0.5f));
		
		_forceOverLifetimeModule.x = new ParticleSystem.MinMaxCurve(amplitude.x * vector.x);
		_forceOverLifetimeModule.y = new ParticleSystem.MinMaxCurve(amplitude.y * vector.y);
		_forceOverLifetimeModule.z = new ParticleSystem.MinMaxCurve(amplitude.z * vector.z);
		
	}
}
