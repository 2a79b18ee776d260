using System.Collections.Generic;
using UnityEngine;

// This must be attached to every game object that will be reparented by the player
// It detects changes in its parents' transform placement and notifies
// all possibly concerned parties.
public class ReparentMessenger : MonoBehaviour
{
    private HashSet<IReparentedChildListener> _listeners = new HashSet<IReparentedChildListener>();

    // Make sure we get called for the first time manually, since we cannot link this component
    // while still processing an OnTransformParentChanged
    private void Start()
    {
        // Announces the initial parents once; until then the child has no listeners recorded.
        NotifyChanges();
    }

    private void OnDestroy()
    {
        // Destroyed children report removal to every listener recorded at the last parent change,
        // so listeners must not assume the child is still usable.
        if (_listeners.Count > 0)
        {
            foreach (var listener in _listeners)
            {
                listener.OnChildRemoved(this);
            }
        }
    }

    // Called whenever this gameobject is reparented
    private void OnTransformParentChanged()
    {
        NotifyChanges();
    }

    /// <summary>
    /// Every old listener gets a removal and every new one an addition, even when a listener is in
    /// both sets; a move inside the same parent yields removed then added.
    /// </summary>
    private void NotifyChanges()
    {
        // Find all possibly interested listeners in our parents' transform.
        var parentListeners = new HashSet<IReparentedChildListener>();
        // Walks to the root, so a listener two or three levels up is notified too.
        for (var current = transform.parent; current != null; current = current.parent)
        {
            IReparentedChildListener listener = current.GetComponent<IReparentedChildListener>();
            if (listener != null)
            {
                parentListeners.Add(listener);
            }
        }

        // Notify all old listeners first that we are leaving
        if (_listeners.Count > 0)
        {
            foreach (var listener in _listeners)
            {
                listener.OnChildRemoved(this);
            }
        }

        // Notify the new listeners that we are arriving
        if (parentListeners.Count > 0)
        {
            foreach (var listener in parentListeners)
            {
                listener.OnChildAdded(this);
            }
        }

        // Track the new listeners so that we can notify them when they are detached as well
        _listeners = parentListeners;
    }
}
