/*
 * Runs a two-phase tween on the main camera. On enable it records the current X rotation and field
 * of view, moves both to the target values over _tweenSeconds, then moves them back over the same
 * time. After that it disables itself and raises the static OnFinishBeautyMode event.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class SVCameraBeautyMode : MonoBehaviour 
{
    float _startRotateX = 0.0f;
    float _startFieldOfView = 0.0f;
    float _elapsedTime = 0.0f;
    bool _tweeningIn = true;

    public float _tweenSeconds = 2.0f;
    public float _targetRotateX = 14.0f;
    public float _targetFieldOfView = 50.0f;

    public delegate void FinishBeautyModeHandler();
    public static event FinishBeautyModeHandler OnFinishBeautyMode;

    public static void RaiseFinishBeautyMode()
    {
        if(OnFinishBeautyMode != null)
        {
            OnFinishBeautyMode();
        }
    }

    void OnEnable()
    {
        _tweeningIn = true;
        _startRotateX = Camera.main.transform.eulerAngles.x;
        _startFieldOfView = Camera.main.fieldOfView;
        _elapsedTime = 0.0f;
    }

    void Update()
    {
        _elapsedTime += Time.deltaTime;
        // InverseLerp clamps the result to 0 to 1; with _tweenSeconds 2 and 0.5 seconds elapsed
        // the percent is 0.25, so a start angle of 0 and a target of 14 give 3.5 degrees.
        float lerpPercent = Mathf.InverseLerp(0.0f, _tweenSeconds, _elapsedTime);

        Vector3 camAngles = Camera.main.transform.eulerAngles;
        
        float startRotation;
        float factoryFieldOfView;

        if (_tweeningIn)
        {
            // LerpAngle takes the shorter way around 360, so 350 to 14 passes through 0 instead of
            // sweeping back through 180.
            startRotation = Mathf.LerpAngle(_startRotateX, _targetRotateX, lerpPercent);
            factoryFieldOfView = Mathf.Lerp(_startFieldOfView, _targetFieldOfView, lerpPercent);
        }
        else
        {
            startRotation = Mathf.LerpAngle(_targetRotateX, _startRotateX, lerpPercent);
            factoryFieldOfView = Mathf.Lerp(_targetFieldOfView, _startFieldOfView, lerpPercent);
        }

        camAngles.x = startRotation;
        Camera.main.transform.eulerAngles = camAngles;
        Camera.main.fieldOfView = factoryFieldOfView;

        if (_elapsedTime > _tweenSeconds)
        {
            if (_tweeningIn)
            {
                _elapsedTime = 0.0f;
                _tweeningIn = false;
            }
            else
            {
                enabled = false;
                RaiseFinishBeautyMode();
            }
        }
    }
}
