/*
 * Loops a particle system's time on the level clock.
 */
using UnityEngine;

public class SyncVFXTime : MonoBehaviour {
	public ParticleSystem particleSystem;
	float duration;

	void Awake(){
		var main = particleSystem.main;
		// Dividing by playbackSpeed gives the loop length in level time.
		duration = main.duration / particleSystem.playbackSpeed;
	}

	void LateUpdate () {
		particleSystem.time = Time.timeSinceLevelLoad % duration;
	}
}
