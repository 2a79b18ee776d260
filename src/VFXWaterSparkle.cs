/*
 * Emits water sparkles on a plane placed where a fixed view direction from the main camera meets
 * the water height recorded at Start. Each frame, Update draws a randomized particle count from
 * sparkleRate. Only when that count is positive does it move and scale the plane, set playback
 * speed from the plane's movement, and emit particles at random plane points whose specular
 * strength passes specThreshold. Start zeroes the emission rate, so every particle comes from
 * these manual Emit calls.
 */
using UnityEngine;

public class VFXWaterSparkle : MonoBehaviour
{
	public float waterSpecularShininess = 10;
	public float waterSpecRand = 0.5f;
	public float specThreshold = 0.5f;
	public float specAreaRadius = 0.1f;
    public Vector3 specDir;

    public ParticleSystem sparkleParticles;
    public float sparkleRate;
    public float sparkleSizeSolidAngle = 2;
    public float sparkleSizeMinRatio = 0.4f;
    public float sparkleResizeMax = 100;
    public float sparkleLifeMax = 0.8f;
    public float sparkleLifeMin = 0.2f;
    public float playSpeedPerThousandMoveSpeed = 2;
    public float playSpeedMax = 10;
    private float _sparkleSizeSin;
    private float _sparkleParticleSizeMin;
    private float _sparkleParticleSizeMax;

    public Transform planeTransform;
	public float planeWidthRatio = 0.5f;
    public float planeSolidAngle;
    public bool updateSolidAnglePerFrame;
    private Vector3 _planeLastPosition;
	private float _planeSolidAngleSin;

    private float _waterY;
    private Transform _camTransform;

    void Start()
    {
        InitCameraTransform();

        ParticleSystem.EmissionModule em = sparkleParticles.emission;
        em.rate = new ParticleSystem.MinMaxCurve(0);

        UpdateAngle();
        _planeLastPosition = planeTransform.position;
        _waterY = _planeLastPosition.y;
    }

    void InitCameraTransform()
    {
        Camera camera = Camera.main;
        if (camera != null)
        {
            _camTransform = camera.transform;
        }
    }

    /// <summary>
    /// 2·sin(θ/2) is the chord seen per unit distance for an angle θ in degrees. planeSolidAngle 60
    /// gives 1, so the plane is as tall as its distance to the camera; sparkleSizeSolidAngle 2
    /// gives about 0.035.
    /// </summary>
    void UpdateAngle()
    {
        _planeSolidAngleSin = 2f * Mathf.Sin(Mathf.Deg2Rad * planeSolidAngle / 2);
        _sparkleSizeSin = 2f * Mathf.Sin(Mathf.Deg2Rad * sparkleSizeSolidAngle / 2);
    }
	
	void UpdatePlaneTransform(Vector3 camPos)
	{
		// Intersects the ray from the camera along specDir with the plane y = _waterY; specDir
		// needs a nonzero y that points toward the water.
		float dist = (_waterY - camPos.y) / specDir.y;
		Vector3 pos = camPos + dist * specDir;
        pos.y = _waterY;
        planeTransform.position = pos;

        Vector3 move = pos - _planeLastPosition;
        float speed = move.magnitude / Time.deltaTime;
        // Playback speed grows by playSpeedPerThousandMoveSpeed per 1000 units per second. With
        // the default 2, moving 500 units per second gives 2, and the result is kept within 1 to
        // playSpeedMax.
        float playSpeed = (playSpeedPerThousandMoveSpeed * (0.001f * speed)) + 1;
        playSpeed = Mathf.Clamp(playSpeed, 1.0f, playSpeedMax);
        sparkleParticles.playbackSpeed = playSpeed;
        _planeLastPosition = pos;

        float distToCam = (pos - camPos).magnitude;

        if (updateSolidAnglePerFrame)
        {
            UpdateAngle();
        }

        float scale = _planeSolidAngleSin * distToCam;
        planeTransform.localScale = new Vector3(scale * planeWidthRatio, scale, 1f);

        _sparkleParticleSizeMax = Mathf.Min(_sparkleSizeSin * distToCam, sparkleResizeMax);
        _sparkleParticleSizeMin = _sparkleParticleSizeMax * sparkleSizeMinRatio;
	}
	
	void Update ()
    {
        // Fractional counts are resolved randomly: rate 45 at 60 frames per second gives 0.75, so
        // one sparkle is emitted with probability 0.75 and none otherwise.
        float fSparkleCount = sparkleRate * Time.deltaTime;
        float fPartial = Mathf.Floor(fSparkleCount);
        int sparkleCount = (int)fPartial + (UnityEngine.Random.value < (fSparkleCount - fPartial) ? 1 : 0);
        if (sparkleCount > 0)
        {
            Vector3 camPos;
            if (_camTransform == null)
            {
                InitCameraTransform();
                // Without a camera, the plane's own position stands in, so that frame the plane
                // lands on itself at distance zero and its scale and sparkle size become zero.
                camPos = planeTransform.position;
            }
            else
            {
                camPos = _camTransform.position;
            }

            UpdatePlaneTransform(camPos);
            Vector3 particlePlaneSize = sparkleParticles.shape.box;

            ParticleSystem.EmitParams param = new ParticleSystem.EmitParams();

            for (int i = 0; i < sparkleCount; i++)
            {
                Vector3 posOnPlane = new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(-0.5f, 0.5f), 0);

                // Squared distance from the plane centre, scaled so an edge midpoint is 1 and a
                // corner is 2. Strength is 1 inside specAreaRadius and falls linearly to 0 at 1:
                // with radius 0.1, a value of 0.55 gives 0.5. Raised to shininess 10, that becomes
                // about 0.001, so away from the centre the random boost decides.
                float dist2 = 4 * Vector3.Dot(posOnPlane, posOnPlane);
                float fSpec = Mathf.Clamp01(1 - (dist2 - specAreaRadius) / (1 - specAreaRadius));
                float specular1 = Mathf.Pow(fSpec, waterSpecularShininess);


                float randMod = UnityEngine.Random.value;
                randMod = randMod * randMod * randMod; // Not honestly distributed - tend toward zero
                specular1 += waterSpecRand * randMod;


                if (specular1 < specThreshold)
                {
                    continue;
                }
                // Remaps the surviving strength from threshold..1 onto 0..1. Threshold 0.5 and
                // strength 0.75 give 0.5, which means a size halfway between min and max and a
                // lifetime of 0.5 with the defaults.
                specular1 = Mathf.Clamp01((specular1 - specThreshold) / (1f - specThreshold));

                Vector3 pos = planeTransform.TransformPoint(posOnPlane);
                
                param.position = pos;
                param.startSize = Mathf.Lerp(_sparkleParticleSizeMin, _sparkleParticleSizeMax, specular1);
                param.startLifetime = Mathf.Lerp(sparkleLifeMin, sparkleLifeMax, specular1);
                sparkleParticles.Emit(param, 1);
            }
        }
    }
}
