using UnityEngine;

public class VfxVolcanoSmoke : SVTouchBehavior {

	public Renderer volcanoRenderer;//the mesh renderer for the volcano
	public Renderer cloudRenderer;//the mesh renderer for the clouds
	
	private Material _volcanoMaterial; //material of the volcano
	private Material _cloudMaterial;//material of the clouds
	
	public float lightTapBoost = 4; // multiplier for trigger tap intensity
	public float cloudIntensity = 2; // multiplier for cloud intensity versus volcano intensity
	public float lightBaseIntensity = 1; // the base intensity of the volcano
	public float lightNoiseIntensity = 0.5f; // the intensity of the random noise effect on the volcano
	public float lightNoiseFrequency = 2; // the frequency of the random noise switch
	public float boostDuration = 2; // duration of the smoke spew
	
	public AnimationCurve boostCurve = new AnimationCurve(new Keyframe(0,1), new Keyframe(1,0)); //intensity drop from initial to base (normally 0)
	
	private int _intensityPropertyId; //cached property lookup
	
	private float _boostTimer = 0; //timer for the duration of the intensity boost
	
	// handle touch gesture on the object
	public override bool OnTouch(SVGestureEvent gesture)
	{
		if (gesture is SVTapEvent) {
			Rumble();
			return true;
		}
		
		return false;
	}
	public void Rumble()
	{
		// Each tap restarts the boost from full.
		_boostTimer = boostDuration;
		
		
		SVRtsCameraController.Shake();
		
		TormeVexNotifications.RaiseSound("sndVolcano", null);
		Handheld.Vibrate();
	}
	
	public static VfxVolcanoSmoke Instance
	{
		get;
		private set;
	}

	//static volcano manager that provides access to an active volcano
	void Awake ()
	{
		// The last volcano to awake becomes Instance.
		Instance = this;
	}
	
	//gets the inital material from the renderer; alternatively, this could create a new material
	//with a given shader as required
	void Start () 
	{
		// .material gives each renderer its own copy, so intensity changes do not reach other
		// renderers sharing the material.
		_volcanoMaterial = volcanoRenderer.material;
		_cloudMaterial = cloudRenderer.material;
		_intensityPropertyId = Shader.PropertyToID("_Intensity");
	}
	
	void Update () 
	{
		//sets the current intensity based on boost and final value applies to renderer material
		//intensity is random for the 'lightning' flash effect
		if(volcanoRenderer != null)
		{			
			float boost;
			if(_boostTimer > 0)
			{
				// Right after a tap the curve is at time 0, so the default gives 1+4×1 = 5. At the
				// end it reaches 1.
				boost = 1+lightTapBoost*boostCurve.Evaluate(1-_boostTimer/boostDuration);
				_boostTimer -= Time.deltaTime;
			}
			else
			{
				boost = 1;
			}
			
		
			// Noise is 0..1 along a fixed row. Base 1 and noise 0.5 give 1 to 1.5 before boost.
			// Uses real time, so it keeps running when the game is paused.
			float noise = Mathf.PerlinNoise(lightNoiseFrequency*Time.realtimeSinceStartup, 4.5f);
			float intensity = boost*(lightBaseIntensity + (lightNoiseIntensity)*noise);
			
			_volcanoMaterial.SetFloat(_intensityPropertyId, intensity);
			// Clouds follow the same intensity scaled by cloudIntensity.
			_cloudMaterial.SetFloat(_intensityPropertyId, intensity*cloudIntensity);
		}
	}
}
