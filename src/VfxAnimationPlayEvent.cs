/*
 * Plays the named Animator state from its start, looking across all layers.
 */
using UnityEngine;

public class VfxAnimationPlayEvent : MonoBehaviour
{
    public Animator animator;
    
    public void PlayAnimation(string stateName)
    {
        if (animator != null)
        {
            animator.Play(stateName, -1, 0f);
        }
    }
}
