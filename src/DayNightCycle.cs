/*
 * Parents itself to the main camera once one exists, then drives a window-glow material's alpha
 * from the normalized time of the child animation's "Cycle_01" state. Between startLights and
 * endLights the glow fades in over timeToLightUp seconds, and after endLights it fades out over
 * the same span. Both fades share one timer, which is reset when a fade completes. When the time
 * passes 1 it wraps and both fade flags clear, so the next cycle repeats.
 */
using UnityEngine;

public class DayNightCycle : MonoBehaviour
{
	
	GameObject mainCamera;
	
	public Animation anim;
	public float cycleLength;
	
	public Material NightTimeWindowGlow;
	
	public float startLights;
	public float endLights;
	public float timeToLightUp;
	
	float timer = 0f;
	
	bool startFadeDone = false;
	bool endFadeDone = false;
	
	// Use this for initialization
	void Start ()
	{
		anim = this.gameObject.GetComponentInChildren<Animation>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The camera search is retried every frame until Camera.main exists; once parented, this
		// object follows the camera.
		if(!mainCamera)
		{
			if(Camera.main && Camera.main.gameObject)
			{
				mainCamera = ((Camera)Camera.main).gameObject;
				this.transform.position = mainCamera.transform.position;
				this.transform.rotation = mainCamera.transform.rotation;
				this.transform.parent = mainCamera.transform;
			}
		}
	
		// Cache.
		float time = anim.GetComponent<Animation>()["Cycle_01"].normalizedTime;
		
		if(time < 0.05f)
		{
			NightTimeWindowGlow.SetColor("_TintColor", new Color(1,1,1,0));
			anim.GetComponent<Animation>()["Cycle_01"].speed = cycleLength;
		}
		
		if(time >= startLights && time <= endLights && !startFadeDone)
		{
			if(timer <= timeToLightUp)
			{
				// With timeToLightUp 2, alpha rises by deltaTime/2 per frame and reaches 1 after
				// about 2 seconds. If endLights arrives first, the fade-out starts from whatever
				// timer value remains.
				NightTimeWindowGlow.SetColor("_TintColor", new Color(1,1,1,timer/timeToLightUp));
				timer += Time.deltaTime;
			}
			else
			{
				startFadeDone = true;
				timer = 0f;
			}
		}
		
		if(time >= endLights && !endFadeDone)
		{
			if(timer <= timeToLightUp)
			{
				NightTimeWindowGlow.SetColor("_TintColor", new Color(1,1,1,1f-(timer/timeToLightUp)));
				timer += Time.deltaTime;
			}
			else
			{
				endFadeDone = true;
				timer = 0f;
			}
		}
		
		// Wrap around.
		if (time >= 1.0f) {
			// Subtracting 1 keeps the overshoot, so 1.02 becomes 0.02 rather than 0.
			anim.GetComponent<Animation>()["Cycle_01"].normalizedTime = time - 1.0f;
			endFadeDone = false;
			startFadeDone = false;
		}
	}
}
