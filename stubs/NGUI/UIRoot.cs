// Stands in for the NGUI interface kit's UIRoot: the top of an interface tree, which scales the
// interface to a fixed virtual height.
using UnityEngine;

/// <summary>
/// Top of the interface: its virtual screen is activeHeight units high, whatever the screen's pixels.
/// </summary>
public class UIRoot : MonoBehaviour
{
	/// <summary>
	/// Virtual height of the screen.
	/// </summary>
	public int manualHeight = 720;

	public int activeHeight
	{
		get { return Mathf.Max(2, manualHeight); }
	}

	/// <summary>
	/// Virtual units per screen pixel.
	/// </summary>
	internal float pixelSizeAdjustment
	{
		get
		{
			int height = Screen.height;
			return height > 0 ? (float)activeHeight / height : 1f;
		}
	}

	/// <summary>
	/// Virtual units per screen pixel for the object's root (1 when it has none).
	/// </summary>
	public static float GetPixelSizeAdjustment(GameObject go)
	{
		UIRoot root = NGUITools.FindInParents<UIRoot>(go);
		return root != null ? root.pixelSizeAdjustment : 1f;
	}
}
