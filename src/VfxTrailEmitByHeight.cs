using UnityEngine;

public class VfxTrailEmitByHeight : MonoBehaviour 
{
	
	//this transform defines the node that the trail is bound to
	public Transform target;
	
	//cached transform
	private Transform _transform;
	
	//public VfxTrails object - assumes its lifetimeFromGroup is FALSE, since
	//this stops emitting at the end of the duration instead of lingering
	//when emitting is stopped.
	public VfxTrailRenderer trailRenderer;
	
	//emits a particle at the node and moves it with the trail
	public ParticleSystem particle;
	private ParticleSystem.EmissionModule _emission;
	
	//if true, constrains the trail height to a specific value
	public bool constrainToSurface = true;
	
	//the height of the hypothetical water surface; any trail pieces above the surface will
	//be visible, the trail node will be constrained to this value
	public float waterY = -39;
	
	
	// Use this for initialization
	void Start () 
	{
		_transform = transform;
		if(particle != null)
		{
			_emission = particle.emission;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Nothing moves or changes while target or trailRenderer is unassigned.
		if(target == null || trailRenderer== null) return;
		
		Vector3 trajectory = target.position;
		
		//will show the trail because we're above the 'water'
		if(trajectory.y > waterY)
		{
			trailRenderer.emit = true;
			
			if(particle != null)
			{
				_emission.enabled = true;
			}
		}
		else
		{
			trailRenderer.emit = false;
			if(particle != null)
			{
				_emission.enabled = false;
			}
		}
		
		Vector3 pos = trajectory;
		Quaternion rot = target.rotation;
		if(constrainToSurface)
		{
			// The node follows target x, z and rotation with y pinned, so the trail lies on the
			// surface.
			pos.y = waterY;
		}
		
		_transform.position = pos;
		_transform.rotation = rot;
		
		
	}
}
