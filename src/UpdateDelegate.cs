using System;
using UnityEngine;

/// <summary>
/// An update monitor - if you have a gameobject that wants to receive update ticks it can use this.
/// It will create a monitoring object to collect the events, and can be stacked to allow others to receive too.
/// </summary>
public class UpdateDelegate : MonoBehaviour
{
  event System.Action UpdateEvent;
  bool removeWhenIdle;

  private void Update()
  {
    if (UpdateEvent != null)
    {
      UpdateEvent.Invoke();
    }
    else if (removeWhenIdle)
    {
      UnityEngine.Object.Destroy(this);
    }
  }

  /// <summary>
  /// Several handlers share one component per object, added on first registration.
  /// </summary>
  public static void RegisterForUpdate(GameObject go, System.Action handler)
  {
    UpdateDelegate updateDelegate = go.GetComponent<UpdateDelegate>();
    if (updateDelegate == null)
    {
      updateDelegate = go.AddComponent<UpdateDelegate>();
    }
    updateDelegate.UpdateEvent += handler;
  }

  public static void DeregisterForUpdate(GameObject go, System.Action handler)
  {
    UpdateDelegate updateDelegate = go.GetComponent<UpdateDelegate>();
    if (updateDelegate == null)
    {
      return;
    }

    updateDelegate.UpdateEvent -= handler;

    // The component is removed on its next update if no handler is registered by then, so a
    // registration made before that keeps it.
    if (updateDelegate.UpdateEvent == null)
    {
      updateDelegate.removeWhenIdle = true;
    }
  }
}
