// Stands in for the NGUI interface kit's UIAnchor: keeps its object at a side of the screen.
using UnityEngine;

/// <summary>
/// Each LateUpdate puts its object at its side of the camera's view (plus relativeOffset, in
/// view fractions), keeping its depth.
/// </summary>
public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		BottomLeft,
		Left,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		Center,
	}

	public Camera uiCamera;
	public Side side = Side.Center;
	public Vector2 relativeOffset = Vector2.zero;

	public void LateUpdate()
	{
		Camera cam = uiCamera != null ? uiCamera : NGUITools.FindCameraForLayer(gameObject.layer);
		if (cam == null)
		{
			return;
		}
		float vx = 0.5f;
		float vy = 0.5f;
		switch (side)
		{
			case Side.BottomLeft: vx = 0f; vy = 0f; break;
			case Side.Left: vx = 0f; break;
			case Side.TopLeft: vx = 0f; vy = 1f; break;
			case Side.Top: vy = 1f; break;
			case Side.TopRight: vx = 1f; vy = 1f; break;
			case Side.Right: vx = 1f; break;
			case Side.BottomRight: vx = 1f; vy = 0f; break;
			case Side.Bottom: vy = 0f; break;
		}
		Vector3 before = transform.position;
		float depth = cam.WorldToViewportPoint(before).z;
		Vector3 p = cam.ViewportToWorldPoint(new Vector3(vx + relativeOffset.x, vy + relativeOffset.y, depth));
		p.z = before.z;
		transform.position = p;
	}
}
