/*
 * Plays and stops named particle effects from animation events, where each event's string
 * parameter picks an entry in particleSystems by name. The first lookup of an entry clones its
 * particle system under a chosen parent and swaps the clone into the entry, so later events reuse
 * that clone. Playing an entry can also raise its sound, tied to this object when is3DSound is
 * set.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleSystemAnimationEvent : MonoBehaviour
{
	public List<ParticleSystemToPlay> particleSystems;
	public bool is3DSound = true;

	public void StopAllNow()
	{
		foreach (ParticleSystemToPlay psys in this.particleSystems)
		{
			if(psys.particleSystem != null)
			{
				psys.particleSystem.Stop();
				// Deactivating here is undone by ToggleParticle, which reactivates the object
				// before playing it.
				psys.particleSystem.gameObject.SetActive(false);
			}
		}
	}

	public void PlayParticleEvent(AnimationEvent e)
	{
		ParticleSystemToPlay systemToPlay = GetSystemfromName(e.stringParameter);

		if (systemToPlay != null)
		{
			ToggleParticle(true, systemToPlay.particleSystem);

			if (!string.IsNullOrEmpty(systemToPlay.soundId))
			{
				TormeVexNotifications.RaiseSound(systemToPlay.soundId, is3DSound ? gameObject : null);
			}
		}
	}

	public void StopParticleEvent(AnimationEvent e)
	{
		ParticleSystemToPlay systemToPlay = GetSystemfromName(e.stringParameter);
		
		if (systemToPlay != null)
		{
			ToggleParticle(false, systemToPlay.particleSystem);
		}
	}

	private void ToggleParticle(bool on, ParticleSystem systemToPlay)
	{
		if (systemToPlay != null)
		{
			if (on)
			{
				systemToPlay.gameObject.SetActive(true);
				systemToPlay.Play(true);
			}
			else
			{
				systemToPlay.Stop(true);
			}
		}
	}

	private ParticleSystemToPlay GetSystemfromName(string name)
	{
		// The first entry whose name matches exactly wins; no match returns null and the event is
		// ignored.
		int index = this.particleSystems.FindIndex(obj => obj.name == name);
		
		if (index >= 0)
		{
			if (!this.particleSystems[index].loaded)
			{
				InstantiateParticleSystem(this.particleSystems[index]);
				this.particleSystems[index].loaded = true;
			}
			return this.particleSystems[index];
		}

		return null;
	}

	private void InstantiateParticleSystem(ParticleSystemToPlay systemToPlay)
	{
		ParticleSystem particleSystem = (ParticleSystem)Instantiate(systemToPlay.particleSystem);
		Transform particleTransform = particleSystem.transform;
		particleTransform.parent = systemToPlay.parentTransform ?? transform;
		particleTransform.localPosition = Vector3.zero;
		particleTransform.localRotation = Quaternion.identity;
		particleTransform.localScale = Vector3.one;
		// After this swap the entry points at the scene clone instead of the original, which is
		// why loaded is set so the entry is not cloned again.
		systemToPlay.particleSystem = particleSystem;
	}
}
