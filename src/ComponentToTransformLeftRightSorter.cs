using UnityEngine;

/// <summary>
/// Orders components by where their objects stand from left to right on the farm (the camera
/// looks along +z, so left to right is the x axis).
/// </summary>
public static class ComponentToTransformLeftRightSorter
{
	public static int Compare(Component a, Component b)
	{
		return a.transform.position.x.CompareTo(b.transform.position.x);
	}
}
