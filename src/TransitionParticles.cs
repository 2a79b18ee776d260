/*
 * Unity component that exposes one public float, TransitionTime, for other code to read.
 */
using UnityEngine;

public class TransitionParticles : MonoBehaviour
{
	public float TransitionTime;
}
