/*
 * Unity component that switches itself off as soon as it wakes.
 */
using UnityEngine;

public class FarmSceneTend : MonoBehaviour
{
	void Awake()
	{
		// Clearing enabled stops Unity's Update and similar per-frame callbacks.
		enabled = false;
	}
}
