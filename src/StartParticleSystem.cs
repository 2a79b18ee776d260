/*
 * Plays or stops one particle system, including its children, from public calls; with no system
 * set, both calls do nothing.
 */
using UnityEngine;

public class StartParticleSystem : MonoBehaviour
{
	public ParticleSystem SystemToPlay;
	
	public void PlayParticle()
	{
		ToggleParticle(true);
	}

	public void StopParticle()
	{
		ToggleParticle(false);
	}
	
	private void ToggleParticle(bool on)
	{
		if (SystemToPlay != null)
		{
			if (on)
			{
				SystemToPlay.Play(true);
			}
			else
			{
				SystemToPlay.Stop(true);
			}
		}
	}
}
