/*
 * Emits fraction times baseCount particles, rounded down but at least one for any positive
 * fraction: 0.1 of 5 gives 1.
 */
using UnityEngine;
public class VfxAnimationBurst : MonoBehaviour
{
    public ParticleSystem pSystem;
    public int baseCount = 5;

    public void Burst(float fraction)
    {
        if (pSystem != null)
        {
            int count = (int)(fraction * baseCount);
            if (fraction > 0 && count == 0)
            {
                count = 1;
            }
            pSystem.Emit(count);
        }
    }
}
