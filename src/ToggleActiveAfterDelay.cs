/*
 * Hides the listed objects on Awake when `deactivateAllOnAwake` is set, then in Start schedules
 * each inactive one to switch on after `delay` through the `GameHelper.DelayedSetActive`
 * coroutine. When `toggleCollider` is set, it also enables their colliders.
 */
using UnityEngine;

public class ToggleActiveAfterDelay : MonoBehaviour 
{
    public float delay;
    public GameObject[] gameObjects;
    public bool toggleCollider;
    public bool deactivateAllOnAwake = true;

	// Use this for initialization
	void Awake () 
    {
        if (deactivateAllOnAwake)
        {
            foreach (GameObject o in gameObjects)
            {
                // Null entries are skipped, here and in Start.
                if (o != null && o.activeSelf)
                    o.SetActive(false);
            }
        }
	}

    void Start () 
    {
        bool newState = true;

        foreach (GameObject o in this.gameObjects)
        {
            if (o != null)
            {
                // Only objects that are inactive at Start get the delayed activation.
                if (o.activeSelf != newState)
                    StartCoroutine(GameHelper.DelayedSetActive(o, true, this.delay));

                // The collider is enabled at once in Start, not after the delay.
                if (toggleCollider)
                {
                    Collider c = o.GetComponent<Collider>();
                    if (c != null)
                        c.enabled = newState;
                }
            }
        }
    }
}
