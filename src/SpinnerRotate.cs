/*
 * Rotates the object by one step every 0.1 seconds, wrapping after Segments steps.
 */
using UnityEngine;

public class SpinnerRotate : MonoBehaviour {
	
	public int Segments = 12;

	int interval;
	int rotation;
	
	System.DateTime nextFrame;
	
	void Start()
	{
		// Integer degrees per step: 12 segments give 30.
		interval = 360 / Segments;
	}
	
	void Update()
	{
		if (SVDateTime.Now >= nextFrame)
		{
			nextFrame = SVDateTime.Now.AddSeconds(0.1);
			rotation = (rotation + 1) % Segments;
			transform.localRotation = Quaternion.AngleAxis(rotation * interval, Vector3.back);
		}
	}
}
