/*
 * Turns its own component off in Awake, leaving it disabled until re-enabled.
 */
using UnityEngine;

public class SVEntityRotate : MonoBehaviour
{
	void Awake()
	{
		this.enabled = false;
	}
}
