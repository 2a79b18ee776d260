/*
 * Plays legacy Animation states by key. The key is first resolved through the serialized
 * name-to-clip list, and if nothing matches the key itself is used as the state name. An optional
 * callback is run by a coroutine that polls the played state each frame until its time reaches its
 * length.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class AnimationDelegate : MonoBehaviour
{
    public List<AnimationInfo> Animations;

    public AnimationDelegate()
    {
    }

    /// <summary>
    /// Linear search that returns the first entry whose StateName matches, so later duplicates are
    /// never reached; a null list or no match gives null.
    /// </summary>
    private AnimationClip GetAnimationClip(string name)
    {
        if (Animations != null)
        {
            foreach (AnimationInfo info in Animations)
            {
                if (info.StateName == name)
                {
                    return info.Animation;
                }
            }
        }
        return null;
    }

    public bool PlayAnimation(string animationKey, bool skipToEnd = false, bool isQueued = false, System.Action callback = null)
    {
        AnimationClip clip = GetAnimationClip(animationKey);
        string animName = clip == null ? animationKey : clip.name;

        if (!System.String.IsNullOrEmpty(animName))
        {
            Animation animation = GetComponent<Animation>();
            if (animation != null && animation[animName] != null)
            {
                AnimationState playedState = null;
                if (isQueued)
                {
                    playedState = animation.CrossFadeQueued(animName);
                }
                else {
                    animation.Play(animName);
                }

                if (skipToEnd)
                {
                    // This seeks the state looked up by name, which is not the state
                    // CrossFadeQueued returned.
                    AnimationState animState = animation[animName];
                    if (animState != null)
                    {
                        animState.normalizedTime = 1.0f;
                    }
                }
                if (callback != null)
                {
                    // Watches the queued state when there is one. If the named state was just
                    // skipped to its end, its time already equals its length, so the callback can
                    // run before PlayAnimation returns.
                    AnimationState animState = playedState != null ? playedState : animation[animName];
                    if (animState != null)
                    {
                        StartCoroutine(Callback(animState, callback));
                    }
                }
                return true;
            }
        }
        return false;
    }

    IEnumerator Callback(AnimationState animState, System.Action callback)
    {
        while (animState.time < animState.length)
        {
            yield return null;
        }

        callback();
    }
}
