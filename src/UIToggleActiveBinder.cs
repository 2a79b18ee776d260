/*
 * Shows or hides a set of GameObjects, and optionally their colliders, from a bool property of the
 * host view model, which can be inverted.
 */
using UnityEngine;
using System.ComponentModel;

public class UIToggleActiveBinder : UIBinderBase
{
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string bindProperty;
	public int bindIndex;
	public GameObject[] gameObjects;
	public bool toggleCollider = false;	
	public bool invertProperty = false;
	
	protected override void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (e != null && e.PropertyName == bindProperty)
		{
			// Changes that arrive while the object is inactive in the hierarchy are dropped, and
			// the value is read again only at the next bind.
			if (gameObject.activeInHierarchy)
			{
				OnBind();
			}
		}
	}

	protected override void OnBind()
	{
		bool bind = GetPropertyValue<bool>(bindProperty, bindIndex);
		if(invertProperty)
		{
			bind = !bind;
		}
		
		foreach(GameObject g in gameObjects)
		{
			if(g != null)
			{
				// Checking activeSelf first skips SetActive calls that would change nothing.
				if(g.activeSelf != bind)
				{
					g.SetActive(bind);
				}
				if(toggleCollider)
				{
					Collider collider = g.GetComponent<Collider>();
					if(collider != null)
					{
						collider.enabled = bind;
					}
				}
			}
		}
	}
}
