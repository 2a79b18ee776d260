/*
 * On each enable, waits delay seconds when it is positive. It then rumbles the volcano smoke, if
 * doVolcanoRumble is set and its instance exists, or otherwise shakes the RTS camera.
 */
using UnityEngine;
using System.Collections;

public class VfxCameraShake : MonoBehaviour
{
    public float delay = 0;
    public bool doVolcanoRumble = false;

    public void OnEnable()
    {
        StartCoroutine(DelayShake());
    }

    IEnumerator DelayShake()
    {
        if (delay > 0)
            yield return new WaitForSeconds(delay);

        if (doVolcanoRumble)
        {
            if (VfxVolcanoSmoke.Instance != null)
            {
                VfxVolcanoSmoke.Instance.Rumble();
            }
        }
        else
        {
            SVRtsCameraController.Shake();
        }
    }
}
