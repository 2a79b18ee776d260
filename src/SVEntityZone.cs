/*
 * Registers each instance with SVEntitiesManager on Awake; that manager's Instance must already
 * exist.
 */
using UnityEngine;

public class SVEntityZone : MonoBehaviour
{
	public string ZoneKey;
	
	void Awake()
	{
		SVEntitiesManager.Instance.AddZone(this);
	}
}
