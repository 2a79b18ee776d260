/*
 * When an object is attached, disables its Animator and lets it run only while the local scale of
 * at least one watched transform keeps changing. updateLastScales records the current scales and
 * reports whether any changed or whether the cache was created or resized. Update uses that result
 * to toggle the Animator every frame.
 */
using UnityEngine;
using System;

public class AnimatorAttachOverride : BaseAttachAction {
    public Transform[] targetScalePauses;

    private Vector3[] _lastScales;
    private bool _isStopped;
    private Animator _attachedAnimator;

	protected override void OnAttach(GameObject obj){
		// Seeding the cache here means the first Update sees no change, so the animator stays off
		// until a scale moves.
		updateLastScales();
	    if (targetScalePauses != null && targetScalePauses.Length > 0)
	    {
	        _attachedAnimator = obj.GetComponent<Animator>();
	        if (_attachedAnimator != null)
	        {
	            _attachedAnimator.enabled = false;
	            _isStopped = true;
	        }
	    }
	}

    public bool updateLastScales()
    {
        bool didChange = false;
        if (targetScalePauses == null || targetScalePauses.Length == 0)
        {
            return didChange;
        }

        if (_lastScales == null)
        {
            _lastScales = new Vector3[targetScalePauses.Length];
            didChange = true;
        }
        else if (_lastScales.Length != targetScalePauses.Length)
        {
            // Array.Resize keeps existing entries, so only added slots start at zero and usually
            // count as changed.
            Array.Resize(ref _lastScales, targetScalePauses.Length);
            didChange = true;
        }

        for (int i = 0; i < targetScalePauses.Length; ++i)
        {
            if (_lastScales[i] != targetScalePauses[i].localScale)
            {
                _lastScales[i] = targetScalePauses[i].localScale;
                didChange = true;
            }
        }

        return didChange;
    }
    
    public void Update()
    {
        if (_attachedAnimator != null && targetScalePauses != null && targetScalePauses.Length > 0)
        {
            if (_isStopped)
            {
                if (updateLastScales())
                {
                    _attachedAnimator.enabled = true;
                    _isStopped = false;
                }
            } else
            {
                // While the animator is running, a single frame with no scale change pauses it
                // again.
                if (!updateLastScales())
                {
                    _attachedAnimator.enabled = false;
                    _isStopped = true;
                }
            }
        }
    }
}
