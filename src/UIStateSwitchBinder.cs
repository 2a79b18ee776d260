/*
 * Activates the GameObjects paired with the current view model state and deactivates every other
 * listed object. Nothing matching brings up defaultSprite. A pair matches by substring, or by
 * exact equality when equalStateCheck is set, and an empty state matches nothing. The state is
 * read through GetPropertyValue with statePropertyIndex, where -1 is the default. manualBind stops
 * property changes from rebinding, leaving OnBind to other callers.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using UnityEngine;
using System.Collections.Generic;
using System.ComponentModel;

[System.Serializable]
[StructLayout(LayoutKind.Sequential)]
public class StateObjectPair
{
	public string state;
	public GameObject gameObject;
}

public class UIStateSwitchBinder : UIBinderBase
{
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string stateProperty;
	public int statePropertyIndex = -1;

	public StateObjectPair[] sprites;
	public GameObject defaultSprite;

	public bool equalStateCheck = false;
	public bool manualBind = false;
	public bool deactivateAllOnAwake = false;
	public bool enableMeshRenderer = false;

	/// <summary>
	/// Hides every listed object before the base Awake runs.
	/// </summary>
	protected override void Awake()
	{
		if (deactivateAllOnAwake)
		{
			foreach (StateObjectPair pair in sprites)
			{
				if (pair.gameObject != null && pair.gameObject.activeSelf)
				{
					pair.gameObject.SetActive(false);
				}
			}
		}

		base.Awake();
	}

	protected override void HandlePropertyChanged(System.Object sender, PropertyChangedEventArgs e)
	{
		if (!manualBind && e != null)
		{
			if (e.PropertyName == stateProperty)
			{
				this.OnBind();
			}
		}
	}

	[SuppressMessage("ReSharper", "PossibleNullReferenceException")]
	protected override void OnBind()
	{
		object stateObject = this.GetPropertyValue<object>(stateProperty, statePropertyIndex);
		if (stateObject == null)
		{
			return;
		}

		string state = stateObject.ToString();
		// Matches are gathered first so that an object listed under several pairs stays active if
		// any one of them matches. Deciding per pair would let a later non-matching pair switch it
		// off.
		var objectsToSetActive = new List<GameObject>();

		foreach (StateObjectPair pair in sprites)
		{
			if (pair.gameObject != null)
			{
				bool match = false;
				if (!equalStateCheck)
				{
					match = !string.IsNullOrEmpty(state) && pair.state.Contains(state);
				}
				else
				{
                    match = !string.IsNullOrEmpty(state) && pair.state.Equals(state);
				}

				if (match && !objectsToSetActive.Contains(pair.gameObject))
				{
					objectsToSetActive.Add(pair.gameObject);
				}
			}
		}

		if (defaultSprite != null)
		{
			if (objectsToSetActive.Count == 0)
			{
				ProcessSetActive(defaultSprite, true);
			}
			else
			{
				// The default is switched off with a plain SetActive, so the MeshRenderer step
				// applies only when objects are activated.
				defaultSprite.SetActive(false);
			}
		}

		foreach (StateObjectPair pair in sprites)
		{
			if (pair.gameObject != null)
			{
				if (objectsToSetActive.Contains(pair.gameObject))
				{
					ProcessSetActive(pair.gameObject, true);
				}
				else
				{
					pair.gameObject.SetActive(false);
				}
			}
		}
	}

	void ProcessSetActive(GameObject sprite, bool active)
	{
		if (sprite != null)
		{
			sprite.SetActive(active);
			// The renderer is only ever enabled here, never disabled.
			if (active && enableMeshRenderer)
			{
				MeshRenderer renderer = sprite.GetComponent<MeshRenderer>();
				if (renderer != null)
				{
					renderer.enabled = true;
				}
			}
		}
	}
}
