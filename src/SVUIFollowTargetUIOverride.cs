/*
 * Placed on a target to give SVUIFollowTarget a fixed offset instead of one derived from the
 * collider.
 */
using UnityEngine;

public class SVUIFollowTargetUIOverride : MonoBehaviour
{
	public int X;
	public int Y;
}
