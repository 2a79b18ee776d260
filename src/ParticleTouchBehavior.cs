/*
 * Plays a particle effect when this object is tapped, with repeat taps throttled by tapDelay. The
 * effect is placed in this object's local space. Depending on the flags, it goes at the object
 * origin, at the ray hit on this object's own collider, or at the ground point under the touch.
 * Non-tap gestures, and taps that come too soon, return false.
 */
using UnityEngine;

public class ParticleTouchBehavior : SVTouchBehavior
{
    public GameObject particlePrefab;

    public bool useRealTouchPos;
    public bool ignoreTouchPos;

    private float lastTapTimestamp;
    public float tapDelay = 0.5f;

    public override bool OnTouch(SVGestureEvent gesture)
    {
        if (gesture as SVTapEvent != null)
        {
            // Uses real time, so the throttle ignores the time scale. The timestamp starts at 0,
            // so with a 0.5 delay a tap 0.3 s after startup is rejected.
            if (Time.realtimeSinceStartup - lastTapTimestamp < tapDelay)
            {
                return false;
            }
            // Recorded before the prefab check, so a tap throttles the next one even when no
            // effect plays.
            lastTapTimestamp = Time.realtimeSinceStartup;

            if ((this.particlePrefab != null))
            {
                Vector3 touchPos = Vector3.zero;

                if (!ignoreTouchPos)
                {
                    if (useRealTouchPos)
                    {
                        var ray = Camera.main.ScreenPointToRay(gesture.Position);
                        var col = this.GetComponent<Collider>();
                        RaycastHit info;

                        // If the ray misses the collider, or there is no collider, the effect
                        // plays at the local origin.
                        if (col != null && col.Raycast(ray, out info, float.PositiveInfinity))
                        {
                            touchPos = this.transform.InverseTransformPoint(info.point);
                        }
                    }
                    else
                    {
                        // The ground point under the touch is converted into this object's local
                        // space.
                        touchPos = transform.InverseTransformPoint(SVTouchManager.GroundPositionFromScreen(gesture.Position));
                    }
                }

                var pem = SVParticleEffectManager.Instance;
                if (pem != null)
                {
                    pem.Play(this.transform, this.particlePrefab, touchPos);
                }
            }

            return true;
        }

        return false;
    }
}
