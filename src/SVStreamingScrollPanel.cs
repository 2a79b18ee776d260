using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// This is a class that implements logic for managing UIScrollViews (i.e. keeping them
/// performant when there are many items in a grid).
/// As the draggable panel scrolls, we can delete cells from the grid that may have to be removed
/// We can then reposition the remaining cells in the grid, potentially reusing these cells for
/// new (i.e. previously unseen) data, changing the ID to the next appropriate data index.
/// 
/// This panel will always be an "infinite" grid. i.e. cells will be placed using indices, and it 
/// will work as long as the indicies are natural numbers from zero to some large number.
/// Listeners of the invalidation event are expected to fetch the data for the invalidated area.
/// </summary>
public class SVStreamingScrollPanel : MonoBehaviour {
	public GameObject ScrollableHitZone;
	
	public UIGrid Grid;
	public UIScrollView DragPanel;
	public int triggerShiftWhenThisCloseToAnEdgeX; // do this so ppl aren't bunching about the edges
	public int triggerShiftWhenThisCloseToAnEdgeY; // do this so ppl aren't bunching about the edges

	public bool zeroIsMinimum = true; // don't scroll off the edge
	
	public int initialVirtualWidth = 20; // max number of virtual columns
	public int initialVirtualHeight = 20; // max number of virtual rows

	public bool invalidateOnStart = true;

	public bool repositionAllCellsAfterClear = true;

	private bool empty = true;
		
	[Conditional("DIAG")]
	static void Diag(string format, params object[] args) {
	}
	
	void Awake() {
		// don't do this in the editor
		if (! Application.isPlaying) {
			return;
		}
		
		clipPanel = DragPanel.gameObject.GetComponent<UIPanel>();
		SetVirtualGridSize(initialVirtualWidth, initialVirtualHeight);
		// The edge margin is at least one cell, so the window shifts before the view reaches its
		// last cell.
		triggerShiftWhenThisCloseToAnEdgeX = Math.Max(1, triggerShiftWhenThisCloseToAnEdgeX);
		triggerShiftWhenThisCloseToAnEdgeY = Math.Max(1, triggerShiftWhenThisCloseToAnEdgeY);
	}

	void Start() {
		if(invalidateOnStart && CellRectInvalidated != null) {
			// The whole window starts at offset zero, so this requests data for every position in
			// it.
			InvalidateVirtualRect(0,0,virtualGrid.GetLength(0), virtualGrid.GetLength(1)); // Force initial load
		}
	}

	void Update() {
		// may be null if panel was started disabled and is never enabled
		if (! Application.isPlaying || virtualGrid == null) {
			return;
		}
		
		int vscr_x1, vscr_y1, vscr_x2, vscr_y2;
		GetVisibleCellRect(out vscr_x1, out vscr_y1, out vscr_x2, out vscr_y2);
		
		// The visible rect is widened by the margins; the window shifts when the widened rect
		// leaves it.
		vscr_x1 -= triggerShiftWhenThisCloseToAnEdgeX;
		vscr_y1 -= triggerShiftWhenThisCloseToAnEdgeY;
		vscr_x2 += triggerShiftWhenThisCloseToAnEdgeX;
		vscr_y2 += triggerShiftWhenThisCloseToAnEdgeY;
		
		int delta_x = 0;
		int delta_y = 0;
		int virtx2 = virtualOffsetX + (virtualGrid.GetLength(0) - 1);
		int virty2 = virtualOffsetY + (virtualGrid.GetLength(1) - 1);

		// If scroll is OOB in the negative direction, shift the virtual panel back;
		// if scroll is OOB in the positive direction, shift the virtual panel forward.
		if (vscr_x1 < virtualOffsetX) {
			delta_x--;
		}
		if (vscr_x2 > virtx2) {
			delta_x++;
		}
		
		if (vscr_y1 < virtualOffsetY) {
			delta_y--;
		}
		if (vscr_y2 > virty2) {
			delta_y++;
		}
				
		if (delta_x != 0 || delta_y != 0) {
			// One shift moves by a third of the window size, at least one, rather than one cell at
			// a time.
			delta_x *= shiftAmountX; // scale up delta for buffering purposes, i.e. give
			delta_y *= shiftAmountY; // user more than one column in which to scroll

			// Guard against scrolling too far, as that causes phantom actual cell
			// updates with data index == -1
			if (delta_x > 0 && vscr_x1 < delta_x + virtualOffsetX) {
				// A forward shift is capped so the window's new start does not pass the widened
				// visible start; for example, offset 0, visible start 2 and a shift of 6 become a
				// shift of 2.
				delta_x = Math.Max(0, vscr_x1 - virtualOffsetX);
			}
			if (delta_x < 0 && vscr_x2 > delta_x + virtx2) {
				delta_x = Math.Min(0, virtx2 - vscr_x2);
			}
		
			if (delta_y > 0 && vscr_y1 < delta_y + virtualOffsetY) {
				delta_y = Math.Max(0, vscr_y1 - virtualOffsetY);
			}
			if (delta_y < 0 && vscr_y2 > delta_y + virty2) {
				delta_y = Math.Min(0, virty2 - vscr_y2);
			}
			
			ShiftVirtualOffset(delta_x, delta_y);
		}
		
	}

	public int GetDataIndexFromXY(int x, int y, bool isVertical)
	{
		int index = 0;

		if (isVertical) {
			// Vertical layouts fill row by row, so index = y * width + x; in a 4-wide grid, (1,2)
			// maps to 9. Horizontal layouts fill column by column.
			index = (virtualWidth * y) + x;
		} else {
			index = (virtualHeight * x) + y;
		}

		return index;
	}

	public void CreateCellAtDataIndex(int index, GameObject prefab, out GameObject cell, bool isVertical)
	{
		int x = 0;
		int y = 0;
		
		if (isVertical) {
			// This is the inverse of GetDataIndexFromXY for the same orientation and size; both
			// depend on the current virtual size.
			x = index % virtualWidth;
			y = index / virtualWidth;
		} else {
			x = index / virtualHeight;
			y = index % virtualHeight;
		}
		
		TryCreateCellAt(x, y, prefab, out cell);
	}

	public List<GameObject> GetVisibleCells(){
		List<GameObject> visibleCells = new List<GameObject>(0);
		
		for(int y = 0; y < virtualHeight; y++){
			for(int x = 0; x < virtualWidth; x++){
				GameObject cell = virtualGrid[x, y];
				if(cell != null){
					visibleCells.Add(cell);
				}
			}
		}
		
		return visibleCells;
	}

	public void Clear(bool raiseInvalidate) {
		for (int y = 0; y < virtualHeight; y++) {
			for (int x = 0; x < virtualWidth; x++) {
				GameObject cell = virtualGrid[x, y];
				if (cell != null) {
					DestroyCell(cell);
					virtualGrid[x, y] = null;
				}
			}
		}

		// This flag picks whether empty is set before or after the invalidation handlers run. Set
		// after, cells created by those handlers do not count, and the next created cell resets
		// the drag panel.
		if (!repositionAllCellsAfterClear) {
			empty = true;
		}

		if(raiseInvalidate && CellRectInvalidated != null) {
			InvalidateVirtualRect(0,0,virtualWidth,virtualHeight);
		}

		if (repositionAllCellsAfterClear) {
			empty = true;
		}
	}

	/// <summary>
	///  Sets the virtual grid size. If the virtual size is set here to be larger than the existing virtual
	///  grid, cells outside of the previous bounds but within the new bounds are created. Cells outside of
	///  the new bounds are destroyed. This will eventually result in a cells freed/created event, and a grid
	/// repopulate.
	/// </summary>
	/// <param name='newWidth'>
	/// New width.
	/// </param>
	/// <param name='newHeight'>
	/// New height.
	/// </param>
	/// <exception cref='ArgumentException'>
	/// If "newW" or "newH" are less than or equal to zero, this exception is thrown.
	/// </exception>
	public void SetVirtualGridSize(int newWidth, int newHeight)
	{
		if (newWidth <= 0 || newHeight <= 0) {
			throw new ArgumentException("Width and Height must both be > 0");
		}
		// Cells that fit in both sizes keep their grid coordinates; the rest are destroyed.
		GameObject[,] newGrid = new GameObject[newWidth, newHeight];

		// how far do we shift over in the grid when we decide we need to shift?
		// i.e. add enough to the end of the grid to fit the user's normal scroll
		shiftAmountX = Math.Max(1, newWidth / 3);
		shiftAmountY = Math.Max(1, newHeight / 3);

		if (virtualGrid != null) {
			for (int y = 0; y < virtualHeight; y++) {
				for (int x = 0; x < virtualWidth; x++) {
					if (x < newWidth && y < newHeight) {
						newGrid[x, y] = virtualGrid[x, y];
					} else {
						GameObject cell = virtualGrid[x,y];
						DestroyCell(cell);
					}
				}
			}
		}
		virtualGrid = newGrid;
		virtualWidth = newWidth;
		virtualHeight = newHeight;
	}

	private void DestroyCell(GameObject cell) {
		if (cell != null) {
			// The cell is deactivated first, because Destroy only takes effect at the end of the
			// frame.
			cell.SetActive(false);
			Destroy(cell);
		}
	}
	
	/// <summary>
	/// Re-arrange elements in the virtual panel to account for the new virtual offset. This is done
	/// to set up for the arrival of new data or refresh indices and subsequent reuse of old cells.
    /// Also, after this is complete, event listeners will be notified to refresh their data to avoid 
	/// unsightly scrolls in to blank areas
	/// </summary>
	/// <param name='deltaX'>
	/// Delta x.
	/// </param>
	/// <param name='deltaY'>
	/// Delta y.
	/// </param>
	private bool ShiftVirtualOffset(int deltaX, int deltaY) {
		int newOffX = virtualOffsetX + deltaX;
		int newOffY = virtualOffsetY + deltaY;

		// Guard against negative indicies
		if (zeroIsMinimum) {
			newOffX = Math.Max(0, newOffX);
			newOffY = Math.Max(0, newOffY);
			// Deltas are recomputed after clamping so that contents and invalidation move by the
			// amount actually applied.
			deltaX = newOffX - virtualOffsetX;
			deltaY = newOffY - virtualOffsetY;
		}

		// Used to prevent scrolling past a prior limit. This will prevent re-shifting the
		// panel. Only needed when zeroIsMinimum is true
		if (deltaX == 0 && deltaY == 0) {
			return false;
		}

		// Contents must shift before the offset changes; invalidation needs the new offset to
		// convert grid positions into virtual ones.
		ShiftContents(deltaX, deltaY);
		virtualOffsetX = newOffX;
		virtualOffsetY = newOffY;
		RaiseInvalidationEvents(deltaX, deltaY);

		return true;
    }

	/// <summary>
	/// Shifts the contents over in the virtual grid.
	/// </summary>
	/// <param name='deltaX'>
	/// X-axis movement of cells.
	/// </param>
	/// <param name='deltaY'>
	/// Y-axis movement of cells.
	/// </param>
	private void ShiftContents(int deltaX, int deltaY) {
		if (deltaX == 0 && deltaY == 0) {
			return;
		}

		int startX = 0;
		int startY = 0;
		int finX = virtualWidth;
		int finY = virtualHeight;
		int stepX = 1;
		int stepY = 1;

		// For negative deltas the loop runs backward so no cell is written over before it has been
		// moved.
		if (deltaX < 0) {
			startX = finX - 1;
			finX = -1;
			stepX = -1;
		}

		if (deltaY < 0) {
			startY = finY - 1;
			finY = -1;
			stepY = -1;
		}

		for (int y = startY; y != finY; y += stepY) {
			for (int x = startX; x != finX; x += stepX) {
				// A cell moves opposite to the offset: with a shift of +2, the cell at grid x=5
				// goes to x=3, and x=0 and x=1 are destroyed.
				int newX = x - deltaX;
				int newY = y - deltaY;

				GameObject cell = virtualGrid[x, y];
				if (newX < 0 || newY < 0 || newX >= virtualWidth || newY >= virtualHeight) {
					DestroyCell(cell);
				} else {
					virtualGrid[x, y] = null;
					virtualGrid[newX, newY] = cell;
				}
			}
		}
	}
	
	/// <summary>
	/// Raises invalidation events for the areas of the virtual grid that were newly exposed
	/// by shifting the virtual offset.
	/// </summary>
	private void RaiseInvalidationEvents(int deltaX, int deltaY) {

		if (deltaX == 0 && deltaY == 0) {
			return;
		}
		
		if(CellRectInvalidated != null) {
			if(deltaX < 0) {
				// There are some new cells in the left margin
				InvalidateVirtualRect(0, 0, -deltaX, virtualHeight);
				// and, if vertical, some in the top
				if(deltaY < 0) {
					// The left strip already covers the corner, so the top strip starts after it
					// to avoid asking for that area twice.
					InvalidateVirtualRect(-deltaX, 0, virtualWidth - (-deltaX), -deltaY);
				}
				// or the bottom.
				else if(deltaY > 0) {
					InvalidateVirtualRect(
						-deltaX, virtualHeight - deltaY,
						virtualWidth - (-deltaX), deltaY
						);
				}
			}
			else if(deltaX > 0) {
				// There are some new cells in the right margin
				InvalidateVirtualRect(virtualWidth - deltaX, 0, deltaX, virtualHeight);
				// and, if vertical, some in the top
				if(deltaY < 0) {
					InvalidateVirtualRect(0, 0, virtualWidth - deltaX, -deltaY);
				}
					// or the bottom
				else if(deltaY > 0) {
					InvalidateVirtualRect(0, virtualHeight - deltaY, virtualWidth - deltaX, deltaY);
				}
			}
			else {
				if(deltaY < 0) {
					InvalidateVirtualRect(0, 0, virtualWidth, -deltaY);
				}
				else {
					// This branch also runs when deltaY is 0 and deltaX is 0, but the early return
					// makes that case unreachable.
					InvalidateVirtualRect(0, virtualHeight - deltaY, virtualWidth, deltaY);
				}
			}
		}
	}
	
	private void InvalidateVirtualRect(int vx, int vy, int width, int height) {
		// Grid coordinates become virtual coordinates here, since listeners work in virtual space.
		int x1 = vx + virtualOffsetX;
		int y1 = vy + virtualOffsetY;
		CellRectInvalidated(x1, y1, width, height);
	}
	
	/// <summary>
	/// Tries the create cell at a virtual coordinate. First, cell coordinates are translated into
	/// grid coordinates, then that's range checked. If the thing matches the range, and is not already
	/// onscreen, then the prefab is instantiated and we return true. Otherwise, return false, potentially
	/// with a null cell
	/// </summary>
	/// <param name='x'>
	/// X.
	/// </param>
	/// <param name='y'>
	/// The y coordinate.
	/// </param>
	/// <param name='prefab'>
	/// Prefab.
	/// </param>
	/// <param name='cell'>
	/// Cell.
	/// </param>
	public bool TryCreateCellAt(int x, int y, GameObject prefab, out GameObject cell) {
		int gridX = x - virtualOffsetX;
		int gridY = y - virtualOffsetY;

		if (gridX < 0 || gridY < 0 || gridX >= virtualGrid.GetLength(0) || gridY >= virtualGrid.GetLength(1)) {
			Diag("Want cell {0},{1} [grid {2},{3}] is outside virtual grid the ken edge", x, y, gridX, gridY);
			// the requested cell is outside the grid
			cell = null;
			return false;
		}
		
		// Whatever was at this position, such as a spinner, is destroyed first. Its grid slot is
		// then overwritten by the new cell.
		RemoveCellAt(x, y);
		
		Diag("Drawing cell {0},{1}", x, y);
		cell = NGUITools.AddChild(Grid.gameObject, prefab);
		// Cells are placed by virtual coordinate, with rows going down as negative y, so moving
		// the window does not move existing cells.
		cell.transform.localPosition = new Vector3(x * Grid.cellWidth, -y * Grid.cellHeight, 0);	
		virtualGrid[gridX, gridY] = cell;

		if(empty) {
			// On the first cell after a clear, the drag panel scrolls back to its start.
			DragPanel.ResetPosition();
		}
		empty = false;

		return true;
	}
	
	/// <summary>
	/// Removes any cell at the specified cell grid position.
	/// </summary>
	public void RemoveCellAt(int x, int y) {
		int gridX = x - virtualOffsetX; 
		int gridY = y - virtualOffsetY;

		if (gridX < 0 || gridY < 0 || gridX >= virtualGrid.GetLength(0) || gridY >= virtualGrid.GetLength(1)) {
			return;
		}
		
		GameObject cell = virtualGrid[gridX, gridY];
		DestroyCell(cell);
	}

	/// <summary>
	/// Gets the visible cell grid rectangle.
	/// </summary>
	/// <param name='x1'>
	/// X1.
	/// </param>
	/// <param name='y1'>
	/// Y1.
	/// </param>
	/// <param name='x2'>
	/// X2.
	/// </param>
	/// <param name='y2'>
	/// Y2.
	/// </param>
	private void GetVisibleCellRect(out int x1, out int y1, out int x2, out int y2) {
		float w = clipPanel.finalClipRegion.z;
		float h = clipPanel.finalClipRegion.w;
		float cw = Grid.cellWidth;
		float ch = Grid.cellHeight;

		if (cw <= 0) {
			// A zero or negative cell size is treated as 1 to avoid dividing by zero.
			cw = 1f;
		}
		if (ch <= 0) {
			ch = 1f;
		}

		// The panel moves left to scroll right, so x is negated. Scrolling down raises y, so y is
		// used as is.
		float l = -DragPanel.transform.localPosition.x;
		float t = DragPanel.transform.localPosition.y;
		
		x1 = Mathf.FloorToInt(l / cw);
		y1 = Mathf.FloorToInt(t / ch);
		
		int wrange = Mathf.CeilToInt(w / cw);
		int hrange = Mathf.CeilToInt(h / ch);

		if (zeroIsMinimum) {
			if (x1 < 0) {
				x1 = 0;
			}

			if (y1 < 0) {
				y1 = 0;
			}
		}

		// Inclusive end: a 300-wide clip with 100-wide cells starting at column 2 gives columns 2
		// to 4.
		x2 = x1 + wrange - 1;
		y2 = y1 + hrange - 1;
	}
	
	/// <summary>
	/// Occurs when a cell rect is invalidated.
	/// Indicates that cells in the defined rect are available for (re)population. Note that
	/// the area in question may be smaller than the visible rect; consumers of this event are
	/// expected to ask for data for their own visible area.
	/// </summary>
	public event CellRectInvalidatedHandler CellRectInvalidated;
	
	private UIPanel clipPanel;
	/// <summary>
	/// current grid position corresponds to virtual grid offset of (0,0);
	/// virtualOffsetX set to 10 would mean that the virtual view's origin
	/// corresponds to (CELLWIDTH * 10, 0)
	/// </summary>
	private int virtualOffsetX;
	private int virtualOffsetY;
	private int virtualWidth;
	private int virtualHeight;

	private GameObject[,] virtualGrid;

	// how far in the panels we shift when we need to 
	private int shiftAmountX;
	private int shiftAmountY;

	public delegate void CellRectInvalidatedHandler(int x1, int y1, int width, int height);
}
