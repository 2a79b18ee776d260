/*
 * Single hook for setting up a given target GameObject.
 */
using UnityEngine;

public interface ITargetSetup
{
	void Setup( GameObject target );
}
