using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Sequentially plays each animation passed in in the Animations list
/// </summary>
public class AnimateObjectsInSequence : MonoBehaviour
{
    /// <summary>
    /// This attribute applies to the Animations field below, even with the comment lines in
    /// between.
    /// </summary>
    [SerializeField]

    // List of animations to be played in sequence
    // will cycle back to beginning after the last animation has played
    private List<Animation> Animations;
    
    // Duration of pause in between animations playing - set to 0 if you want to use the random interval, below
    [SerializeField]
    private float interval;
    
    // Shuffles the order of the animations in the list before the sequence starts playing
    [SerializeField]
    private bool randomize;

    // Min and max values for randomized interval 
    [SerializeField]
    private Vector2 randomIntervalRange = new Vector2(2f, 5f);

    // If you do not want to start the animation sequence at level load, be sure to set this in the Inspector
    public bool startImmediately = true;

    /// <summary>
    /// Start runs once per component, so the sequence begins at most once from here.
    /// </summary>
    private void Start()
    {
        // When this is false, nothing plays until StartAnimationSequence is called.
        if (startImmediately)
        {
            // With an empty list the loop condition fails at once and the coroutine ends. With any
            // entries, the index wraps by modulo, so the loop never exits on its own.
            StartCoroutine(PlayAnimationsInSequence());
        }
    }

    /// <summary>
    /// This exists for when startImmediately is set to false
    /// Written this way in case other functions are to be called in other scripts and this script,
    /// as opposed to refactoring this script to listen for events rather than hold on to a reference
    /// </summary>
    public void StartAnimationSequence()
    {
        // Each call starts a separate coroutine with its own index and pause timing.
        StartCoroutine(PlayAnimationsInSequence());
    }


    /// <summary>
    /// Coroutine that goes through each animation in the list and plays it with an optional interval in between each
    /// Coroutine keeps repeating from the beginning of the list
    /// </summary>
    private System.Collections.IEnumerator PlayAnimationsInSequence()
    {
        // Shuffles animations located in the Animations list
        if (randomize)
        {
            // This runs once per coroutine start, so the shuffled order is reused on every later
            // cycle. The shuffle reorders the serialized list itself.
            Shuffle.InPlaceShuffle(Animations);
        }

        // Keeps track of the current animation to make sure two animations of the same name don't overlap
        Animation currentAnimation = null;

        // This loop goes through the selected list of animations one at a time, pausing for the set duration with
        // each animation until it has gone through all animations, see bottom
        for (int i = 0; i < Animations.Count;)
        {
            // If animation isn't Null it plays the animation
            if (Animations[i] != null)
            {
                // If the two animations on this and the previous iteration of the loop are not the same or if this is
                // the first iteration of the loop then the current animation in the iteration will play
                if (currentAnimation == null || currentAnimation != Animations[i])
                {
                    // If there was an animation playing from the previous iteration of the loop, it stops playing
                    // in order to start the current animation
                    if (currentAnimation != null)
                    {
                        // The previous component is stopped before the cross-fade starts, so only
                        // one entry plays at a time. With a single entry, currentAnimation stays
                        // null, so this never runs and that entry restarts every cycle after the
                        // pause.
                        currentAnimation.Stop();
                    }
                    
                    // Animation plays based on it's first clipof animation
                    Animations[i].CrossFade(Animations[i].clip.name);
                    
                    // Current animation is set to null if there is only one animation in the list so it will always play
                    // regardless of this check, otherwise current animation is set to the current animation in the list on
                    // this iteration of the loop so that it can be compared with the next and not play for the same time
                    // twice if two animations of the same name are next to each other on the list.
                    currentAnimation = Animations.Count == 1 ? null : Animations[i];
                }
            }

            // If interval is 0, it finds a random range in between the min and max verticies of the vector 2 
            var waitTime = interval == 0 ? UnityEngine.Random.Range(randomIntervalRange.x, randomIntervalRange.y) : interval;
            
            // pauses for specified duration
            yield return new WaitForSeconds(waitTime);
            
            // Points to the beginning of the list after iterating through all animations
            i = (i + 1) % Animations.Count;
        }
    }
}
