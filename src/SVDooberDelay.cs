/*
 * Stores a public Delay number on objects that must also carry an SVDoober.
 */
using UnityEngine;

[RequireComponent (typeof (SVDoober))]
public class SVDooberDelay : MonoBehaviour {

    public float Delay;
	
}
