// Stands in for the NGUI interface kit's UIButton: runs its onClick delegates when clicked, while
// it is enabled.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A button: state colours from UIButtonColor, and the onClick list run on click.
/// </summary>
public class UIButton : UIButtonColor
{
	/// <summary>
	/// The button whose onClick list is running.
	/// </summary>
	private static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// <summary>
	/// Enabled, with its collider (if any) enabled. Setting it turns the collider (or, without
	/// one, the button) on or off and shows the normal or disabled state.
	/// </summary>
	public override bool isEnabled
	{
		get
		{
			if (!enabled)
			{
				return false;
			}
			Collider col = GetComponent<Collider>();
			return col == null || col.enabled;
		}
		set
		{
			Collider col = GetComponent<Collider>();
			if (col != null)
			{
				col.enabled = value;
			}
			else
			{
				enabled = value;
			}
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	protected virtual void OnClick()
	{
		if (current == null && isEnabled)
		{
			current = this;
			try
			{
				EventDelegate.Execute(onClick);
			}
			finally
			{
				current = null;
			}
		}
	}
}
