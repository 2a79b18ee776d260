// Stands in for the NGUI interface kit's UITable: lays out its active children by their own sizes.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places its active children (in name order when sorted) in rows of columns cells (0: one
/// column), each cell as big as the widgets of its row and column need, plus padding on every
/// side, rows going down from the table's origin. It lays out on Start, on Reposition, and on
/// the next frame after repositionNow is set.
/// </summary>
public class UITable : MonoBehaviour
{
	public int columns = 0;
	public Vector2 padding = Vector2.zero;
	public bool sorted = false;
	public bool repositionNow = false;

	private void Start()
	{
		Reposition();
	}

	private void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	/// <summary>
	/// The active children in layout order.
	/// </summary>
	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (child.gameObject.activeSelf)
			{
				list.Add(child);
			}
		}
		if (sorted)
		{
			list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		}
		return list;
	}

	/// <summary>
	/// Lays out the active children now.
	/// </summary>
	public void Reposition()
	{
		repositionNow = false;
		List<Transform> children = GetChildList();
		if (children.Count == 0)
		{
			return;
		}
		int cols = columns > 0 ? columns : 1;
		int rows = (children.Count + cols - 1) / cols;
		Bounds[] bounds = new Bounds[children.Count];
		float[] colWidth = new float[cols];
		float[] rowHeight = new float[rows];
		for (int i = 0; i < children.Count; i++)
		{
			bounds[i] = NGUIMath.CalculateRelativeWidgetBounds(children[i], children[i]);
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], bounds[i].size.x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], bounds[i].size.y);
		}
		float y = 0f;
		for (int r = 0; r < rows; r++)
		{
			float x = 0f;
			for (int c = 0; c < cols; c++)
			{
				int i = r * cols + c;
				if (i >= children.Count)
				{
					break;
				}
				Bounds b = bounds[i];
				Vector3 pos = children[i].localPosition;
				// the widgets' top left corner goes to the cell's top left corner, inside the padding
				pos.x = x + padding.x - b.min.x;
				pos.y = y - padding.y - b.max.y;
				children[i].localPosition = pos;
				x += colWidth[c] + padding.x * 2f;
			}
			y -= rowHeight[r] + padding.y * 2f;
		}
	}
}
