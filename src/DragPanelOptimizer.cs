using UnityEngine;

public class DragPanelOptimizer : MonoBehaviour
{
	public UIScrollView draggablePanel;

	public UIGrid uiGrid;

	private Vector3 _cellCenterOffset;

	/// <summary>
	/// Bounds are refreshed at most once every 5 seconds, measured in whole Unix seconds.
	/// </summary>
	private const int BOUNDS_UPDATE_SECONDS = 5;

	private float _scrollAreaTop;

	private float _scrollAreaBottom;

	private Vector2 _cellSize = Vector3.zero;

	private long _lastBoundsUpdateTime = -1L;

	private void CalculateCellAndScrollAreaBounds(Transform cellTransform, bool forceRefresh = false)
	{
		Bounds a = NGUIMath.CalculateRelativeWidgetBounds(draggablePanel.transform.parent, cellTransform);
		Vector4 baseClipRegion = draggablePanel.panel.baseClipRegion;
		float num = draggablePanel.transform.localPosition.y + baseClipRegion.y;
		_scrollAreaTop = num + baseClipRegion.w / 2f;
		_scrollAreaBottom = num - baseClipRegion.w / 2f;
		// A stored size is replaced only by one larger on both axes, unless the refresh is forced.
		if (forceRefresh || (_cellSize.x < a.size.x && _cellSize.y < a.size.y))
		{
			_cellSize = a.size;
			Vector3 a2 = draggablePanel.transform.parent.InverseTransformPoint(cellTransform.position);
			_cellCenterOffset = a.center - a2;
		}
	}

	private void Update()
	{
		int childCount = uiGrid.transform.childCount;
		if (childCount == 0)
		{
			return;
		}
		long num = SVTime.CurrentUnix();
		if (_lastBoundsUpdateTime == -1 || num - _lastBoundsUpdateTime >= 5)
		{
			_lastBoundsUpdateTime = num;
			Transform cellTransform = uiGrid.transform.GetChild(0);
			CalculateCellAndScrollAreaBounds(cellTransform);
		}
		Transform transform = null;
		Transform transform2 = null;
		for (int i = 0; i < childCount; i++)
		{
			Transform child = uiGrid.transform.GetChild(i);
			if (i == 0)
			{
				transform = child;
				transform2 = child;
			}
			// Tracks the top and bottom cells so that both stay active after culling.
			if (child.localPosition.y > transform.localPosition.y)
			{
				transform = child;
			}
			if (child.localPosition.y < transform2.localPosition.y)
			{
				transform2 = child;
			}
			Vector3 vector = draggablePanel.transform.parent.InverseTransformPoint(child.position) + _cellCenterOffset;
			float num2 = vector.y + _cellSize.y / 2f;
			float num3 = vector.y - _cellSize.y / 2f;
			// A cell is hidden only when it lies wholly above the top edge or below the bottom
			// edge of the clip region.
			if (num3 > _scrollAreaTop || num2 < _scrollAreaBottom)
			{
				child.gameObject.SetActive(value: false);
			}
			else
			{
				child.gameObject.SetActive(value: true);
			}
		}
		transform.gameObject.SetActive(value: true);
		transform2.gameObject.SetActive(value: true);
	}
}
