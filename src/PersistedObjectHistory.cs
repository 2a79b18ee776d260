using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pair-up 2 html5's MyTimedCache and SnapshotHistory.
/// This helper class save a history of a persisted object and manage given history time to live(ttl) per item
/// </summary>
/// <typeparam name="T">type of the object to be persisted</typeparam>
public class PersistedObjectHistory<T> where T : class
{
	private const string PERSISTENCE_HISTORY_TIME_KEY = "t";
	private const string PERSISTENCE_HISTORY_OBJECT_KEY = "o";

	private Func<T, BlobSaveDictionary> _saveObject;
	private Func<Dictionary<string, object>, T> _restoreObject;
	private int _maxLogLengthSeconds;
	private List<KeyValuePair<long, T>> _log = new List<KeyValuePair<long, T>>();

	/// <summary>
	/// Initialize PersistedObjectHistory
	/// </summary>
	/// <param name="saveObjectToBlobHandler">A handler that save object of type T to blob data</param>
	/// <param name="restoreObjectFromBlobHandler">A handler tht parse T from blob data</param>
	public PersistedObjectHistory(Func<T, BlobSaveDictionary> saveObjectToBlobHandler, Func<Dictionary<string, object>, T> restoreObjectFromBlobHandler, int maxSeconds)
	{
		_saveObject = saveObjectToBlobHandler;
		_restoreObject = restoreObjectFromBlobHandler;
		_maxLogLengthSeconds = maxSeconds;
	}

	/// <summary>
	/// The maximum size of the log.
	/// When storing data, the log will be prune to be only within this amount of items.
	/// If less or equals to ZERO, then the log has no limit
	/// </summary>
	public int MaxLogLength { get; set; }

	/// <summary>
	/// Return number of items saved in the log
	/// </summary>
	public int Count
	{
		get { return _log != null ? _log.Count : 0; }
	}

	/// <summary>
	/// Log an update form the user
	/// </summary>
	/// <param name="obj">Current object to log</param>
	/// <returns>Return timestamp of now for the logged object</returns>
	public long LogObjectForNow(T obj)
	{
		long timeNow = SVTime.CurrentUnix();
		LogObjectWithTimestamp(timeNow, obj);
		PruneHistory();
		return timeNow;
	}

	/// <summary>
	/// Log an update to the local log
	/// </summary>
	/// <param name="timestamp">Timestamp of the update</param>
	/// <param name="obj">Current object to log</param>
	public void LogObjectWithTimestamp(long timestamp, T obj)
	{
		_log.Add(new KeyValuePair<long, T>(timestamp, obj));
	}

	/// <summary>
	/// Sort the local log by timestamp
	/// While sorting the log data, it might cause a problem for the object inside the log
	/// </summary>
	public void ForceSortHistory()
	{
		_log.Sort((x, y) => x.Key.CompareTo(y.Key));
	}
	
	/// <summary>
	/// Removed all expired data
	/// </summary>
	public void PruneHistory()
	{
		// Entries with a timestamp older than now minus _maxLogLengthSeconds are dropped, then the
		// count cap is applied to what remains.
		long timeOffset = SVTime.CurrentUnix() - _maxLogLengthSeconds;
		_log = GetPrunedHistory(timeOffset);
		PruneForItemCount();
	}

	/// <summary>
	/// Reset the whole local log
	/// </summary>
	public void Clear()
	{
		_log = new List<KeyValuePair<long, T>>();
	}


	/// <summary>
	/// Remove entries that matches to the given filter function.
	/// Evaluation starts from the recent most logged item to the oldest one.
	/// </summary>
	/// <param name="filterFunc">Filter function to match, should return TRUE to remove the entry, or return FALSE to keep</param>
	public void Filter(Func<T, bool> filterFunc)
	{
		PruneHistory();
		// The loop walks backward so RemoveAt does not shift entries that have not been checked
		// yet.
		for (int i = _log.Count - 1; i >= 0; i--)
		{
			if (filterFunc(_log[i].Value))
			{
				_log.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Get the pruned history.
	/// </summary>
	public List<KeyValuePair<long, T>> GetPrunedHistory(long fromTime)
	{
		// When every entry is older than fromTime the loop ends at _log.Count, neither branch
		// runs, and this empty list is returned.
		List<KeyValuePair<long, T>> prunedData = new List<KeyValuePair<long, T>>();

		// Log is sorted with oldest update first
		// So if a data that timestamp is smaller
		// than BEGIN_TIME means that data should not be stored anymore
		// We need to find the index to begin our copy
		int firstGoodIndex = 0;
		// The scan stops at the first entry at or after fromTime, so it depends on the log being
		// in timestamp order. An entry out of order keeps any older entries behind it.
		for (; firstGoodIndex < _log.Count; firstGoodIndex++)
		{
			if (_log[firstGoodIndex].Key >= fromTime)
			{
				break;
			}
		}

		// If the first good index is zero, that means all data is good
		if (firstGoodIndex == 0)
		{
			// No entry is old, so the log itself is returned, not a copy, and the caller and this
			// class share one list.
			prunedData = _log;
		}
		// Else we start copying in the middle of the log
		else if (firstGoodIndex > 0 && firstGoodIndex < _log.Count)
		{
			prunedData = _log.GetRange(firstGoodIndex, _log.Count - firstGoodIndex);
		}

		return prunedData;
	}

	/// <summary>
	/// Prune the log to size of MaxLogLength.
	/// Prune from recent data.
	/// </summary>
	public void PruneForItemCount()
	{
		// Zero or a negative MaxLogLength means no item limit. Only the newest MaxLogLength
		// entries are kept, e.g. a cap of 3 on 5 entries keeps the entries at index 2 to 4.
		if (MaxLogLength > 0 && MaxLogLength < _log.Count)
		{
			// we want most recently used...
			_log = GetRecentHistory(MaxLogLength);
		}
	}

	/// <summary>
	/// Return the entire log
	/// </summary>
	/// <returns>Entire log array</returns>
	public List<KeyValuePair<long, T>> GetFullLog()
	{
		return _log;
	}

	/// <summary>
	/// Return a subset of recent items
	/// </summary>
	/// <param name="numItems">How many recent items to return</param>
	/// <returns>Return the most recent items, in log order</returns>
	public List<KeyValuePair<long, T>> GetRecentHistory(int numItems)
	{
		// Asking for more items than the log holds returns the whole log instead of throwing.
		numItems = Mathf.Min(numItems, _log.Count);
		List<KeyValuePair<long, T>> recentItems = _log.GetRange(_log.Count - numItems, numItems);
		return recentItems;
	}
	
	/// <summary>
	/// Convert all local log into blob save data
	/// </summary>
	/// <returns>All logged history in blob save format</returns>
	public BlobSaveList GetBlobSaveList()
	{
		BlobSaveList log = null;
		if (_saveObject != null)
		{
			// Expired entries are pruned first so they are never written out.
			PruneHistory();

			if (_log != null && _log.Count > 0)
			{
				log = new BlobSaveList();
				
				for (int i = 0; i < _log.Count; i++)
				{
					KeyValuePair<long, T> logEntry = _log[i];
					BlobSaveDictionary entry = new BlobSaveDictionary();
					entry.Add(PERSISTENCE_HISTORY_TIME_KEY, logEntry.Key);
					entry.Add(PERSISTENCE_HISTORY_OBJECT_KEY, _saveObject(logEntry.Value));
					log.Add(entry);
				}
			}
		}

		// This is null, not an empty list, when there is no save handler or the log is empty after
		// pruning.
		return log;
	}

	/// <summary>
	/// Parse and restore this object with blob data
	/// </summary>
	public void RestoreFromData(List<Dictionary<string, object>> logList)
	{
		if (_restoreObject == null)
		{
			// we don't have a way to get our data back out
			return;
		}

		// The current log is replaced even when logList is null or empty, so restoring empty data
		// clears the history.
		_log = new List<KeyValuePair<long, T>>();

		if (logList != null && logList.Count > 0)
		{
			foreach (var data in logList)
			{
				long timestamp = data.GetOrDefault(PERSISTENCE_HISTORY_TIME_KEY, -1L);
				Dictionary<string, object> objData = data.GetDictionary(PERSISTENCE_HISTORY_OBJECT_KEY);
				T logEntry = _restoreObject(objData);

				// A missing time key defaults to -1, so entries with no timestamp or a
				// non-positive one are dropped, as are entries the restore handler turns into
				// null.
				if (timestamp > 0 && logEntry != null)
				{
					// The data entry is good
					_log.Add(new KeyValuePair<long, T>(timestamp, logEntry));
				}
				else
				{
					// Bad data entry
					SVDebugLog.SplunkLogSampled("Restored null object, dropping it", "PersistedObjectHistory", string.Empty);
				}
			}
			// Restored entries keep their order from the save, and anything that expired while
			// stored is removed here.
			PruneHistory();
		}
	}
}
