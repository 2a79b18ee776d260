// Stands in for the NGUI interface kit's UIGrid: lays out its active children in cells.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places its active children on a grid of cellWidth by cellHeight cells, row by row
/// (Horizontal) or column by column (Vertical), maxPerLine to a line (0: one line), first cell
/// at the grid's origin, rows going down. It lays out on Start, on Reposition, and on the next
/// frame after repositionNow is set.
/// </summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public enum Sorting
	{
		None,
		Alphabetic,
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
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
	/// The active children in layout order (sorted as sorting says).
	/// </summary>
	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		Transform t = transform;
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			if (child.gameObject.activeSelf)
			{
				list.Add(child);
			}
		}
		switch (sorting)
		{
			case Sorting.Alphabetic:
				Sort(list, (a, b) => string.CompareOrdinal(a.name, b.name));
				break;
			case Sorting.Horizontal:
				Sort(list, (a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
				break;
			case Sorting.Vertical:
				Sort(list, (a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
				break;
		}
		return list;
	}

	// a stable sort: equal children keep their order
	private static void Sort(List<Transform> list, System.Comparison<Transform> compare)
	{
		List<Transform> sorted = new List<Transform>(list);
		int[] order = new int[list.Count];
		for (int i = 0; i < order.Length; i++)
		{
			order[i] = i;
		}
		System.Array.Sort(order, (x, y) =>
		{
			int c = compare(sorted[x], sorted[y]);
			return c != 0 ? c : x.CompareTo(y);
		});
		for (int i = 0; i < order.Length; i++)
		{
			list[i] = sorted[order[i]];
		}
	}

	/// <summary>
	/// Where the child is in layout order, or -1.
	/// </summary>
	public int GetIndex(Transform trans)
	{
		return GetChildList().IndexOf(trans);
	}

	/// <summary>
	/// Lays out the active children now.
	/// </summary>
	public void Reposition()
	{
		repositionNow = false;
		List<Transform> list = GetChildList();
		int x = 0;
		int y = 0;
		foreach (Transform child in list)
		{
			float z = child.localPosition.z;
			child.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}
