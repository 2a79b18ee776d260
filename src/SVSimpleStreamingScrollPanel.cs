/*
 * Streams a long list into a scroll view by keeping only cells near the visible window alive.
 * Items are fetched once through the ISVSimpleStreamingScrollPanel component and cached; each
 * frame the visible index range is derived from scroll offset, clip size and each item's CellDim,
 * widened by a margin, then cells entering the range are created at their summed offset and those
 * leaving are destroyed. minX and maxX hold the live half-open range.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System;
using UnityEngine;

public class SVSimpleStreamingScrollPanel : MonoBehaviour {
	public GameObject StreamingScrollPanelInterfaceGameobject;
	private ISVSimpleStreamingScrollPanel iface;
	public GameObject CellPrefab;
	public GameObject NoDataGameObject;

	public GameObject Grid;
	public bool isVertical = true;
	public UIScrollView DragPanel;
	public int triggerShiftWhenThisCloseToAnEdgeX;
	public int triggerShiftWhenThisCloseToAnEdgeY;

	Dictionary<int, GameObject> cells = new Dictionary<int, GameObject>();
	object[] cache;
	bool pendingFetch;
	int minX = 0;
	int maxX = 0;
	UIPanel clipPanel;
	bool empty = true;

	/// <summary>
	/// Calls compile away unless DIAG is defined, arguments included.
	/// </summary>
	[Conditional("DIAG")]
	static void Diag(string format, params object[] args)
	{
	}

	void Awake()
	{
		if(!Application.isPlaying)
		{
			return;
		}
		this.clipPanel = this.DragPanel.gameObject.GetComponent<UIPanel>();
		// Margins are forced to at least 1 cell.
		this.triggerShiftWhenThisCloseToAnEdgeX = Math.Max(1, triggerShiftWhenThisCloseToAnEdgeX);
		this.triggerShiftWhenThisCloseToAnEdgeY = Math.Max(1, triggerShiftWhenThisCloseToAnEdgeY);

		// The interface is looked up on the configured object or this one; Update and Instantiate
		// use it unchecked, so it must be found.
		GameObject streamingPanelInterfaceGameObject = (StreamingScrollPanelInterfaceGameobject == null) ? gameObject 
			: StreamingScrollPanelInterfaceGameobject;
		Component possibleInterfaceComponent = streamingPanelInterfaceGameObject.GetComponent(typeof(ISVSimpleStreamingScrollPanel));
		
		if(possibleInterfaceComponent != null)
		{
			this.iface = (ISVSimpleStreamingScrollPanel)possibleInterfaceComponent;
		}

		return;
	}

	void Start()
	{
		this.Clear();
	}

	void Update()
	{
		if(!Application.isPlaying) 
		{
			return;
		}

		if(this.cache == null)
		{
			//look at the cache.  if it's null, start fetch
			if(this.pendingFetch)
			{
				return;
			}

			if(this.NoDataGameObject)
			{
				this.NoDataGameObject.SetActive(false);
			}

			this.pendingFetch = true;
			this.iface.PerformFetch( delegate(List<object> list)
			{
				// A null or empty result becomes an empty array, which stops further fetches until
				// Clear.
				this.cache = (list != null && list.Count > 0) ? list.ToArray() : new object[0];
				this.pendingFetch = false;

				if(this.NoDataGameObject != null)
				{
					this.NoDataGameObject.SetActive(this.cache.Length <= 0);
				}
			});
			return;
		} 

		int vx1, vx2;
		this.GetVisibleCellRange(out vx1, out vx2);
		// Widened by the margin: with margin 2, visible [5, 9) becomes [3, 11) before clamping to
		// the item count.
		vx1 -= this.triggerShiftWhenThisCloseToAnEdgeX;
		vx2 += this.triggerShiftWhenThisCloseToAnEdgeX;
		vx1 = Math.Max(vx1, 0);
		vx2 = Math.Min(vx2, this.cache.Length);
		if(vx1 == minX && vx2 == maxX)
		{
			return;
		}
		SVSimpleStreamingScrollPanel.Diag("RANGE MOVED FROM [{0},{1}) TO [{2},{3})", this.minX, this.maxX, vx1, vx2);

		// dim holds the start offset of cell i; these loops create cells in [vx1, minX) and [maxX,
		// vx2) only, skipping ones already alive.
		float dim = 0.0f;
		int i;
		//phase 1 -- only update dim

		for(i = 0; i < vx1; ++i)
		{
			//cells long gone from visibility -- though note that it may not be entirely scrolled off the panel
			float inc = this.iface.CellDim(this.cache[i]);
			dim += inc;
		}
		for(; i < minX; ++i)
		{
			//these cells would be part of the new cell range only if the user
			//scrolled backwards; either way, we should instantiate them
			this.Instantiate(i, dim);
			float inc = this.iface.CellDim(this.cache[i]);
			dim += inc;
		}

		for(; i < maxX; ++i)
		{
			//this cell is already instantiated -- leave it alone
			float inc = this.iface.CellDim(this.cache[i]);
			dim += inc;
		}

		//phase 2
		for(; i < vx2; ++i)
		{
			//need to instantitate
			this.Instantiate(i, dim);
			float inc = this.iface.CellDim(this.cache[i]);
			dim += inc;
		}


		//phase 3
		i = this.minX;
		// Destroys cells that left at either end: [minX, vx1) and [vx2, maxX).
		for(; i < vx1; ++i)
		{
			//destroy cell -- it's no longer visible
			this.DestroyCell(i);
		}
		i = vx2;
		for(; i < this.maxX; ++i)
		{
			//destroy cell -- it's no longer visible
			this.DestroyCell(i);
		}

		this.minX = vx1;
		this.maxX = vx2;
		SVSimpleStreamingScrollPanel.Diag("RANGE NOW [{0},{1})", this.minX, this.maxX);
	}

	public void Clear()
	{
		for(int i = this.minX; i < this.maxX; ++i)
		{
			this.DestroyCell(i);
		}
		this.minX = 0;
		this.maxX = 0;

		this.cache = null;
		this.DragPanel.ResetPosition();

		if(this.NoDataGameObject != null)
		{
			this.NoDataGameObject.SetActive(false);
		}
	}

	void DestroyCell(int i)
	{
		GameObject child;
		if(this.cells.TryGetValue(i, out child))
		{
			if(child != null)
			{
				// Deactivated first because Destroy only takes effect at the end of the frame.
				child.SetActive(false);
				UnityEngine.Object.Destroy(child);
			}
			this.cells.Remove(i);
		}
	}

	GameObject Instantiate(int index, float anchor)
	{
		GameObject child = NGUITools.AddChild(this.Grid, this.CellPrefab);
		// Vertical lists grow downward, so the offset is negated on y.
		child.transform.localPosition = new Vector3(this.isVertical ? 0 : anchor, this.isVertical ? -anchor : 0);
		child.name = index.ToStringInvariant("0000");
		SVSimpleStreamingScrollPanel.Diag("CREATED CELL {0}", index);
		this.iface.PopulateCell(child, cache[index]);
		this.cells[index] = child;

		// Only the first created cell resets the scroll position.
		if(this.empty)
		{
			this.DragPanel.ResetPosition();
		}
		this.empty = false;

		return child;
	}

	void GetVisibleCellRange(out int x1, out int x2)
	{
		float clipVal;
		float dragVal;
		if(this.isVertical)
		{
			clipVal = this.clipPanel.finalClipRegion.w;
			dragVal = this.DragPanel.transform.localPosition.y;
		}
		else
		{
			clipVal = this.clipPanel.finalClipRegion.z;
			dragVal = -this.DragPanel.transform.localPosition.x;
		}

		float accum1 = 0.0f;
		// x1 is the first cell whose end reaches the scroll offset, and x2 the first after the
		// last cell needed to reach offset plus clip size. With cells of 100, offset 250 and clip
		// 300, x1 is 2 and x2 is 6, covering 200 to 600.
		for(x1 = 0; x1 < this.cache.Length; ++x1)
		{
			float dim = this.iface.CellDim(this.cache[x1]);
			accum1 += dim;
			if(accum1 < dragVal)
			{
				continue;
			}
			break;
		}
		for(x2 = x1 + 1; x2 < this.cache.Length; ++x2)
		{
			float dim = this.iface.CellDim(this.cache[x2]);
			if(accum1 > dragVal + clipVal)
			{
				break;
			}
			accum1 += dim;
		}
		SVSimpleStreamingScrollPanel.Diag("RANGE IS [{0},{1}]", x1, x2);
	}
}
