/*
 * Drives a particle system's playback speed from the main camera's speed each frame, so the glint
 * animates only while the camera moves and freezes when it stops.
 */
using UnityEngine;

public class VfxGlintOnCameraMove : MonoBehaviour
{
    public ParticleSystem particleSystem;
    public float playSpeedPerThousandMoveSpeed = 2;

    private Transform _camTransform;
    private Vector3 _camLastPosition;

    void Start()
    {
        InitCameraTransform();
    }

    void InitCameraTransform()
    {
        Camera camera = Camera.main;
        if (camera != null)
        {
            _camTransform = camera.transform;
            // Seeding the last position here makes the first measured speed zero instead of a jump
            // from the origin.
            _camLastPosition = _camTransform.position;
        }
    }
	
    void Update()
    {
        Vector3 pos;
        if (_camTransform == null)
        {
            InitCameraTransform();
            if (_camTransform == null)
            {
                return;
            }
            pos = _camTransform.position;
        }
        else
        {
            pos = _camTransform.position;
        }

        Vector3 move = pos - _camLastPosition;
        float speed = move.magnitude / UnityEngine.Time.deltaTime;

        // A still camera gives playback 0; factor 2 at 1000 units per second gives 2.
        float playSpeed = playSpeedPerThousandMoveSpeed * (0.001f * speed);
        particleSystem.playbackSpeed = playSpeed;
        
        _camLastPosition = _camTransform.position;
    }
}
