/*
 * Points the first collision plane of this particle system at a transform found by name under its
 * ancestors, and turns collision on. With no name or no match, the component disables itself.
 */
using UnityEngine;

public class VfxParticleBindCollision : MonoBehaviour 
{
	public string collisionPlaneName;
	
	void Start () 
	{
		ParticleSystem pSystem = GetComponent<ParticleSystem>();
		if(pSystem == null) return;
		
		var collisionPlane = FindInParent(collisionPlaneName);
		if(collisionPlane != null)
		{
			ParticleSystem.CollisionModule psCollision = pSystem.collision;
			psCollision.SetPlane(0, collisionPlane);
			psCollision.enabled = true;
		}
		else
		{
			this.enabled = false;
		}
	}
	
	private Transform FindInParent(string name)
	{
		if (string.IsNullOrEmpty(name))
			return null;
		
		var t = this.transform;
		Transform childFound = null;
		// Searches upward from the parent, so this object's own children are never checked, and
		// stops at the first ancestor whose Find matches.
		while (t != null && childFound == null)
		{
			var parent = t.parent;
			
			if (parent == null)
			{
				break;
			}
			
			t = parent;
			
			childFound = t.Find(name);
		}
		
		return childFound;
	}
}
