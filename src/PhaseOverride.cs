/*
 * Holds a phase index and task number as serialized fields; its Start and Update are empty.
 */
using UnityEngine;

public class PhaseOverride : MonoBehaviour
{
	public int phaseIndex;
	public int task;
	
	void Start ()
	{
	
	}
	
	void Update ()
	{
	}
}
