/*
 * Each time the object is enabled, waits timer seconds and then deactivates or destroys it;
 * unparentOnStart detaches it from its parent first.
 */
using UnityEngine;
using System.Collections;

public class VfxDestroyTimer : MonoBehaviour
{
    public float timer = 0;
    public bool disableRatherThanDestroy = false;
    public bool unparentOnStart = false;
    
    void Start()
    {
        if (unparentOnStart)
        {
            this.transform.parent = null;
        }
    }

    void OnEnable()
    {
        StartCoroutine(DelayDestroy());
    }

    IEnumerator DelayDestroy()
    {
        yield return new WaitForSeconds(timer);
        // Deactivating keeps the object reusable: the next enable starts a fresh countdown.
        if (disableRatherThanDestroy)
        {
            this.gameObject.SetActive(false);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }
}
