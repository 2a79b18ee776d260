/*
 * On each enable, waits delay seconds, then rewinds and plays the attached legacy Animation, if
 * there is one.
 */
using UnityEngine;
using System.Collections;

public class VfxAnimationDelay : MonoBehaviour
{
    public float delay = 0;

    void OnEnable()
    {
        StartCoroutine(DelayPlay());
    }

    IEnumerator DelayPlay()
    {
        yield return new WaitForSeconds(delay);

        Animation anim = GetComponent<Animation>();
        if (anim == null)
        {
            yield break;
        }

        anim.Rewind();
        anim.Play();
    }
}
