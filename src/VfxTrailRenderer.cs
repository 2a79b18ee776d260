using UnityEngine;

/// <summary>
/// A trail left behind a moving node; while emit is off no new pieces are added and the trail
/// ends.
/// </summary>
public class VfxTrailRenderer : MonoBehaviour
{
	public bool emit = true;
}
