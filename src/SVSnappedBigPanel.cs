/*
 * Snapped panel whose pick adds drag momentum: touch movement accumulates, scaled by coeff and
 * capped, and shifts the point used to choose the nearest grid child, with a bias toward keeping
 * the current selection.
 */
using UnityEngine;

public class SVSnappedBigPanel : SVSnappedPanel
{
	protected Vector2 accumulateTouchDelta = Vector2.zero;
	protected Vector2 touchDelta = Vector2.zero;

	public float coeff = 2.5f;
	/// <summary>
	/// Cap is a quarter of the screen size, read on first use.
	/// </summary>
	public Vector2 cap = Vector2.zero;

	protected override void PickPoint(Vector3 worldPos)
	{
		// The base pick sets the range GetTarget clamps to; its selection is put back, as this
		// panel picks its own below.
		Transform picked = _selected;
		base.PickPoint(worldPos);
		_selected = picked;

		if(cap == Vector2.zero)
		{
			cap = new Vector2(Screen.width, Screen.height) * 0.25f;
		}

		if(accumulateTouchDelta != Vector2.zero)
		{
			// Reaching within one local unit of the selected cell clears the accumulated offset.
			Vector3 posInNGUISpace = this._selected.InverseTransformPoint(worldPos);
			if(posInNGUISpace.x < 1.0f && posInNGUISpace.x > -1.0f && posInNGUISpace.y < 1.0f && posInNGUISpace.y > -1.0f)
			{
				accumulateTouchDelta = Vector2.zero;
			}
		}

		touchDelta = Vector2.zero;
		if(Input.touchCount > 0)
		{
			if(Input.GetTouch(0).phase == TouchPhase.Moved)
			{
				touchDelta = Input.GetTouch(0).deltaPosition;
				// With coeff 2.5, a 10-pixel move adds 25, clamped per axis to the cap.
				accumulateTouchDelta+= touchDelta * coeff;

				if(accumulateTouchDelta.x > cap.x)
				{
					accumulateTouchDelta.x = cap.x;
				}
				if(accumulateTouchDelta.x < -cap.x)
				{
					accumulateTouchDelta.x = -cap.x;
				}

				if(accumulateTouchDelta.y > cap.y)
				{
					accumulateTouchDelta.y = cap.y;
				}
				if(accumulateTouchDelta.y < -cap.y)
				{
					accumulateTouchDelta.y = -cap.y;
				}
			}
		}


		Transform oldSelected = _selected;
		_selected = null;
		float minDist = -1.0f;

		const float selectedBoost = 0.9f;

		foreach (Transform child in Grid.transform)
		{ 
			Vector3 localPos = child.InverseTransformPoint(worldPos);
			localPos.x-= accumulateTouchDelta.x;
			localPos.y-= accumulateTouchDelta.y;

			float sqrDist = Vector3.Dot(localPos, localPos);
			if (child == oldSelected)
			{
				// Squared distance of the current selection is cut by 10%, so a rival at 100 must
				// beat 90 to take over.
				sqrDist *= selectedBoost;
			}

			// minDist starts negative so the first child always wins the first comparison.
			if (sqrDist < minDist || minDist < 0)
			{
				minDist = sqrDist;
				_selected = child;
			}
		}
	}
}
