// Stands in for the NGUI interface kit's UIStretch: sizes its widget to the screen.
using UnityEngine;

/// <summary>
/// Each Update sizes its widget to relativeSize of the virtual screen (its root's height units),
/// in the directions style names.
/// </summary>
public class UIStretch : MonoBehaviour
{
	public enum Style
	{
		None,
		Horizontal,
		Vertical,
		Both,
	}

	public Style style = Style.None;
	public Vector2 relativeSize = Vector2.one;

	private void Update()
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget == null || style == Style.None)
		{
			return;
		}
		float adjust = UIRoot.GetPixelSizeAdjustment(gameObject);
		int w = widget.width;
		int h = widget.height;
		if (style == Style.Horizontal || style == Style.Both)
		{
			w = Mathf.RoundToInt(Screen.width * adjust * relativeSize.x);
		}
		if (style == Style.Vertical || style == Style.Both)
		{
			h = Mathf.RoundToInt(Screen.height * adjust * relativeSize.y);
		}
		widget.SetDimensions(w, h);
	}
}
