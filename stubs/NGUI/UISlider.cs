// Stands in for the NGUI interface kit's UISlider: keeps a value from 0 to 1 and shows it on its
// foreground widget.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A bar with a value from 0 to 1 (snapped to numberOfSteps when that is above 1). A sprite
/// foreground shows the value as its fill amount; onChange runs on every change.
/// </summary>
public class UISlider : MonoBehaviour
{
	[SerializeField] private float mValue = 1f;

	public UIWidget foregroundWidget;
	public int numberOfSteps = 0;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	public float value
	{
		get
		{
			float v = Mathf.Clamp01(mValue);
			if (numberOfSteps > 1)
			{
				v = Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
			}
			return v;
		}
		set
		{
			float before = this.value;
			mValue = Mathf.Clamp01(value);
			float after = this.value;
			UISprite sprite = foregroundWidget as UISprite;
			if (sprite != null)
			{
				sprite.fillAmount = after;
			}
			if (before != after)
			{
				EventDelegate.Execute(onChange);
			}
		}
	}
}
