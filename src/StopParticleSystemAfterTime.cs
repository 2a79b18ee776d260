/*
 * Stops the attached particle system once accumulated frame time exceeds seconds. A negative value
 * disables the timer, and stopping sets it back to -1.
 */
using UnityEngine;

public class StopParticleSystemAfterTime : MonoBehaviour
{
    public int seconds = -1;

    private float _timePast = 0f;

    void Update()
    {
        if(seconds >= 0)
        {
            this._timePast += Time.deltaTime;
            if (_timePast > seconds)
            {
                this.GetComponent<ParticleSystem>().Stop();
                this.seconds = -1;
            }
        }
    }
}
