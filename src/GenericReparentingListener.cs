using System;
using UnityEngine;

// Ties together the Listener component with a Lambda for easy notification setup.
// Be sure to call UnsubscribeFromReparentMessages when you are no longer interested
// to avoid dangling references to callbacks from the script component.
public class GenericReparentingListener : MonoBehaviour, IReparentedChildListener
{
    public event Action<ReparentMessenger> OnAdded;
    public event Action<ReparentMessenger> OnRemoved;

#region static helpers

    // Subscribe callbacks for children being added to or removed from the game object
    public static void SubscribeToReparentMessages(GameObject obj, Action<ReparentMessenger> addHandler, Action<ReparentMessenger> removeHandler)
    {
        if (obj == null)
        {
            return;
        }

        // Only one listener component exists per object; repeated subscriptions reuse it and add
        // further handlers to the same events.
        var listener = obj.GetComponent<GenericReparentingListener>();
        if (listener == null)
        {
            // Adding the component here makes this object visible to ReparentMessenger instances
            // already below it only on their next reparent.
            listener = obj.AddComponent<GenericReparentingListener>();
        }

        if (addHandler != null)
        {
            listener.OnAdded += addHandler;
        }

        if (removeHandler != null)
        {
            listener.OnRemoved += removeHandler;
        }
    }

    // Unsubscribe a previous request
    public static void UnsubscribeFromReparentMessages(GameObject obj, Action<ReparentMessenger> addHandler, Action<ReparentMessenger> removeHandler)
    {
        // A null object or one never subscribed is a silent no-op, so unsubscribing twice is
        // harmless.
        if (obj == null)
        {
            return;
        }

        var listener = obj.GetComponent<GenericReparentingListener>();
        if (listener == null)
        {
            return;
        }

        // Removing a null or unregistered handler leaves the event unchanged, so either handler
        // may be passed as null.
        listener.OnAdded -= addHandler;
        listener.OnRemoved -= removeHandler;
    }

#endregion

#region IReparentedChildListener

    /// <summary>
    /// Called by ReparentMessenger on each ancestor carrying this interface, so one child reaching
    /// several subscribed ancestors raises one call on each.
    /// </summary>
    public void OnChildAdded(ReparentMessenger messenger)
    {
        // Notify our delegates about this event
        if (OnAdded != null)
        {
            OnAdded(messenger);
        }
    }

    public void OnChildRemoved(ReparentMessenger messenger)
    {
        // Notify our delegates about this event
        if (OnRemoved != null)
        {
            OnRemoved(messenger);
        }
    }

#endregion
}
