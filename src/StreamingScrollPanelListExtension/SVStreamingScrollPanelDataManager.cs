using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using StreamingScrollPanelListExtension;

namespace StreamingScrollPanelListExtension {
	public static class ListExtension
	{
		public static List<T> GetRangeSafe<T>(this List<T> source, int startIndex, int count) {
			int listCount = source.Count;
			// Inclusive end, clamped to the list; any range that falls fully outside returns an
			// empty list instead of throwing.
			int effectiveEnd = startIndex + count - 1;

			if (startIndex < 0) {
				startIndex = 0;
			} 

			if (effectiveEnd >= listCount) {
				effectiveEnd = listCount - 1;
			}

			List<T> retList;
			if (effectiveEnd < startIndex || effectiveEnd < 0 || startIndex >= listCount) {
				// this means the requested range has no items in the list 
				retList = new List<T>(0);

			} else {
				retList = source.GetRange(startIndex, effectiveEnd - startIndex + 1);
			}

			return retList;
		}
	}
}
/// <summary>
/// Streaming scroll panel data manager. This normally sits on the object that parents purchasable panels.
/// The data manager listens to the StreamingPanel's invaldiation events and reloads data into the panel's grid.
/// There are a couple of goals for this class:
/// 1. Provide a more flexible, data-driven method of providing a view into a big list that  you'd like to
/// scroll through in the purchasable panel.
/// 2. Shield clients from knowledge of what data they need to fetch; the most primitive consumers should be
/// offset-unaware.
/// </summary>
[ RequireComponent(typeof(SVStreamingScrollPanel)) ]
public class SVStreamingScrollPanelDataManager : MonoBehaviour {
	/// <summary>
	/// Streaming panel to be used for displaying the records and scrolling through list
	/// </summary>
	public SVStreamingScrollPanel StreamingPanel;

	/// <summary>
	/// The game object to be displayed when no download data is available.
	/// </summary>
	public GameObject NoDataGameObject;
	
	/// <summary>
	/// Streaming scroll panel interface (implementor)
	/// </summary>
	public GameObject StreamingScrollPanelInterfaceGameobject;
	
	/// <summary>
	/// Loading Spinner Game Object
	/// </summary>
	public GameObject SpinnerPrefab;
	private BoxCollider	ScrollCollider;
	
	/// <summary>
	/// Cell Prefab
	/// </summary>
	public GameObject CellPrefab;
	
	/// <summary>
	/// Number of Normal-Sized Cache Blocks
	/// </summary>
	public int CacheBlockCount = 3;
	
	/// <summary>
	/// The size of Each Cache Block
	/// </summary>
	public int CacheBlockSize = 20;
	
	/// <summary>
	/// Rendering orientation 
	/// </summary>
	public bool isVertical = true;

	/// <summary>
	/// Per-item state for one position in the cache. Fetching marks an outstanding request;
	/// Invalidated marks a cell waiting to be drawn once data arrives.
	/// </summary>
	private struct CacheEntry {
		public object Data;
		public bool Invalidated;
		/// <summary>
		/// Indicates whether the cell has a spinner. this is used to determine whetehr to remove a spinner
		/// when data is made available.
		/// </summary>
		public bool Spinner;
		public bool Fetching;
		public bool Fetched;

		public void Reset() {
			Data = null;
			Invalidated = false;
			Spinner = false;
			Fetching = false;
			Fetched = false;
		}

		public override string ToString()
		{
			// for diag 
			return String.Format("{0}{1}{2}{3} : {4}",
			                     (Invalidated ?  'I' : ' '),
			                     (Spinner ? 'S' : ' '),
			                     (Fetching ? 'F' : ' '),
			                     (Fetched ? 'D' : ' '),
			                     (Data != null ? WellezoConvert.ToStringInvariant(Data) : "(null)")
			                     );
		}
	}
	
	/// <summary>
	/// Cache size based on the number of cache blocks and block size
	/// </summary>
	private int _cacheSize = 0;
	
	/// <summary>
	/// Cache offset so that we know where in the cache live cells ought to be
	/// e.g. if the virtual grid is set to a size of 20 items, we only want to fetch 20 items
	/// at a time, even if we're showing more; how many items to display are determined by 
	/// whatever virtual panel coordinate info the panel gives us.
	/// </summary>
	private int _cacheOffset = 0;
	
	/// <summary>
	/// Cache entries.
	/// </summary>
	private CacheEntry[] _cache = null;
	/// <summary>
	/// Reference to the streaming panel interface implementor
	/// </summary>
	private ISVStreamingScrollPanel _streamingPanelInterface = null;
	
	[Conditional("DIAG")]
	static void Diag(string format, params object[] args) {
	}
	
	void Start () {
		if(NoDataGameObject!=null) {
			NoDataGameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected void Awake() {
		// The cache covers CacheBlockSize * CacheBlockCount data indices, starting at
		// _cacheOffset; 3 blocks of 20 cover 60.
		_cacheSize = this.CacheBlockSize * this.CacheBlockCount;
		_cache = new CacheEntry[_cacheSize];
		
		GameObject streamingPanelInterfaceGameObject = (StreamingScrollPanelInterfaceGameobject == null) ? this.gameObject : StreamingScrollPanelInterfaceGameobject;	
		Component streamingPanelInterface = streamingPanelInterfaceGameObject.GetComponent(typeof(ISVStreamingScrollPanel));
		if (streamingPanelInterface != null)
		{
		    this._streamingPanelInterface = (ISVStreamingScrollPanel) streamingPanelInterface; 
		}

		if( StreamingPanel != null && StreamingPanel.ScrollableHitZone != null)
		{
			ScrollCollider = StreamingPanel.ScrollableHitZone.GetComponent<BoxCollider>();
		}
		
		if (ScrollCollider != null) {
			// Scrolling input stays off until the first cell with non-null data is populated.
			ScrollCollider.enabled = false;
		}

		StreamingPanel.CellRectInvalidated += StreamingPanel_CellRectInvalidated;
	}

	private void StreamingPanel_CellRectInvalidated(int x1, int y1, int width, int height)
	{
		int cellIndex = StreamingPanel.GetDataIndexFromXY(x1,y1, this.isVertical);
		int targetLength = height * width;
		int targetEnd = cellIndex + targetLength;
		int cacheEnd = (_cacheOffset + _cacheSize);

		Diag("Invalidate {0},{1} [{2}-{3}] : We have {4}-{5}", x1, y1, cellIndex, targetEnd, _cacheOffset, cacheEnd);

		int firstCacheBlock = 0;
		int lastCacheBlock = -1;
		int fetchCellIndex = -1;

		// An invalidated area larger than the whole cache can never fit, so it fails outright.
		if (targetLength > _cacheSize) {
			throw new System.Exception("Invalidated region is larger than the cache size; please reduce the size of the StreamingPanel's virtual window.");
		}

		if (cellIndex >= _cacheOffset && targetEnd <= cacheEnd) {

			/// the requested range lies within the cache; find the cells that still need fetching
			for (int i = cellIndex; i < targetEnd; i++)
			{
				int cacheEntryPtr = i - _cacheOffset;
				if (! (_cache[cacheEntryPtr].Fetching || _cache[cacheEntryPtr].Fetched)) {
					// figure out which blocks we need to fetch
					int cacheMapping = cacheEntryPtr / CacheBlockSize;

					if (fetchCellIndex == -1) {
						// get the first cell that needs fetching
						fetchCellIndex = i; 
					}

					// firstCacheBlock starts at 0, so this Min keeps it at 0 for any non-negative
					// index.
					firstCacheBlock = Math.Min(firstCacheBlock, cacheMapping);
					lastCacheBlock = Math.Max(lastCacheBlock, cacheMapping);
				}
			}

			/// Fetch any cells that haven't already been fetched or are not currently being fetched
			if (lastCacheBlock != -1) {
				
				int numCacheBlocks = lastCacheBlock - firstCacheBlock + 1;
				int fetchOffset = _cacheOffset + firstCacheBlock * CacheBlockSize;
				int fetchSize = numCacheBlocks * CacheBlockSize;
				
				ResetCellsForFetch(fetchOffset - _cacheOffset, fetchOffset - _cacheOffset + fetchSize);
				// the spinner needs to go at the first cell being fetched
				AddSpinner(fetchCellIndex);
				DoFetch(fetchOffset, fetchSize);
				
			}
		} else if (cellIndex < _cacheOffset)  {

			int moveOffset = _cacheOffset - cellIndex;
			// in order to have full cache blocks live in the cache at a time,
			// ensure that the move offset is to be an integer multiple of the
			// cacheblock size.
			moveOffset = (moveOffset + CacheBlockSize - 1) / CacheBlockSize * CacheBlockSize;
			
			// move all old data together so we can fetch new at the start of the cache
			for (int i = _cacheSize - 1; i >= moveOffset; i--) {
				_cache[i] = _cache[i - moveOffset];
			}

			_cacheOffset -= moveOffset;
			
			// now fetch the data at the beginning 
			
			int fetchStart = Math.Min(_cacheSize, moveOffset);
			// The vacated front of the cache, up to one whole cache, is reset and refetched.
			ResetCellsForFetch(0, fetchStart);
			// The spinner goes at the last index of the new range, the cell nearest the old data.
			AddSpinner(_cacheOffset + fetchStart - 1);
			DoFetch(_cacheOffset, fetchStart);

		} else if (targetEnd > cacheEnd)  {
			// Data fetch space is such that it all fits within the cache nicely, and is larger than the
			// cache (we handled the > cache size case above). No need to dither with weird logic for fetch selection,
			// just figure out how big the jump is and use modular arith to round up to the next cache block

			// [   cache   ]
			//      now    |
			//            end
			int moveOffset = targetEnd - cacheEnd;
			
			// figure out the next multiple of the cache block offset required to accoumodate the move
			moveOffset = (moveOffset + CacheBlockSize - 1) / CacheBlockSize * CacheBlockSize;
			
			// Copying runs from the low end here because entries move toward the front.
			for (int i = moveOffset; i < _cacheSize; i++) {
				_cache[i - moveOffset] = _cache[i];
			}
			
			_cacheOffset += moveOffset;
			
			int fetchCount = Math.Min(_cacheSize, moveOffset);
			int insertStart = _cacheOffset + _cacheSize - fetchCount;

			// The second argument is an end index, not a count; this resets the tail from
			// _cacheSize - fetchCount up to the cache end.
			ResetCellsForFetch(_cacheSize - fetchCount, _cacheSize);
			AddSpinner(insertStart);
			DoFetch(insertStart, fetchCount); 
		}
		
		// Do this here in case we have a partial update. We want to make sure the full area is
		// populated so we don't recalculate data.
		MarkCellsInvalid(cellIndex, targetEnd);
		PopulateInvalidatedCells();
		
	}

	private void MarkCellsInvalid(int invalidationStart, int invalidationEnd) {
		
		// Positions are converted to cache slots and clamped, so indices outside the cache are
		// ignored.
		invalidationStart = Math.Max(0, invalidationStart - _cacheOffset);
		invalidationEnd = Math.Min(_cacheSize, invalidationEnd - _cacheOffset);
				
		for(int i = invalidationStart; i < invalidationEnd; i++){
			_cache[i].Invalidated = true;
		}
	}
	
	private void ResetCellsForFetch(int fetchingStart, int fetchingEnd){
		for(int i = fetchingStart; i < fetchingEnd; i++){
			_cache[i].Reset();
			_cache[i].Fetching = true;
		}
	}
	
	private void AddSpinner(int fetchIndex) {
		if (SpinnerPrefab != null) {
			_cache[fetchIndex - _cacheOffset].Spinner = true;
			GameObject cell;
			StreamingPanel.CreateCellAtDataIndex(fetchIndex, this.SpinnerPrefab, out cell, this.isVertical);
		}
	}

	private void DoFetch(int fetchOffset, int fetchLimit) {
		if (NoDataGameObject) {
			NoDataGameObject.SetActive(false);
		}

		if (this._streamingPanelInterface != null) {
			this._streamingPanelInterface.PerformFetch(fetchOffset, fetchLimit, new FetchDataCallback(this.FetchCallback));
		}
	}

	/// <summary>
	/// Callback method to be invoked by the performFetch on fetching the data asynchronously
	/// </summary>
	/// <param name="fetchOffset">FetchOffset.</param>
	/// <param name="fetchLimit">FetchLimit.</param>
	/// <param name="list">List.</param>
	protected void FetchCallback(int fetchOffset, int fetchLimit, List<object> list)
	{
		Diag("Filling with data @{0}, length {1}.", fetchOffset, fetchLimit);

		// Unity's overloaded equality reports a destroyed component as null, so a callback
		// arriving late exits here.
		if (this == null) {
			// guard against this being invoked after the script was destroyed
			return;
		}

		// populate the data for the cache
		for (int i = 0; i < fetchLimit; i++) {
			
			// The cache may have moved while the fetch was pending, so results that now fall
			// outside it are dropped.
			int fetchEntry = fetchOffset + i - _cacheOffset;
			if (fetchEntry < 0 || fetchEntry >= _cacheSize) {
				/// outside of the cache!
				continue;
			}

			// fill entry data with null if the fetch didn't give us anything
			_cache[fetchEntry].Data = (list == null || i >= list.Count) ? null : list[i];
			_cache[fetchEntry].Fetching = false;
			_cache[fetchEntry].Fetched = true;

			if (_cache[fetchEntry].Spinner) {
				_cache[fetchEntry].Spinner = false;

				StreamingPanel.RemoveCellAt(0, fetchOffset + i);
			}

		}
		PopulateInvalidatedCells();


		// if there's a no data game object, make sure it's shown if the first fetch returned nothing
		if (NoDataGameObject != null) {
			// The no-data object shows only when the fetch starting at index 0 came back empty.
			NoDataGameObject.SetActive(fetchOffset == 0 && (list == null || list.Count == 0));
		}


	}
	
	private void PopulateInvalidatedCells(){

		for(int i = 0; i < _cacheSize; i++){

			// Cells still being fetched stay invalidated, so they are drawn when their callback
			// arrives.
			if ( _cache[i].Invalidated && ! _cache[i].Fetching) {

				int cacheEntryPtr = _cacheOffset + i;
				_cache[i].Invalidated = false;

				// choose a prefab based on the current data

				object dataToUse = _cache[i].Data;


				// Null data leaves the position without a cell.
				if(dataToUse != null){
					if (ScrollCollider != null) {
						ScrollCollider.enabled = true;
					}

					GameObject dynamicCell;
					StreamingPanel.CreateCellAtDataIndex(cacheEntryPtr, CellPrefab, out dynamicCell, isVertical);
					
					if (dynamicCell != null)
					{
						dynamicCell.name = WellezoConvert.ToStringInvariant(cacheEntryPtr, "0000");

						SVPrefabChooser prefabChooser = dynamicCell.GetComponent<SVPrefabChooser>();
						if (prefabChooser != null) {
							GameObject newPrefab = prefabChooser.ChoosePrefab(cacheEntryPtr, dataToUse);
							if (newPrefab != null) {
								// If the chooser returns an object, that object is populated
								// instead of the cell that was created.
								dynamicCell = newPrefab;
							}
						}
						
	
						_streamingPanelInterface.PopulateCell(dynamicCell, dataToUse);
					}
				}
			}
			
		}
	}

	/// <summary>
	/// Resets the internal cache.
	/// </summary>
	public void ResetCache() {
		this._cacheOffset = 0;
		for (int i = 0; i < _cacheSize; i++) {
			_cache[i].Reset();
		}
	}

	/// <summary>
	/// Clears both the internal cache and the streaming scroll panel
	/// </summary>
	public void Reset(bool clearGrid = true)
	{
		ResetCache();
		// clear the grid, too, if one's attached; e.g. perhaps you did a filter setting change
		// and want to clear the cells immediately.
		if(StreamingPanel != null) {
			// The argument decides whether the panel raises invalidation again right after
			// clearing, which triggers new fetches.
			StreamingPanel.Clear(clearGrid);
		}
	}

	public delegate void FetchDataCallback(int fetchOffset, int fetchLimit, List<object> list);
}
