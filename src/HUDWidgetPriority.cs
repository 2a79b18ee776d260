/*
 * Mirrors a component's enabled state into Visible and reports each change, with the component
 * itself, through one static event.
 */
using System;
using UnityEngine;

public class HUDWidgetPriority : MonoBehaviour
{
    public int Priority;
    public HUDWidgetPriorityHandler.HUDWidgetGroup Group;
    
    public bool Visible;
    /// <summary>
    /// Because the event is static, a single subscriber receives changes from every instance, so it
    /// must use the sender argument to tell which component changed.
    /// </summary>
    static public event Action<HUDWidgetPriority, bool> VisibilityChanged;

    private void Start()
    {
    }

    private void Awake()
    {
    }

    private void Update()
    {
    }

    void OnEnable()
    {
        Visible = true;
        if (VisibilityChanged != null)
            VisibilityChanged(this, Visible);
    }

    void OnDisable()
    {
        Visible = false;
        if (VisibilityChanged != null)
            VisibilityChanged(this, Visible);
    }
}
