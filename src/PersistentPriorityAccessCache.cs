using System;
using System.Collections.Generic;

/// <summary>
/// This Cache extension is to manage (prune) LRU cache data. Also to be able to persist and load saved data.
/// </summary>
/// <typeparam name="T">Type of the object to be cached</typeparam>
public class PersistentPriorityAccessCache<T> : PriorityAccessCache<string, T> where T : class
{
	private const string PERSISTENCE_CACHE_KEY_KEY = "k";
	private const string PERSISTENCE_VALUE_KEY = "v";
	
	private Func<T, BlobSaveDictionary> _saveObject;
	private Func<Dictionary<string, object>, T> _restoreObject;

	public PersistentPriorityAccessCache(Func<T, BlobSaveDictionary> saveObjectToBlobHandler, Func<Dictionary<string, object>, T> restoreObjectFromBlobHandler, int size) : base (size)
	{
		_saveObject = saveObjectToBlobHandler;
		_restoreObject = restoreObjectFromBlobHandler;
	}

	public BlobSaveList GetBlobListToSave()
	{
		// Returns null, not an empty list, when there is nothing to save.
		if (_saveObject == null || this.Count == 0)
		{
			return null;
		}
		
		BlobSaveList saveList = new BlobSaveList();
		// Items are written in _lruAccessList order, so the restore adds them back in that same
		// order.
		foreach (string key in _lruAccessList)
		{
			CacheItem item = _dict.GetOrDefault(key);
			if (_dict.TryGetValue(key, out item))
			{
				BlobSaveDictionary saveItem = new BlobSaveDictionary();

				saveItem.Add(PERSISTENCE_CACHE_KEY_KEY, item.Key);
				saveItem.Add(PERSISTENCE_VALUE_KEY, _saveObject(item.Value));

				saveList.Add(saveItem);
			}
		}

		return saveList;
	}
	
	/// <summary>
	/// Entries are added on top of what the cache already holds. Nothing is cleared first.
	/// </summary>
	public void RestoreFromData(List<Dictionary<string, object>> saveList)
	{
		// While restoring, if the restore function is not set, then no need to go further.
		// Caching mechanics will be broken.
		if (_restoreObject == null || saveList == null || saveList.Count == 0)
		{
			return;
		}

		foreach (Dictionary<string, object> saveData in saveList)
		{
			if (saveData == null)
			{
				continue;
			}
			string key = saveData.GetOrDefault<string>(PERSISTENCE_CACHE_KEY_KEY);
			if (key == null)
			{
				// Got null key, dump this data
				SVDebugLog.SplunkLogSampled("Restored null key, dropping it", "PersistentPriorityAccessCache", string.Empty);
				continue;
			}

			Dictionary<string, object> objectData = saveData.GetDictionary(PERSISTENCE_VALUE_KEY);
			T value = _restoreObject(objectData);
			if (value == null)
			{
				// Got null value, dump this data
				SVDebugLog.SplunkLogSampled("Restored null object, dropping it", "PersistentPriorityAccessCache", string.Empty);
				continue;
			}
			
			// Everything is good, lets put it into the cache
			this.Add(key, value);
		}
	}
}
