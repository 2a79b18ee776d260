/*
 * Exposes a bindable count of one silo item, less the number of decrementObjects currently active
 * in the hierarchy, rechecked every LateUpdate.
 */
using System.Collections.Generic;

using UnityEngine;

using StringMap = System.Collections.Generic.Dictionary<string, string>;

public class FTUEItemCount : ViewModelBase
{
	public string itemName = null;
	public GameObject[] decrementObjects = null;
	
	public int count
	{
		get
		{
			int count = FarmStorageManager.Instance.GetItemCount ( FarmStorageType.Silo, itemName );
			count -= _decrementObjectCount;
			
			return count;
		}
	}
	
	public void Awake()
	{
		Initialize();
		Refresh();
	}
	
	public void LateUpdate()
	{
		Refresh();
	}
	
	public void OnEnable()
	{
		Refresh();
	}
	
	public void Refresh()
	{
		int count = 0;
		
		foreach ( var go in decrementObjects )
		{
			if ( go.activeInHierarchy )
			{
				count += 1;
			}
		}
		
		// Notifies only when the active-object count changes, not when the silo amount changes;
		// for example, 5 in the silo with two active objects reads 3.
		if ( _decrementObjectCount != count )
		{
			_decrementObjectCount = count;
			NotifyPropertyChanged("count");
		}
	}
	
	private int _decrementObjectCount = 0;
}
