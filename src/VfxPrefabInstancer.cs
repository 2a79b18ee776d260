using UnityEngine;
using System.Collections;

/// <summary>
/// Utility that takes a GameObject and will instantiate 0 or more prefabs
/// and make them children (or not) of the GameObject.
/// </summary>
public class VfxPrefabInstancer : MonoBehaviour 
{
	//if positive, wait this time before instantiation
	public float delay = 0.0f;
	
	//the prefabs to instantiate
	public GameObject[] prefabs;

	//if true, instanaites will be unparented
	public bool unparent = false;

    public GameObject[] instances { get; private set;}
	
	
	void OnEnable () 
	{
		if(delay > 0)
		{
			StartCoroutine(Delay());
		}
		else
		{
			MakeInstace();
		}
	}
	
	private IEnumerator Delay()
	{
		yield return new WaitForSeconds(delay);
		
		MakeInstace();
		
	}
	
	private void MakeInstace()
	{
		// Created once, sized to prefabs. Later enables only fill empty slots, including slots
		// whose instance was destroyed.
		if(instances==null)
		{
			instances=new GameObject[prefabs.Length];
			if(instances==null)
			{
				return;
			}
		}

		for(int i=0; i<prefabs.Length; i++)
		{
			if( instances[i]==null)
			{
				GameObject instance = (GameObject)GameObject.Instantiate(prefabs[i]);
				if(instance != null)
				{
					instances[i]=instance;
					//make transform have no effect
					Transform trans = instance.transform;
					// Parent first, then reset local values, so the instance takes this object's
					// pose. Unparenting afterwards keeps that world pose.
					trans.parent = this.gameObject.transform;
					trans.localPosition = Vector3.zero;
					trans.localRotation = Quaternion.identity;
					trans.localScale = Vector3.one;
				
					if(unparent)
					{
						trans.parent = null;
					}
				}
			}
		}
	}
}
