using UnityEngine;

/// <summary>
/// Destroys its object once the particle system on it has played out (no particle of it or its
/// children is left alive).
/// </summary>
public class SVAutoDestructParticleSystem : MonoBehaviour
{
	private ParticleSystem _particleSystem;

	private void Start()
	{
		_particleSystem = GetComponent<ParticleSystem>();
	}

	private void LateUpdate()
	{
		if (_particleSystem == null || !_particleSystem.IsAlive(true))
		{
			Destroy(gameObject);
		}
	}
}
