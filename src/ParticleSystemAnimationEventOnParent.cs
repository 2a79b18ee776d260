/*
 * Forwards particle animation events from a child to the ParticleSystemAnimationEvent on its
 * direct parent, doing nothing when there is no parent or the parent lacks that component.
 */
using UnityEngine;

public class ParticleSystemAnimationEventOnParent : MonoBehaviour
{
	private Transform _lastParent;
	private ParticleSystemAnimationEvent _parentHandler;

	private ParticleSystemAnimationEvent GetParentHandler()
	{
		Transform myparent = transform.parent;
		// The lookup is cached and redone only when the parent transform changes, so reparenting
		// is picked up on the next event.
		if (myparent != _lastParent)
		{
			_lastParent = myparent;
			_parentHandler = myparent == null ? null : myparent.GetComponent<ParticleSystemAnimationEvent>();
		}
		return _parentHandler;
	}

	public void PlayParticleEvent(AnimationEvent e)
	{
		PlayParticleOnParent(e);
	}
	
	public void StopParticleEvent(AnimationEvent e)
	{
		StopParticleOnParent(e);
	}
	
	public void PlayParticleOnParent(AnimationEvent e)
	{
		ParticleSystemAnimationEvent parent = GetParentHandler();
		if (parent == null)
		{
			return;
		}
		parent.PlayParticleEvent(e);
	}
	
	public void StopParticleOnParent(AnimationEvent e)
	{
		ParticleSystemAnimationEvent parent = GetParentHandler();
		if (parent == null)
		{
			return;
		}
		parent.StopParticleEvent(e);
	}
}
