/*
 * While enabled, repeatedly hides the renderer for blinkOffDurationMin plus a random extra of up
 * to blinkOffDurationRand seconds, then shows it for blinkOnDuration. The defaults give 2 to 7
 * seconds off and 0.2 on.
 */
using UnityEngine;
using System.Collections;

public class VfxMeshBlink : MonoBehaviour
{
    public float blinkOnDuration = 0.2f;
    public float blinkOffDurationMin = 2.0f;
    public float blinkOffDurationRand = 5.0f;

    private Renderer _renderer;

    void OnEnable()
    {
        _renderer = GetComponent<Renderer>();
        if (_renderer != null)
        {
            StartCoroutine(Blink());
        }
    }

    IEnumerator Blink()
    {
        while (true)
        {
            _renderer.enabled = false;
            yield return new WaitForSeconds(blinkOffDurationMin + UnityEngine.Random.Range(0, blinkOffDurationRand));
            _renderer.enabled = true;
            yield return new WaitForSeconds(blinkOnDuration);
        }
    }
}
