/*
 * Forwards one play request to every AnimationDelegate on this object and its children, which are
 * collected once in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationDelegateController : MonoBehaviour
{
    private List<AnimationDelegate> _animationDelegates;

    public AnimationDelegateController()
    {
    }

    public bool PlayAnimation(string animationKey, bool skipToEnd = false, bool isQueued = false, System.Action callback = null)
    {
        bool succeeded = false;

        if (_animationDelegates != null && _animationDelegates.Count > 0)
        {
            foreach (AnimationDelegate d in _animationDelegates)
            {
                // The non-short-circuit |= calls every delegate even after one succeeds, so the
                // result is true if any of them played. The callback is handed to each delegate,
                // so it may run once per delegate.
                succeeded |= d.PlayAnimation(animationKey, skipToEnd, isQueued, callback);
            }
        }

        return succeeded;
    }

    // Use this for initialization
    void Awake()
    {
        GetAnimationHelpers();
    }

    private void GetAnimationHelpers()
    {
        _animationDelegates = new List<AnimationDelegate>();
        AnimationDelegate[] animDels = GetComponentsInChildren<AnimationDelegate>();
        if (animDels != null && animDels.Length > 0)
        {
            foreach (AnimationDelegate a in animDels)
            {
                _animationDelegates.Add(a);
            }
        }
    }

}
