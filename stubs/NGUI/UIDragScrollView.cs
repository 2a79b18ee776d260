// Stands in for the NGUI interface kit's UIDragScrollView: drags of its object drag a scroll view.
using UnityEngine;

/// <summary>
/// Passes presses and drags of its object to the scroll view (the nearest one up the tree when
/// not set).
/// </summary>
public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	private void Start()
	{
		if (scrollView == null)
		{
			scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		}
	}

	private void OnPress(bool pressed)
	{
		if (enabled && scrollView != null)
		{
			scrollView.Press(pressed);
		}
	}

	private void OnDrag(Vector2 delta)
	{
		if (enabled && scrollView != null)
		{
			scrollView.Drag(delta);
		}
	}
}
