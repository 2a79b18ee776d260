/*
 * Holds two small animation components. One copies the state of whatever is playing on an
 * Animation into inspector fields every frame. The other finds an AnimationPlayer in its hierarchy
 * and plays a configured clip when asked.
 */
using UnityEngine;


[AddComponentMenu( "Renlavex/Debug/Display Animation State" )]
public class DebugAnimation : MonoBehaviour
{
    public Animation AnimTarget;
    public string AnimPlaying;
    public float AnimTime;
    public float AnimSpeed;

    void Start()
    {
        if( AnimTarget == null )
        {
            AnimTarget = GetComponent<Animation>();
        }
    }

    void Update()
    {
        if( AnimTarget != null )
        {
            // If several states play at once, the last one enumerated wins; when none is playing,
            // the fields keep their previous values.
            foreach( AnimationState state in AnimTarget )
            {
                if( AnimTarget.IsPlaying( state.name ) )
                {
                    AnimPlaying = state.name;
                    AnimTime = state.time;
                    AnimSpeed = state.speed;
                }
            }
        }
    }
}

public class DooberReactionAnimation : MonoBehaviour
{
        public AnimationClip dooberAnimation;
        public AnimationPlayer animationPlayer;

        void Awake()
        {
            // Obtains the AnimationPlayer in the child that contains the Doober animations and sounds
            if( animationPlayer == null ) {
                animationPlayer = gameObject.GetComponentInChildren<AnimationPlayer>();
            }
        }

        /// <summary>
        /// Returns true only when both the player and the clip are set and the clip's name has been
        /// passed to PlayInterrupt.
        /// </summary>
        public bool PlayEffect()
        {
            if( animationPlayer != null && dooberAnimation != null )
            {
                // Plays the animation and sounds specified in the editor
                animationPlayer.PlayInterrupt( dooberAnimation.name, 0 );

                return true;
            }
            else
            {
                return false;
            } 
        }
}
