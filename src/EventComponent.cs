using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An entity's event hub: listeners register by event name, and FireEvent calls every listener of
/// the event's name, in the order they were added.
/// </summary>
public class EventComponent : MonoBehaviour
{
	private Dictionary<string, List<Action<EntityEvent>>> _listeners = new Dictionary<string, List<Action<EntityEvent>>>();

	public void AddListener(string eventName, Action<EntityEvent> listener)
	{
		List<Action<EntityEvent>> listeners;
		if (!_listeners.TryGetValue(eventName, out listeners))
		{
			listeners = new List<Action<EntityEvent>>();
			_listeners[eventName] = listeners;
		}
		listeners.Add(listener);
	}

	public void RemoveListener(string eventName, Action<EntityEvent> listener)
	{
		List<Action<EntityEvent>> listeners;
		if (_listeners.TryGetValue(eventName, out listeners))
		{
			listeners.Remove(listener);
		}
	}

	/// <summary>
	/// Calls the listeners of the event's name; a listener may remove itself while it runs.
	/// </summary>
	public void FireEvent(EntityEvent evt)
	{
		List<Action<EntityEvent>> listeners;
		if (evt == null || evt.Name == null || !_listeners.TryGetValue(evt.Name, out listeners))
		{
			return;
		}
		foreach (Action<EntityEvent> listener in listeners.ToArray())
		{
			listener(evt);
		}
	}
}
