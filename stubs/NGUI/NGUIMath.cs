// Stands in for the NGUI interface kit's NGUIMath: the bounds of the widgets below a transform.
using UnityEngine;

/// <summary>
/// Bounds of widget trees.
/// </summary>
public static class NGUIMath
{
	/// <summary>
	/// World-space bounds of the active widgets at and below the transform (centred on it, of no
	/// size, when there are none).
	/// </summary>
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		bool any = false;
		Bounds b = new Bounds(trans != null ? trans.position : Vector3.zero, Vector3.zero);
		if (trans == null)
		{
			return b;
		}
		foreach (UIWidget w in trans.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled)
			{
				continue;
			}
			foreach (Vector3 corner in w.worldCorners)
			{
				if (!any)
				{
					b = new Bounds(corner, Vector3.zero);
					any = true;
				}
				else
				{
					b.Encapsulate(corner);
				}
			}
		}
		return b;
	}

	/// <summary>
	/// Bounds of the active widgets at and below content, in the space of relativeTo.
	/// </summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		bool any = false;
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		if (relativeTo == null || content == null)
		{
			return b;
		}
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled)
			{
				continue;
			}
			foreach (Vector3 corner in w.worldCorners)
			{
				Vector3 p = relativeTo.InverseTransformPoint(corner);
				if (!any)
				{
					b = new Bounds(p, Vector3.zero);
					any = true;
				}
				else
				{
					b.Encapsulate(p);
				}
			}
		}
		if (!any)
		{
			b = new Bounds(relativeTo.InverseTransformPoint(content.position), Vector3.zero);
		}
		return b;
	}
}
