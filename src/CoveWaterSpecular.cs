using UnityEngine;


public class CoveWaterSpecular : MonoBehaviour
{
	//this script needs to be attached an empty game object as a child of the cove
    public float yOffset;
    /// <summary>
    /// World x beyond which the sparkles play. Below it, they stop.
    /// </summary>
    public float xTrigger;
    Vector3 offsetPos; 
    Vector3 startingCamPos;
    Vector3 initialSparklePos;
    private ParticleSystem _particleSystem;
    // Use this for initialization
    void Start()
    {
		startingCamPos = Camera.main.transform.position;
		initialSparklePos = gameObject.transform.position;
		_particleSystem = GetComponent<ParticleSystem>();
    }

    // Update is called once per frame
    void Update()
    {
       	if(Camera.main)
        {       
	       // Moves the sparkles by the same amount the camera has moved since Start, while keeping
	       // their height at yOffset.
	       offsetPos = Camera.main.transform.position - startingCamPos + initialSparklePos;
	       transform.position = new Vector3(offsetPos.x, yOffset, offsetPos.z);
            if (transform.position.x > xTrigger)
            {
                _particleSystem.Play();
            }
            else
            {
                _particleSystem.Stop();                
            }
        }
    }
}
