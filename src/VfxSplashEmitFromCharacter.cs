using UnityEngine;

public class VfxSplashEmitFromCharacter : MonoBehaviour, ITargetSetup
{
	//the transform to follow
	public Transform target;
	
	//the cached transform
	private Transform _transform;
	
	//cached target info - used by the boost calculation
	private Vector3 _lastTargetPosition;
	
	//the particle system; used to turn emission on/off when above/below water
	public ParticleSystem splashParticle;
	private ParticleSystem.EmissionModule _emission;
	
	//if true, the position is constrained on the plane
	public bool constrainToSurface = false;
	
	//if true, emits at any height below water
	public bool emitUnderWater = false;
	
	//if true, emits above water
	public bool emitAboveWater = false;
	
	//the plane position; has no obvious relationship with the camera
	public float waterY;
	
	//if true, the script automatically emits a burst of particles at a high rate of vertical movements
	public bool doSplashBoost = true;
	
	//the speed (in y units) that will trigger a new boost
	public float splashBoostYSpeed = 100.0f;
	
	//the number of particles to emit on a boost
	public int splashBoostCount = 2;
	
	//the duration to disable additional boosts after one has been triggered
	public float splashBoostCooldownDuration = 0.2f;

	//the timer that controls the splash cooldown
	private float _splashBoostTimer = 0.0f;
	
	//the threshold for the purposes of emitUnderWater/emitAboveWater; ie, the height from the water Y-value that
	//the particles will be visible above or below the water
	public float waterLayerHalfHeight = 5.0f;
	
	public void Setup( GameObject newTarget )
	{
		if(newTarget == null) return;
				
		this.target = newTarget.transform;
		// Reruns Start so the previous position is the new target's, avoiding a false speed spike
		// on the next frame.
		this.Start();
	}
	
	void Start () 
	{
		_transform = transform;
		if(splashParticle != null)
		{
			_emission = splashParticle.emission;
		}
		if(target != null)
		{
			_lastTargetPosition = target.position;
		}
	}
	
	void Update () 
	{
	
		if(target == null)
		{
			return;
		}
		
		Vector3 targetPosition = target.position;
		
		//check to enable/disable the particle emitter
		if(splashParticle != null)
		if((!emitUnderWater && targetPosition.y < waterY-waterLayerHalfHeight) || (!emitAboveWater && targetPosition.y > waterY+waterLayerHalfHeight))
		{
			_emission.enabled = false;
		}
		else
		{
			_emission.enabled = true;
		}
		
	
		//if enabled, look for boosts
		if(doSplashBoost)
		{
			// During cooldown speed is not measured, but the last position still updates every
			// frame.
			if(_splashBoostTimer > 0)
			{
				_splashBoostTimer -= Time.deltaTime;
			}
			else
			{
				//calculate the boost
				Vector3 trajectory = (targetPosition-_lastTargetPosition)/Time.deltaTime;
				
				float speed = Mathf.Abs(trajectory.y);
				
				//boost if needed
				if(speed > splashBoostYSpeed)
				{
					if(splashParticle != null)
					{
						splashParticle.Emit(splashBoostCount);
					}
					_splashBoostTimer = splashBoostCooldownDuration;
				}
			}
		}
		
		Vector3 desiredPosition = targetPosition;
		
		//if preferred, constrain the resulting movement to calculated water position
		if(constrainToSurface)
		{
			// Follows the target in x and z only.
			desiredPosition.y = waterY;
		}
		
		//apply the calculated position
		_transform.position = desiredPosition;
		
		//update the last known position
		_lastTargetPosition = targetPosition;
	}
}
