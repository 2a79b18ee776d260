/*
 * Splits the player's currency inventory into cached barn and silo counts. It checks whether
 * incoming items would break barn, silo, water, currency-max or per-item limits, and plays the
 * feedback and toasters when storage grows. Awake restores the no-limit flag and registers
 * expression functions. OnGameLoaded subscribes to resource changes and builds the caches with
 * LoadSilo, and after that each currency change rebuilds the caches and sends the gain to
 * OnStorageChange. Capacities, levels and upgrades are handed to VaultManager, SiloManager and
 * BackPorchManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class FarmStorageManager : MonoBehaviour
{
	/// <summary>
	/// Set in the constructor only when the object is exactly this class and cleared in OnDestroy;
	/// the static expression functions and OnStorageChange reach the component through it.
	/// </summary>
	public static FarmStorageManager Instance = null;

	// Inventories we are keeping track of
	private Dictionary<string, int> _barnInventory;
	private Dictionary<string, int> _siloInventory;

	public const string WATER_ID = "Water_01";

	/// <summary>
	/// Turned on by OnGameLoaded; while false, OnStorageChange still plays effects and raises the
	/// storage notification but shows no fill toasters.
	/// </summary>
	public bool ToasterEnabled;

	/// <summary>
	/// Mirrors the noVaultLimit player pref, which Awake reads back; while true, CheckForOverflow
	/// reports success without any checks.
	/// </summary>
	private static bool _disableLimit = false;
	public static bool disableLimit
	{
		get
		{
			return _disableLimit;
		}
		set
		{
			_disableLimit = value;
			// Stored as 1 or 0 so the flag survives restarts; the getter only reads the static
			// field.
			PlayerPrefs.SetInt("noVaultLimit", value ? 1 : 0);
		}
	}

	public FarmStorageManager()
	{
		// The exact type check keeps a subclass instance from replacing Instance.
		if (GetType() == typeof(FarmStorageManager))
		{
			Instance = this;
		}
	}

	public void Awake()
	{
		_disableLimit = PlayerPrefs.GetInt("noVaultLimit") > 0;
		TormeVexNotifications.GameDidLoad += OnGameLoaded;

		ProtoExpressionInit();
	}

	public void OnDestroy()
	{
		TormeVexNotifications.GameDidLoad -= OnGameLoaded;
		TormeVexNotifications.ResourceChanged -= this.OnResourceChange;
		Instance = null;
	}

	private void OnGameLoaded()
	{
		// Removing before adding keeps exactly one subscription even if the load notification
		// fires more than once.
		TormeVexNotifications.ResourceChanged -= this.OnResourceChange;
		TormeVexNotifications.ResourceChanged += this.OnResourceChange;
		ToasterEnabled = true;
		LoadSilo();
	}

	public void LoadSilo()
	{
		// Both dictionaries are created on the first load only; later loads reuse and clear them.
		if(_barnInventory == null && _siloInventory == null)
		{
			_barnInventory = new Dictionary<string, int>();
			_siloInventory = new Dictionary<string, int>();
		}
		_barnInventory.Clear();
		_siloInventory.Clear();

		bool isSiloBuilt = SiloManager.Instance.isSiloBuilt();

		List<ProtoInventoryItem> allCurrency = new List<ProtoInventoryItem>(0);
		foreach (string id in InventoryHelper.Currency.GetAllItems())
		{
			var item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(id);
			if (item == null || !item.showInStorage)
			{
				continue;
			}
			allCurrency.Add(item);
		}

		// Sort by value for overflow collection
		allCurrency.Sort(((x, y) => x.value().CompareTo(y.value())));

		foreach (ProtoInventoryItem item in allCurrency)
		{
			string targetItem = item.id;
			int count = InventoryHelper.Currency.GetCount(targetItem);

			if (count <= 0)
			{
				continue;
			}

			int siloCount = 0;

			// A silo item puts its whole count in the silo only while the silo is built, otherwise
			// everything goes to the barn; e.g. 30 of a silo item with no silo gives siloCount 0
			// and barn 30.
			if (item.showInSilo && isSiloBuilt)
			{
				siloCount = count;
			}

			if (siloCount > 0)
			{
				_siloInventory.AddWith(targetItem, siloCount);
			}

			if (count > siloCount)
			{
				// Build Barn since we have more than silo count
				_barnInventory.AddWith(targetItem, count - siloCount);
			}
		}
	}

	/// <summary>
	/// Applies LoadSilo's split rule to a single amount: the full amount when the item is shown in
	/// storage and silo and the silo is built, else 0; non-positive amounts or an unloaded silo
	/// cache give 0.
	/// </summary>
	private int GetSiloAmount(String itemName, int amount, int reserve = 0)
	{
		var count = 0;

		if (amount <= 0 || _siloInventory == null)
		{
			return count;
		}
		var item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemName);
		if (item == null || !item.showInStorage)
		{
			return count;
		}

		var isSiloBuilt = SiloManager.Instance.isSiloBuilt();

		if (item.showInSilo && isSiloBuilt)
		{
			count = amount;
		}
		
		return count;
	}

	/// <summary>
	/// Only the currency inventory is handled. Water never reaches the stores and only drives the
	/// water toaster. Other storage items are split between silo and barn, the caches reloaded, and
	/// each positive portion passed to OnStorageChange.
	/// </summary>
	private void OnResourceChange(string inventoryName, string itemName, int curAmount, int delta, bool updateHud = true)
	{
		if (inventoryName != "currency")
		{
			return;
		}

		if (itemName == WATER_ID && delta != 0)
		{
			bool isToasterActive = SVToaster.ActiveToaster != null;
            bool isWaterToaster = isToasterActive && SVToaster.ActiveToaster.GetComponent<WaterToaster>() != null;

			// Shows on any gain, or on a loss that leaves water at or below a quarter of the
			// limit; with limit 200 the threshold is 50, so dropping to 40 shows it and dropping
			// to 120 does not. An open water toaster is retargeted instead of opening another.
			if (delta > 0 || curAmount <= (int)(GetWaterLimit() * 0.25f))
			{
                if (!isWaterToaster)
                {
					ToasterHelper.ShowWaterToaster(curAmount - delta, curAmount);                
                }
                else
				{
                    SVToaster.ActiveToaster.GetComponent<WaterToaster>().UpdateTargetValue(curAmount);
				}
			}

			return;
		}

		var item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemName);
		if (item == null || !item.showInStorage)
		{
			return;
		}

		// The split depends only on item flags and silo state, so taking it before the reload
		// gives the same result as after.
		int silo = GetSiloAmount(itemName, delta);

		LoadSilo(); // Update cached counts

		// Losses still refresh the caches but raise no storage effects.
		if (delta > 0)
		{
			if (silo > 0)
				OnStorageChange(FarmStorageType.Silo, itemName, silo);

			if (delta > silo)
				OnStorageChange(FarmStorageType.Barn, itemName, delta - silo);
		}
	}

	/// <summary>
	/// Checks for overflow based on the barn's current capacity
	/// </summary>
	public StorageCheckResult CheckForOverflow(string item, int amount)
	{
		// Wraps the single item as a one-entry list for the general overload.
		KeyValuePair<string, int>[] toAdd = { new KeyValuePair<string, int>(item, amount) };
		return CheckForOverflow(toAdd);
	}

	/// <summary>
	/// Checks for overflow based on the barns current capacity
	/// </summary>
	public StorageCheckResult CheckForOverflow(IEnumerable<KeyValuePair<string, int>> itemsToAdd)
	{
		StorageCheckResult result = new StorageCheckResult();

		// While the caches are not loaded, the result keeps whatever defaults StorageCheckResult
		// has, since success is only set further down.
		if(_barnInventory == null || _siloInventory == null)
		{
			// no inventory loaded yet
			return result;
		}

		if (disableLimit)
		{
			result.success = true;
			return result;
		}

		// Pending doobers are appended so they count against capacity as if already collected.
		List<KeyValuePair<string, int>> addedItems = itemsToAdd.ToList();

		if (InventoryHelper.Doobers != null)
		{
			// inject doobers into the to be added packet
			foreach (var kv in InventoryHelper.Doobers.Items)
			{
				addedItems.Add(kv);
			}
		}

		// *********************************************************
		// code below assumes that CheckForOverflow is
		// called from inside of a battle or other instance of the
		// game during playtime.
		// if other calls get added during load, this could break!
		//**********************************************************

		bool fail = false;
		// fail marks barn or silo capacity overflow and feeds totalOverflow; overflowFail marks
		// water, currency-max or per-item limit breaches, which are listed in itemOverflow but not
		// added to totalOverflow. Either makes success false.
		bool overflowFail = false;
		int overflowAmount = 0;

		// Silo is going to trickle up inventory into the barn
		// which in turn overflows
		// We have to account for the past collection cascading
		// on remaining capacity.  This is because the order of
		// collection drives how much is ultimately overflowed

		int barnOverflowCache = 0;
		// Running totals of what earlier entries in this call add to barn and silo, subtracted
		// from free space; e.g. barn free 100, first entry 70 to barn leaves 30 for the next, so a
		// second entry of 50 overflows 20.
		int siloOverflowCache = 0;

		foreach (var kv in addedItems)
		{
			var item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(kv.Key);

			if (kv.Key == WATER_ID)
			{
				// Water is checked only against its own limit, counting held plus pending doobers,
				// and then skips the barn and silo checks.
				if (GetWaterCount() + kv.Value > GetWaterLimit())
				{
					overflowFail = true; // NOT OVERFLOW

					result.itemOverflow.AddWith(WATER_ID, GetWaterCount() + kv.Value - GetWaterLimit());
				}

				continue;
			}

			var currency = SVPlayer.Instance.GetInventory("currency");
			// Going over the currency max is recorded and flagged as currency overflow, but the
			// entry still goes on to the storage checks.
			if (currency.GetCount(kv.Key) + kv.Value > currency.GetMaxValue(kv.Key))
			{
				overflowFail = true; // NOT OVERFLOW

				result.overflowCurrency = true;
				result.itemOverflow.AddWith(kv.Key, currency.GetCount(kv.Key) + kv.Value - currency.GetMaxValue(kv.Key));
			}

			// A dooberOverride swaps in that item's flags and limits, while counts and overflow
			// keys still use the original id.
			if (item != null && !string.IsNullOrEmpty(item.dooberOverride))
			{
				var dooberOverrideItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(item.dooberOverride);

				if (dooberOverrideItem != null)
				{
					item = dooberOverrideItem;
				}
			}

			if (item == null || !item.showInStorage)
			{
				continue;
			}

			// See if the addition will exceed the storageLimit for this item
			int amount = kv.Value;
			// A storageLimit of 0 means no per-item cap. When capped, only the part that fits goes
			// on: limit 50, held 40, adding 20 records 10 overflow and continues with amount 10.
			if (item.storageLimit != 0 && kv.Value + GetItemCount(kv.Key) > item.storageLimit)
			{
				overflowFail = true; // NOT OVERFLOW
				result.itemOverflow.AddWith(kv.Key, kv.Value + GetItemCount(kv.Key) - item.storageLimit);
				amount = item.storageLimit - GetItemCount(kv.Key);
			}

			var siloValue = GetSiloAmount(kv.Key, amount, siloOverflowCache);
			int itemOverflow = 0;

			if (!item.showInBarn)
			{
				// CASE I
				// structured like this to make the branching simpler for
				// builds and data setups when we have the flexibility that we do

				// This item actually just goes into the silo
				// so do very simple checking and the way out
				int siloCapacity = CurrentItemLimit(FarmStorageType.Silo) - GetTotalCount(_siloInventory) - siloOverflowCache;

				if (amount > siloCapacity)
				{
					// Zero or negative capacity overflows the whole amount; e.g. amount 8 with
					// capacity -5 gives 8, with capacity 3 gives 5.
					itemOverflow = siloCapacity > 0 ? amount - siloCapacity : amount;

					if (itemOverflow != 0)
					{
						fail = true;
						overflowAmount += itemOverflow; // this is what we actually deleted in the end....
						result.itemOverflow.AddWith(kv.Key, itemOverflow);
					}

					// Only the overflow is removed here; siloValue is added after the branch, so
					// with the silo built the silo total grows by just the part that fits.
					siloOverflowCache -= itemOverflow;
				}
			}
			else
			{
				// CASE II

				// Normal Stuff, were going to hit the barn, do the work...

				// Not going to or doesnt fit in silo, so push collection to barn
				int barnPortion = amount - siloValue;

				// For items that are not silo items, or when the silo is not built, barnPortion is
				// the whole amount.
				int barnCapacity = CurrentItemLimit(FarmStorageType.Barn) - GetTotalCount(_barnInventory) - barnOverflowCache;
				if (barnPortion > barnCapacity)
				{
					// Same rule as the silo: barnPortion 12 against capacity 4 overflows 8,
					// against capacity 0 or less overflows all 12.
					itemOverflow = barnCapacity > 0 ? barnPortion - barnCapacity : barnPortion;

					if (itemOverflow != 0)
					{
						fail = true;			 
						overflowAmount += itemOverflow; // this is what we actually deleted in the end....
						result.itemOverflow.AddWith(kv.Key, itemOverflow);
					}

					barnOverflowCache -= itemOverflow;
				}

				// past items have been ran through the check
				// and running overflow on those would be inaccurate
				// cache our current calculation for the next one.
				barnOverflowCache += barnPortion;
			}

			// Silo amounts build up in both branches, so an item that is both a barn and a silo
			// item takes up silo space for later entries.
			siloOverflowCache += siloValue;
		}

		result.totalOverflow = overflowAmount;
		result.success = !(fail || overflowFail);

		return result;
	}

	public bool RemoveFromSilo(string itemName, int amount, string reason = "SellFromSilo")
	{
		// Succeeds only when the cached silo count covers the amount; the removal goes through the
		// currency inventory and this method leaves the cache as it is.
		if (_siloInventory != null && _siloInventory.ContainsKey(itemName) && _siloInventory[itemName] >= amount)
		{
			InventoryHelper.Currency.Remove(itemName, amount, reason);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Hands off to the store's manager and adds one to the matching achievement flag; BackPorch
	/// and All do nothing.
	/// </summary>
	public void Upgrade(FarmStorageType type)
	{
		// Cannot upgrade Back Porch  
		if (type == FarmStorageType.BackPorch)
		{
			return;
		}

		if (type == FarmStorageType.Barn)
		{
			VaultManager.Instance.UpgradeStorage();
			InventoryHelper.Flags.Add("UpgradeBoatHouse", 1, "Achievements");
		}
		else if (type == FarmStorageType.Silo)
		{
			SiloManager.Instance.UpgradeStorage();
			InventoryHelper.Flags.Add("UpgradeSilo", 1, "Achievements");
		}
	}

	public KeyValuePair<string, int>[] LevelUpRequirements(FarmStorageType type)
	{
		// Returns the next-level cost straight from the manager; any other type gives null, which
		// CanPurchaseUpgrade treats as not purchasable.
		if (type == FarmStorageType.Barn)
		{
			return VaultManager.Instance.GetResourceCostForNextUpgrade;
		}
		else if (type == FarmStorageType.Silo)
		{
			return SiloManager.Instance.GetResourceCostForNextUpgrade;
		}

		// Cannot read the caps because Back Porch has no upgrades
		return null;
	}

	public KeyValuePair<string, int>[] PreviousLevelUpRequirements(FarmStorageType type)
	{
		// Lowers every amount in the next-level cost by one, e.g. 10 becomes 9, writing the new
		// pairs back into the array the manager returned.
		if (type == FarmStorageType.Barn)
		{
			KeyValuePair<string, int>[] req = VaultManager.Instance.GetResourceCostForNextUpgrade;
			for (int i = 0; i < req.Length; i++)
			{
				req[i] = new KeyValuePair<string, int>(req[i].Key, req[i].Value - 1);
			}

			return req;
		}
		else if (type == FarmStorageType.Silo)
		{
			KeyValuePair<string, int>[] req = SiloManager.Instance.GetResourceCostForNextUpgrade;
			for (int i = 0; i < req.Length; i++)
			{
				req[i] = new KeyValuePair<string, int>(req[i].Key, req[i].Value - 1);
			}

			return req;
		}
		return null;
	}

	public bool CanPurchaseUpgrade(FarmStorageType type)
	{
		// if its using the level up requirements for barn and silo, they have a spec we need to abide by
		// If its the Back Porch, the level is fixed (but not MAX) always
		var req = LevelUpRequirements(type);
		// True only when the currency inventory holds every required amount.
		return req != null && InventoryHelper.CheckItems(req, InventoryHelper.Currency);
	}

	public bool IsStorageFull(FarmStorageType type)
	{
		// BackPorch never reports full; All compares the whole currency total against barn plus
		// silo capacity.
		if (type == FarmStorageType.BackPorch)
		{
			return false;
		}

		int currentCount = GetTotalItemsCount(type);
		int maxLevel = CurrentItemLimit(type);

		return currentCount >= maxLevel;
	}

	public float FillRatio(FarmStorageType type)
	{
		// Current total over capacity, e.g. 150 of 200 gives 0.75; OnStorageChange compares this
		// with a database setting.
		return (float)GetTotalItemsCount(type) / (float)CurrentItemLimit(type);
	}

	public int CurrentItemLimit(FarmStorageType type)
	{
		// All sums barn and silo but leaves out the back porch; unknown types give 0.
		if (type == FarmStorageType.All)
		{
			return CurrentItemLimit(FarmStorageType.Barn) + CurrentItemLimit(FarmStorageType.Silo);
		}
		if (type == FarmStorageType.Barn)
		{
			return VaultManager.Instance.Capacity;
		}
		if (type == FarmStorageType.Silo)
		{
			return SiloManager.Instance.Capacity;
		}
		if (type == FarmStorageType.BackPorch)
		{
			return BackPorchManager.Instance.Capacity;
		}
		return 0;
	}

	public int GetNextStorageCapacity(FarmStorageType data)
	{
		if (data == FarmStorageType.Barn)
		{
			return VaultManager.Instance.GetNextStorageCapacity();
		}
		else if (data == FarmStorageType.Silo)
		{
			return SiloManager.Instance.GetNextStorageCapacity();
		}

		// Back Porch cant be upgraded
		return 0;
	}

	public int CurrentLevel(FarmStorageType type)
	{
		if (type == FarmStorageType.Barn)
		{
			return VaultManager.Instance.Level;
		}
		if (type == FarmStorageType.Silo)
		{
			return SiloManager.Instance.Level;
		}
		if (type == FarmStorageType.BackPorch)
		{
			return BackPorchManager.Instance.Level;
		}
		// All and unknown types give -1.
		return -1;
	}

	private void OnStorageChange(FarmStorageType type, string itemName, int delta)
	{
		// Plays feedback for a positive addition to barn or silo and, when enabled and the store
		// is past the configured fill threshold, shows or retargets a fill toaster; visit mode and
		// non-positive deltas do nothing.
		if (delta <= 0 || (SVGameManager.VisitMode))
		{
			return;
		}

		if (type == FarmStorageType.Barn)
		{
			PlayOnBarnEvent.RaiseBarnEvent(PlayOnBarnEvent.EventID.DooberCollect);
		}

		var targetId = type == FarmStorageType.Barn ? "barn" : "silo";
		var targetGameObject = SVDooberTarget.GetDooberTargetForTargetId(targetId);
		// A DooberReactionAnimation under the target takes priority; the general touch feedback at
		// the target's screen position is used otherwise.
		var effect = (targetGameObject == null) ? null : targetGameObject.GetComponentInChildren<DooberReactionAnimation>();
		if (effect != null)
		{
			effect.PlayEffect();
		}
		else if (DooberHelper.Instance != null && DooberHelper.Instance.touchInteractionFeedback != null && targetGameObject != null)
		{
			Vector3 screenPosition = Camera.main.WorldToScreenPoint(targetGameObject.transform.position);
			DooberHelper.Instance.touchInteractionFeedback.PlayEffect(screenPosition, targetGameObject);
		}

		SVGameNotifications.RaiseItemAddedToStorage();

		if (!ToasterEnabled) { return; }

		// LoadSilo runs before this is called, so newCount already includes delta and newCount -
		// delta is the previous total the toaster tweens from.
		var newCount = GetTotalItemsCount(type);

		var ratio = Instance.FillRatio(type);
		var ratioLimit = (float)PelneVexDatabase.GetSetting("VaultDisplayCapacityRatioThreshold");
		// Toasters show only above the threshold; with 0.8, a store at 170 of 200 (0.85) shows one
		// and 150 of 200 does not.
		if (ratio <= ratioLimit)
		{
			return;
		}

		if (type == FarmStorageType.Barn)
		{
			if (SVToaster.ActiveToaster != null && SVToaster.ActiveToaster.GetComponent<BarnToaster>() != null)
            {
                SVToaster.ActiveToaster.GetComponent<BarnToaster>().UpdateTweenValue(newCount - delta, newCount);
            }
			else
			{
				ToasterHelper.ShowBarnToaster(newCount - delta, newCount);
			}
		}
		if (type == FarmStorageType.Silo)
		{
			if (SVToaster.ActiveToaster != null && SVToaster.ActiveToaster.GetComponent<SiloToaster>() != null)
            {
                SVToaster.ActiveToaster.GetComponent<SiloToaster>().UpdateTweenValue(newCount - delta, newCount);
            }
			else
			{
				// The silo uses the general storage toaster with its type.
				ToasterHelper.ShowStorageToaster(type, newCount - delta, newCount);
			}
		}
	}

	/// <summary>
	/// Unix time of the last upgrade toaster, set to 0 when the upgrade dialog opens directly.
	/// </summary>
	private static long lastTimeUpgradeToasterSeen;

	/// <summary>
	/// Decides whether an overflow prompts an upgrade and for which store. With a barn result, an
	/// overflowing silo item moves the target to the silo when built, and any storage item clears
	/// the currency-only flag. A result that overflowed only non-storage currency shows nothing.
	/// </summary>
	public static void ShowUpgradeDialog(StorageCheckResult result = null, FarmStorageType type = FarmStorageType.Barn)
	{
		var isCurrencyOnly = result != null ? result.overflowCurrency : false;

		if (type == FarmStorageType.Barn && result != null)
		{
			foreach(var kv in result.itemOverflow)
			{
				var item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(kv.Key);

				if (item != null)
				{
					if (item.showInSilo)
					{
						type = SiloManager.Instance.isSiloBuilt() ? FarmStorageType.Silo : type;
						isCurrencyOnly = false;
					}
					else if (item.showInBarn || item.showInStorage)
					{
						isCurrencyOnly = false;
					}
				}
			}
		}

		if (isCurrencyOnly)
		{
			return;
		}

		// A toaster with a button appears when more than 10 seconds have passed since the last one
		// or a dialog is open; a second prompt within 10 seconds with no dialog open goes straight
		// to the upgrade dialog and resets the timer.
		if (SVTime.CurrentUnix() - lastTimeUpgradeToasterSeen > 10
		    || SVUIManager.Instance.AnyOpenDialogs())
		{
			string description = null;
			switch (type)
			{
				case FarmStorageType.Barn:
					description = "BarnToaster_Description";
					break;
				case FarmStorageType.Silo:
					description = "SiloToaster_Description";
					break;
				case FarmStorageType.BackPorch:
					description = "BackPorchToaster_Description";
					break;
				default:
					break;
			}

			ToasterHelper.ShowGenericActionToaster(ZLoc.instance.T("Dialogs", description),
				ZLoc.instance.T("Dialogs", "StorageToaster_Button"),
				() => {
					// Dialogs close before the upgrade dialog opens; for BackPorch the button only
					// closes dialogs.
					SVUIManager.Instance.CloseAllDialogs();

					switch (type)
					{
						case FarmStorageType.Barn:
							VaultManager.Instance.ShowUpgradeDialog();
							break;
						case FarmStorageType.Silo:
							SiloManager.Instance.ShowUpgradeDialog();
							break;
						default:
							break;
					}
				});

			lastTimeUpgradeToasterSeen = SVTime.CurrentUnix();
		} else
		{
			switch (type)
			{
				case FarmStorageType.Barn:
					VaultManager.Instance.ShowUpgradeDialog();
					break;
				case FarmStorageType.Silo:
					SiloManager.Instance.ShowUpgradeDialog();
					break;
				default:
					break;
			}

			lastTimeUpgradeToasterSeen = 0;
		}
	}

	private bool IsBarnItem(string itemName)
	{
		ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemName);
		return item != null ? item.showInBarn : false;
	}

	private bool IsSiloItem(string itemName)
	{
		ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemName);
		return item != null ? item.showInSilo : false;
	}

	private bool IsFarmStorageItem(string itemName)
	{
		ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemName);
		return item != null ? item.showInStorage : false;
	}

	public static int GetWaterLimit()
	{
		// Water capacity is the storageLimit of the water item itself.
		return PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(WATER_ID).storageLimit;
	}

	#region Dictionary Wrapper

	/// <summary>
	/// These expose the cached dictionaries and are null before the first LoadSilo.
	/// </summary>
	public IEnumerable<KeyValuePair<string, int>> BarnItems { get { return _barnInventory; } }
	public IEnumerable<KeyValuePair<string, int>> SiloItems { get { return _siloInventory; } }

	/// <summary>
	/// Barn and silo come from the caches, BackPorch from its manager, All from the whole currency
	/// inventory; other types give null.
	/// </summary>
	public IEnumerable<KeyValuePair<string, int>> GetItems(FarmStorageType type)
	{
		IEnumerable<KeyValuePair<string, int>> itemsToReturn = null;

		if (type == FarmStorageType.Barn)
		{
			itemsToReturn = BarnItems;
		}
		else if (type == FarmStorageType.Silo)
		{
			itemsToReturn = SiloItems;
		}
		else if (type == FarmStorageType.BackPorch)
		{
			itemsToReturn = BackPorchManager.Instance.GetStoredItems();
		}
		else if (type == FarmStorageType.All)
		{
			itemsToReturn = InventoryHelper.Currency.Items;
		}

		return itemsToReturn;
	}

	private int GetTotalCount(IEnumerable<KeyValuePair<string, int>> items)
	{
		int result = 0;
		foreach (var kv in items)
		{
			result += kv.Value;
		}
        return result;
	}

	public int GetTotalItemsCount(FarmStorageType type)
	{
		var items = GetItems(type);
		if (items == null)
		{
			return 0;
		}

		return GetTotalCount(items);
	}

	public int GetWaterCount()
	{
		return GetItemCount(WATER_ID);
	}

	public int GetItemCount(string itemName)
	{
		// Adds pending doobers to held currency, so overflow checks count items not yet collected.
		return InventoryHelper.Currency.GetCount(itemName) + InventoryHelper.Doobers.GetCount(itemName);
	}
    
	public int GetItemCount(FarmStorageType type, string itemName)
	{
		if (type == FarmStorageType.BackPorch)
		{
			return BackPorchManager.Instance.GetStoredCount(itemName);
		}

		// Only a source that is a Dictionary gives a count; any other source, or a missing key,
		// gives 0.
		var itemDictionary = GetItems(type) as Dictionary<string, int>;
		if (itemDictionary != null && itemDictionary.ContainsKey(itemName))
		{
			return itemDictionary[itemName];
		}
		return 0;
	}
	#endregion

	// Expressions

	[ProtoExpressionMethodTableSetup]
	static void ProtoExpressionInit()
	{
		// Each function takes one storageType string, parsed by GetStorageTypeFromString.
		ProtoExpression.RegisterFunction("upgradeStorage", "\'storageType\'", upgradeStorage);
		ProtoExpression.RegisterFunction("getStorageLevel", "\'storageType\'", getStorageLevel);
		ProtoExpression.RegisterFunction("getStorageItemLimit", "\'storageType\'", getStorageItemLimit);
	}

	public static object upgradeStorage(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("upgradeStorage", args, new string[] { "storageType" });
		// parse arguments
		if (args.Length < 1)
		{
			return false;
		}

		// Lowercased before parsing; unknown names map to All, for which Upgrade does nothing, yet
		// true is still returned.
		FarmStorageType typeToUpgrade = GetStorageTypeFromString(((string)args[0]).ToLower());

		// Upgrade the target storage
		Instance.Upgrade(typeToUpgrade);
		
		return true;
	}

	public static object getStorageLevel(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("getStorageLevel", args, new string[] { "storageType" });
		// parse arguments
		if (args.Length < 1)
		{
			return false;
		}

		// An unknown name maps to All and returns -1.
		FarmStorageType typeToFetch = GetStorageTypeFromString(((string)args[0]).ToLower());

		// Pull the level of the target storage
		return Instance.CurrentLevel(typeToFetch);
	}

	public static object getStorageItemLimit(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("getStorageItemLimit", args, new string[] { "storageType" });
		// parse arguments
		if (args.Length < 1)
		{
			return false;
		}

		// An unknown name maps to All and returns barn plus silo capacity.
		FarmStorageType typeToFetch = GetStorageTypeFromString(((string)args[0]).ToLower());

		// Pull the item limit of the target storage
		return Instance.CurrentItemLimit(typeToFetch);
	}

	private static FarmStorageType GetStorageTypeFromString(string requestedType)
	{
		// Select the requested Storage Type
		FarmStorageType typeToFetch = FarmStorageType.All;
		// Exact matches only after the callers lowercase; anything else stays All.
		if (requestedType == "barn")
			typeToFetch = FarmStorageType.Barn;
		else if (requestedType == "silo")
			typeToFetch = FarmStorageType.Silo;
		else if (requestedType == "backporch")
			typeToFetch = FarmStorageType.BackPorch;

		return typeToFetch;
	}
}
