/*
 * Keeps assets grouped by a type-name key and then by asset name, so they can be found with a
 * two-level lookup. Unity cannot serialize the nested dictionary, so it is mirrored into two
 * parallel serialized lists: lookupKeys, and a ListWrapper of assets for each key. Reads and
 * writes rebuild the dictionary from those lists when it is empty. AddObject then writes the
 * dictionary back to the lists, so the added asset is kept.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class AssetReferenceManager : MonoBehaviour
{
	public static AssetReferenceManager Instance;

	[SerializeField] private List<string> lookupKeys;
	[SerializeField] private List<ListWrapper> lookupObjects; //For unity to serialize, we need to nest the two dimensional array in a list of lists

	private Dictionary<string, Dictionary<string, Object>> _objectLookupDict = new Dictionary<string, Dictionary<string, Object>>();

	/// <summary>
	/// Only an object whose runtime type is exactly this class becomes Instance; a subclass
	/// instance leaves it unchanged.
	/// </summary>
	public AssetReferenceManager()
	{
		if (this.GetType() == typeof(AssetReferenceManager))
		{
			Instance = this;
		}
	}

	public void OnDestroy()
	{
		Instance = null;
	}

	public void ConvertListsToDictionary()
	{
		// Keys and asset lists are paired by index, and the loop stops at the shorter list, so
		// extra entries in either list are ignored.
		for (int i = 0; i < Mathf.Min(lookupKeys.Count, lookupObjects.Count); ++i)
		{
			_objectLookupDict[lookupKeys[i]] = new Dictionary<string, Object>();
			foreach (Object asset in lookupObjects[i].list)
			{
				// Within one list, a later asset with the same name overwrites an earlier one.
				_objectLookupDict[lookupKeys[i]][asset.name] = asset;
			}
		}
	}

	public void ConvertDictionaryToLists()
	{
		if (lookupKeys == null)
		{
			lookupKeys = new List<string>();
		}
		if (lookupObjects == null)
		{
			lookupObjects = new List<ListWrapper>();
		}

		// Both lists are cleared and rebuilt from the dictionary, so their order follows the
		// dictionary's enumeration order.
		lookupKeys.Clear();
		lookupObjects.Clear();

		foreach (KeyValuePair<string, Dictionary<string, Object>> dictKeyPair in _objectLookupDict)
		{
			lookupKeys.Add(dictKeyPair.Key);
			lookupObjects.Add(new ListWrapper(dictKeyPair.Value.Values.ToList()));
		}
	}

	public void AddObject<T>(T newObject) where T : Object
	{
		if (_objectLookupDict == null || (_objectLookupDict.Count == 0 && lookupKeys != null && lookupObjects != null))
		{
			ConvertListsToDictionary();
		}

		// The group key is the compile-time T, so AddObject<Object>(tex) and
		// AddObject<Texture2D>(tex) store the asset under different keys.
		if (!_objectLookupDict.ContainsKey(typeof(T).ToString()))
		{
			_objectLookupDict.Add(typeof(T).ToString(), new Dictionary<string, Object>());
		}

		// If the name is already present, the method returns without rewriting the lists.
		if (_objectLookupDict[typeof(T).ToString()].ContainsKey(newObject.name))
		{
			return;
		}
		else
		{
			_objectLookupDict[typeof(T).ToString()].Add(newObject.name, newObject);
		}

		ConvertDictionaryToLists();
	}

	public T GetObjectByName<T>(string objectName) where T : Object
	{
		if (_objectLookupDict == null || _objectLookupDict.Count == 0)
		{
			ConvertListsToDictionary();
		}
		if (_objectLookupDict.ContainsKey(typeof(T).ToString()) && _objectLookupDict[typeof(T).ToString()].ContainsKey(objectName))
		{
			// The as cast yields null when the stored object is not a T.
			return _objectLookupDict[typeof(T).ToString()][objectName] as T;
		}
		return null;
	}
}

[System.Serializable]
public class ListWrapper
{
	public List<Object> list;

	public ListWrapper(List<Object> newList)
	{
		list = newList;
	}
}
