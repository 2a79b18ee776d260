// Stands in for the NGUI interface kit's UIScrollView: moves a clipped panel over its content.
// The content moves one way and the panel's clip offset the other, so the content seen moves.
using UnityEngine;

/// <summary>
/// A panel whose content is dragged under its clip region.
/// </summary>
[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
	}

	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;

	/// <summary>
	/// Called when a drag of the view ends.
	/// </summary>
	public OnDragNotification onDragFinished;

	private UIPanel mPanel;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null)
			{
				mPanel = GetComponent<UIPanel>();
			}
			return mPanel;
		}
	}

	/// <summary>
	/// The content's bounds in the view's own space.
	/// </summary>
	internal Bounds bounds
	{
		get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); }
	}

	/// <summary>
	/// Moves the content by relative (in the view's parent space) and the clip region against it.
	/// </summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null)
		{
			Vector2 co = p.clipOffset;
			co.x -= relative.x;
			co.y -= relative.y;
			p.clipOffset = co;
		}
	}

	/// <summary>
	/// Shows the part of the content given by x (0 left edge, 1 right edge) and y (0 top, 1
	/// bottom), along the axes the view moves on. Content smaller than the clip region sits at
	/// its left and top edges.
	/// </summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		UIPanel p = panel;
		if (p == null)
		{
			return;
		}
		Bounds b = bounds;
		Vector4 clip = p.finalClipRegion;
		float halfW = clip.z * 0.5f;
		float halfH = clip.w * 0.5f;

		float left = b.min.x;
		if (b.size.x > clip.z)
		{
			left = Mathf.Lerp(b.min.x, b.max.x - clip.z, Mathf.Clamp01(x));
		}
		float top = b.max.y;
		if (b.size.y > clip.w)
		{
			top = Mathf.Lerp(b.max.y, b.min.y + clip.w, Mathf.Clamp01(y));
		}

		Vector3 rel = Vector3.zero;
		if (movement != Movement.Vertical)
		{
			rel.x = clip.x - (left + halfW);
		}
		if (movement != Movement.Horizontal)
		{
			rel.y = clip.y - (top - halfH);
		}
		MoveRelative(rel);
	}

	/// <summary>
	/// Back to the start: the content's top left corner at the clip region's.
	/// </summary>
	public void ResetPosition()
	{
		SetDragAmount(0f, 0f, false);
	}

	/// <summary>
	/// Drags the content by delta along the axes the view moves on.
	/// </summary>
	internal void Drag(Vector2 delta)
	{
		if (!enabled)
		{
			return;
		}
		Vector3 rel = new Vector3(delta.x, delta.y, 0f);
		if (movement == Movement.Horizontal)
		{
			rel.y = 0f;
		}
		else if (movement == Movement.Vertical)
		{
			rel.x = 0f;
		}
		MoveRelative(rel);
	}

	/// <summary>
	/// The end of a press on the view ends a drag.
	/// </summary>
	internal void Press(bool pressed)
	{
		if (!pressed && enabled && onDragFinished != null)
		{
			onDragFinished();
		}
	}
}
