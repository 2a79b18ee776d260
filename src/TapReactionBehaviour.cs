/*
 * Base for tap reactions: PlayEffect runs the reaction and existsEffect reports whether there is
 * one to play.
 */
using UnityEngine;

public abstract class TapReactionBehaviour : MonoBehaviour
{
	public abstract bool PlayEffect();
	public abstract bool existsEffect ();
}
