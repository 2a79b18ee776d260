using System;
using UnityEngine;

/// <summary>
/// An update monitor - if you have a gameobject that wants to receive update ticks it can use this.
/// It will create a monitoring object to collect the events, and can be stacked to allow others to receive too.
/// </summary>
public class UpdateDelegate : MonoBehaviour
{
  event System.Action UpdateEvent;

  private void Update()
  {
    if (UpdateEvent != null)
    {
      UpdateEvent.Invoke();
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

    // The component is removed once the last handler is gone, so a later registration adds it
    // again.
    if (updateDelegate.UpdateEvent == null)
    {
      UnityEngine.Object.Destroy(updateDelegate);
    }
  }
}
