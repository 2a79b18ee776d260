/*
 * Activates the enableObjects and deactivates the disableObjects when the component is enabled,
 * and reverses both when it is disabled. If a collider is assigned, the same switch follows that
 * collider's enabled flag every frame.
 */
using UnityEngine;

public class GameObjectEnableSwitch : MonoBehaviour 
{
    [TooltipAttribute("An optional collider script to listen for enable/disable on.")]
    public Collider optionalCollider;
    public GameObject[] enableObjects;
    public GameObject[] disableObjects;
    
    private bool _enabled = false;
        
    void OnEnable()
    {
        this.ToggleObjects(true);
    }
    
    void OnDisable()
    {
        this.ToggleObjects(false);
    }
    
    void Update()
    {
        // _enabled holds the last state that was applied, so the objects change only when the
        // collider differs from it. For example, disabling the collider after OnEnable switches
        // the objects on the next Update.
        if (this.optionalCollider != null && this.optionalCollider.enabled != _enabled)
        {
            this.ToggleObjects(!_enabled);
        }
    }
    
    private void ToggleObjects(bool enable)
    {
        foreach (GameObject obj in enableObjects)
        {
            obj.SetActive(enable);
        }
        foreach (GameObject obj in disableObjects)
        {
            obj.SetActive(!enable);
        }
        _enabled = enable;
    }

}
