/*
 * Deactivates grid cells that lie fully outside the scroll view's clip area, checking every frame.
 * Cell size, cell center offset and clip bounds are measured from the first child, at most once
 * every five seconds. The topmost and bottommost cells are always left active.
 */
using UnityEngine;

public class DragPanelOptimizer : MonoBehaviour
{
	public UIScrollView draggablePanel;

	public UIGrid uiGrid;

	private Vector3 _cellCenterOffset;

	private const int BOUNDS_UPDATE_SECONDS = 5;

	private float _scrollAreaTop;

	private float _scrollAreaBottom;

	private Vector2 _cellSize = Vector3.zero;

	private long _lastBoundsUpdateTime = -1L;

	private void CalculateCellAndScrollAreaBounds(Transform cellTransform, bool forceRefresh = false)
	{
		Bounds cellBounds = NGUIMath.CalculateRelativeWidgetBounds(draggablePanel.transform.parent, cellTransform);
		Vector4 baseClipRegion = draggablePanel.panel.baseClipRegion;
		// baseClipRegion.w is the clip height. For example, a panel at y 100 with clip y -20 and
		// height 400 gives a top of 280 and a bottom of -120.
		float clipCenterY = draggablePanel.transform.localPosition.y + baseClipRegion.y;
		_scrollAreaTop = clipCenterY + baseClipRegion.w / 2f;
		_scrollAreaBottom = clipCenterY - baseClipRegion.w / 2f;
		// The stored size starts at zero and is replaced only when both measured dimensions are
		// larger, so it never shrinks unless forceRefresh is set.
		if (forceRefresh || (_cellSize.x < cellBounds.size.x && _cellSize.y < cellBounds.size.y))
		{
			_cellSize = cellBounds.size;
			Vector3 cellPosition = draggablePanel.transform.parent.InverseTransformPoint(cellTransform.position);
			_cellCenterOffset = cellBounds.center - cellPosition;
		}
	}

	private void Update()
	{
		int childCount = uiGrid.transform.childCount;
		if (childCount == 0)
		{
			return;
		}
		long now = SVTime.CurrentUnix();
		// -1 marks that nothing has been measured yet. Times are in Unix seconds, so a refresh
		// happens once five whole seconds have passed.
		if (_lastBoundsUpdateTime == -1 || now - _lastBoundsUpdateTime >= BOUNDS_UPDATE_SECONDS)
		{
			_lastBoundsUpdateTime = now;
			Transform cellTransform = uiGrid.transform.GetChild(0);
			CalculateCellAndScrollAreaBounds(cellTransform);
		}
		Transform topCell = null;
		Transform bottomCell = null;
		for (int i = 0; i < childCount; i++)
		{
			Transform child = uiGrid.transform.GetChild(i);
			if (i == 0)
			{
				topCell = child;
				bottomCell = child;
			}
			if (child.localPosition.y > topCell.localPosition.y)
			{
				topCell = child;
			}
			if (child.localPosition.y < bottomCell.localPosition.y)
			{
				bottomCell = child;
			}
			// The cell's position in the panel parent's space is shifted by the sampled offset to
			// find its visual center before being compared with the clip area.
			Vector3 vector = draggablePanel.transform.parent.InverseTransformPoint(child.position) + _cellCenterOffset;
			float cellTop = vector.y + _cellSize.y / 2f;
			float cellBottom = vector.y - _cellSize.y / 2f;
			// A cell is hidden only when it is entirely above the top or below the bottom, so a
			// partly visible cell stays active.
			if (cellBottom > _scrollAreaTop || cellTop < _scrollAreaBottom)
			{
				child.gameObject.SetActive(value: false);
			}
			else
			{
				child.gameObject.SetActive(value: true);
			}
		}
		// The extreme cells are reactivated after the loop even when they lie off-screen.
		topCell.gameObject.SetActive(value: true);
		bottomCell.gameObject.SetActive(value: true);
	}
}
