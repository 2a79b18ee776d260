/*
 * Turns every listed GameObject on when enabled and off when disabled (reversed by
 * invertActivate), each only if its update flag is set.
 */
using UnityEngine;

	

public class ToggleActivateByGameObject : MonoBehaviour
{
	public bool invertActivate;
	public bool updateOnEnable;
	public bool updateOnDisable;
	
	public GameObject[] gameObjects;
	
	private void OnEnable ()
	{
		if(updateOnEnable)
		{
			foreach(GameObject go in gameObjects)
			{
				go.SetActive(!invertActivate);
			}
		}
	}
	
	private void OnDisable ()
	{
		if(updateOnDisable)
		{
			foreach(GameObject go in gameObjects)
			{
				go.SetActive(invertActivate);
			}
		}
	}
}
