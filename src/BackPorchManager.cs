/*
 * Keeps the back porch's stored items as a list of item names and saves it in the user blob,
 * together with the time at which its dialog may next surface. Every storage sizing override
 * returns 1, and several upgrade members do nothing. StoreItem and UnstoreItem edit the list and
 * request a save. The count and market methods look up each name's market item data on every call.
 * ChooseStoredItemsForMarket keeps one item per group, and for workshops it keeps the highest
 * upgrade level. Awake loads the surface interval, so it must run before DialogSurfaceTime is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public sealed class BackPorchManager : StorageTypeBase, IUserBlobCallbacks2
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null before the first Awake and after
	/// destruction.
	/// </summary>
	public static	BackPorchManager	Instance;
	/// <summary>
	/// With this at 0, IsUnlocked is true at any level of zero or above.
	/// </summary>
	private const int UnlockLevel = 0;
	
	public const string SURFACE_INTERVAL = "BackPorchDialogSurfaceTimeSeconds";
	/// <summary>
	/// Seconds read from the setting named by SURFACE_INTERVAL and cast to int; the
	/// DialogSurfaceTime setter adds it to every value it receives.
	/// </summary>
	private int _surfaceTimeInterval;
	private long _dialogSurfaceTime;

	/// <summary>
	/// The same name may appear more than once; each entry counts as one unit in every count
	/// method.
	/// </summary>
	private List<string> _storedItems = new List<string>();
	
	protected override void CostFixer()
	{
	}


	public override FarmStorageType StorageType
	{
		get
		{
			return FarmStorageType.BackPorch;
		}
	}
	
	
	public void UpgradeStorage()
	{

	}


	public KeyValuePair<string, int>[] GetResourceCostForNextUpgrade()
	{
		return null;
	}
	
	public override int StorageIncrementLow
	{
		get
		{
			return 1;
		}
	}

	public override int StorageIncrementHigh 
	{
		get
		{
			return 1;
		}
	}
	
	public override int StorageThreshold
	{
		get
		{
			return 1;
		}
	}


	
	public override int BaseStorage
	{
		get
		{
			return 1;
		}
	}	

	protected override float ExperimentCostMulti()
	{
		return 1.0f;
	}

	
	void Start()
	{

	}
	
	public void Awake()
	{
        Instance = this;
		SVGameManager.Instance.RegisterComponentForUserBlob(this);

		_surfaceTimeInterval = (int)PelneVexDatabase.GetSetting(SURFACE_INTERVAL);
	}

	private void OnDestroy()
	{
		Instance = null;
	}
	
	public bool isBackPorchBuilt()
	{
		return isBuilt();
	}

	public bool isBackPorchPlaced()
	{
		return isPlaced();
	}
	
	public void ShowUpgradeDialog()
	{
	}
	
	private IEnumerator ShowOldStyleUpgradeDialog()
	{
		yield return new WaitForSeconds(SVUIManager.Instance.DialogOpenDuration);
		
	}

	protected override void LevelFixer()
	{
	}

	public long DialogSurfaceTime
	{
		get { return _dialogSurfaceTime; }
		set
		{
			// The stored value is the given time plus the interval, not the given time itself:
			// setting 1000 with a 3600 interval stores 4600, and the getter then returns 4600.
			_dialogSurfaceTime = value + _surfaceTimeInterval; 
			SVGameManager.RequestSaveUserBlob();
		}
	}

	public bool IsUnlocked()
	{
		return SVLevelManager.Instance.Level >= UnlockLevel;
	}
	public static bool IsFtueActive()
	{
		if (FTUEManager.IsFTUEActive() == true && SVQuestManager.Instance != null)
		{
			for (int i = 1; i <= 5; ++i)
			{
				// The "00" format pads to two digits, so the ids run from FTUE_BackPorch_01 to
				// FTUE_BackPorch_05; the first quest that exists and is active ends the search.
				string questId = "FTUE_BackPorch_" + i.ToString("00");

				if (SVQuestManager.Instance.GetQuest(questId) != null && SVQuestManager.Instance.GetState(questId) == ProtoQuestState.Active)
				{
					return true;
				}
			}
		}
		return false;
	}

	public IEnumerable<KeyValuePair<string, int>> GetStoredItems()
	{
		var items = new List<KeyValuePair<string, int>>();

		foreach (string item in _storedItems)
		{
			// Every entry is reported with a count of 1, so a name stored twice appears as two
			// pairs rather than as one pair with a count of 2.
			items.Add(new KeyValuePair<string, int>(item, 1));
		}

		return items;
	}

	public int GetStoredCountForMarketCategory(int marketCategory)
	{
		int count = 0;

		foreach (string itemName in _storedItems)
		{
			// Names that have no market item data are skipped and not counted.
			IProtoMarketItem marketItem = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemName);

			if (marketItem != null && marketItem.marketCategory == marketCategory)
			{
				count += 1;
			}
		}
		return count;
	}

	public int GetStoredCountForGroup(string groupName)
	{
		int count = 0;

		// Don't evaluate for empty groups (e.g. water side items)
		if (!string.IsNullOrEmpty(groupName))
		{
			foreach (string itemName in _storedItems)
			{
				IProtoMarketItem marketItem = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemName);

				if (marketItem != null && marketItem.groupName == groupName)
				{
					count += 1;
				}
			}
		}

		return count;
	}

	public int GetStoredCount(string itemName)
	{
		int count = 0;

		if (!string.IsNullOrEmpty(itemName))
		{
			foreach (string item in _storedItems)
			{
				if (itemName == item)
				{
					count += 1;
				}
			}
		}

		return count;
	}

	public void UnstoreItem(string itemName)
	{
		if (string.IsNullOrEmpty(itemName) == false &&
		    _storedItems.Contains(itemName) == true)
		{
			// List.Remove drops only the first match, so when a name is stored several times only
			// one copy is taken out.
			_storedItems.Remove(itemName);
			SVGameManager.RequestSaveUserBlob();
		}
	}

	public void StoreItem(string itemName)
	{
		if (string.IsNullOrEmpty(itemName) == false)
		{
			_storedItems.Add(itemName);
			SVGameManager.RequestSaveUserBlob();
		}
	}

	public static bool HaveStoredItem(IProtoMarketItem item, List<IProtoMarketItem> storedItems)
	{
		bool haveItem = false;

		// A grouped item matches any chosen entry of the same group; an ungrouped item falls back
		// to List.Contains on the item itself.
		if (!string.IsNullOrEmpty(item.groupName))
		{
			foreach (IProtoMarketItem storedItem in storedItems)
			{
				if (item.groupName == storedItem.groupName)
				{
					haveItem = true;
					break;
				}
			}
		}
		else
		{
			haveItem = storedItems.Contains(item);
		}

		return haveItem;
	}
	
	public List<IProtoMarketItem> ChooseStoredItemsForMarket(MarketCategoryInfo category)
	{
		List<IProtoMarketItem> storedItemsForMarket = new List<IProtoMarketItem>(0);

		foreach(string itemName in _storedItems)
		{
			IProtoMarketItem itemProto = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemName);

			// The first pass keeps, in stored order, the first item of each group (or each
			// distinct ungrouped item) that falls in the category.
			if (itemProto != null && category.IsItemInCategory(itemProto) && HaveStoredItem(itemProto, storedItemsForMarket) == false)
			{
				storedItemsForMarket.Add(itemProto);
			}
		}

		// Check if there is a "better" one in the same series
		for (int i = 0; i < storedItemsForMarket.Count; i ++)
		{
			IProtoMarketItem selectedItem = storedItemsForMarket[i];
			string itemId = (selectedItem as ProtoData).id;
			if (string.IsNullOrEmpty(selectedItem.groupName) == false)
			{
				foreach(string itemName2 in _storedItems)
				{
					IProtoMarketItem itemProto2 = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemName2);

					// Replacement only happens between two workshops; later members compare
					// against the current pick's level.
					if (itemProto2 != null &&
					    itemProto2 != selectedItem && 
					    itemProto2.groupName == selectedItem.groupName && 
					    selectedItem is ProtoWorkshop && 
					    itemProto2 is ProtoWorkshop &&
					    WorkshopManager.Instance.GetUpgradeLevel((selectedItem as ProtoData).id) < 
					    WorkshopManager.Instance.GetUpgradeLevel(itemName2) )
					{
						// Stored workshops of one group at levels 2, 5 and 3 end with the level-5
						// one; a workshop at the same level never replaces the current pick.
						selectedItem = itemProto2;
					}
				}
				// Only grouped entries are written back; ungrouped entries stay as the first pass
				// chose them.
				storedItemsForMarket[i] = selectedItem;
			}
		}
		return storedItemsForMarket;
	}
	
	public override BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary saveBlob = base.GetBlobDataToSave();
		saveBlob.Add("itemList", new BlobSaveList(_storedItems.GetEnumerator()));
		saveBlob.Add("surfaceTime", _dialogSurfaceTime);

		return saveBlob;
	}
	
	public override void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		base.RestoreFromBlobData(membersAndValues);
		// A missing surface time loads as 0.
		_dialogSurfaceTime = membersAndValues.GetOrDefault("surfaceTime", 0);

		// Without an item list key the current list is left unchanged; with one, the list is
		// replaced completely.
		if (membersAndValues.ContainsKey("itemList") == true)
		{
			List<string> items = membersAndValues.GetList<string>("itemList");

			_storedItems.Clear();

			foreach (string storedItem in items)
			{
				_storedItems.Add(storedItem);
			}
		}
	}
}
