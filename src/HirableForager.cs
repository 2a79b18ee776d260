/*
 * Runs a timed hire-and-forage loop: the player hires the forager for a duration, picks an item to
 * search for, waits, buys one of several rolled quantities, waits again, collects the items, and
 * then waits out a cooldown. Every transition goes through SetState, which for each state but
 * Cooldown resets or starts some of four TimestampTimer instances; their expiry callbacks drive
 * the next transition. Hire and gather prices come from game settings and proto data, parsed again
 * on each call. Persistent fields are saved in GetBlobDataToSave and reloaded in
 * RestoreFromBlobData, which relies on Awake having created the timers.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

/// <summary>
/// SVDataScript supplies the proto data read by ProtoData, and the view model is initialized in
/// Start when nothing else has done so.
/// </summary>
[RequireComponent(typeof(SVDataScript))]
[RequireComponent(typeof(HirableForagerViewModel))]
public class HirableForager : MonoBehaviour, IUserBlobCallbacks2, IUserBlobCallbacksSimple
{
	/// <summary>
	/// Receives the state just entered and the state left.
	/// </summary>
	public delegate void NewStateHandler(HirableForagerState newState, HirableForagerState lastState);
	public event NewStateHandler NewState;	
	/// <summary>
	/// SetState calls this after the per-state timers and picks are updated, so handlers already
	/// see them.
	/// </summary>
	public void RaiseNewState(HirableForagerState newState, HirableForagerState lastState)
	{
		// An event with no subscribers is null, so invoking it unchecked would throw.
		if (NewState != null)
		{
			NewState(newState, lastState);
		}
	}

	public delegate void RehireDiscountExpiredHandler();
	public event RehireDiscountExpiredHandler RehireDiscountExpired;
	/// <summary>
	/// Raised only from OnRehireDiscountEnd when the discount timer expires.
	/// </summary>
	public void RaiseRehireDiscountExpired()
	{
		if (RehireDiscountExpired != null)
		{
			RehireDiscountExpired();
		}
	}

	/// <summary>
	/// Initializes the view model once with this forager and then pushes every property so the
	/// bound UI shows the current values.
	/// </summary>
	void Start()
	{
		var viewModel = GetComponent<HirableForagerViewModel>();
		if (!viewModel.IsInitialized)
		{
			viewModel.Initialize(null, this);
			viewModel.NotifyAllPropertiesChanged();
		}
	}
	
	/// <summary>
	/// Searching lasts this many seconds; SetState adds it to the current Unix time.
	/// </summary>
	public const long SEARCH_DURATION_SECONDS = 10;
	/// <summary>
	/// Gathering lasts this many seconds; SetState adds it to the current Unix time.
	/// </summary>
	public const long GATHER_DURATION_SECONDS = 10;
	public const long COOLDOWN_DURATION_SECONDS = 7200; // 2 hours
	/// <summary>
	/// 15 * 60 = 900 seconds, which StartRehireTimer adds to the current Unix time.
	/// </summary>
	public const long REHIRE_DISCOUNT_DURATION_SECONDS = 15 * 60;
	/// <summary>
	/// Joined with ProtoData.id to build the identifier of the scheduled cooldown notification.
	/// </summary>
	public const string COOLDOWN_DONE_NOTIF_PREFIX = "Hirable_Forager_Cooldown_Done_";
	/// <summary>
	/// Separates percentages in the discount setting, so "10,20" parses to {10, 20}.
	/// </summary>
	public const string REHIRE_DISCOUNTS_DELIMITER = ",";
	public const string UNLOCK_AT_LEVEL_KEY = "Hirable_Forager_Locked_UnlockLevel";

	/// <summary>
	/// These *_NAME and related constants are the save keys; restore falls back to the current
	/// field value when a key is missing, so renaming one silently drops saved data.
	/// </summary>
	protected const string STATE_NAME = "State";
	/// <summary>
	/// Changed only through SetState, which also runs the side effects of entering a state.
	/// </summary>
	protected HirableForagerState _state;

	protected const string HIRE_END_TIMESTAMP_NAME = "HireEndTimestamp";
	/// <summary>
	/// A timestamp of long.MaxValue means the timer is not scheduled; SetState uses it when leaving
	/// a phase.
	/// </summary>
	protected TimestampTimer _hireEndTimestampTimer;

	protected const string SEARCH_ITEM_NAME = "SearchItem";
	protected string _searchItem;

	protected const string SEARCH_ITEM_QUANTITIES_NAME = "SearchItemQuantities";
	/// <summary>
	/// One rolled quantity per loot option; generated on entering SearchComplete, kept through
	/// Gathering and GatherComplete, and set to null by ReadyToHire, ReadyToSearch, Searching and
	/// Cooldown.
	/// </summary>
	protected int[] _searchItemQuantities;

	protected const string STATE_END_TIMESTAMP_NAME = "StateEndTimestamp";
	/// <summary>
	/// Ends the current timed phase (Searching or Gathering); OnStateEnd picks the next state from
	/// the current one.
	/// </summary>
	protected TimestampTimer _stateEndTimestampTimer;

	protected const string USED_TRIAL_NAME = "UsedTrial";
	/// <summary>
	/// Once true, GetHireOptions stops offering the free trial.
	/// </summary>
	protected bool _usedTrialHire;

	protected const string REHIRE_DISCOUNT_SHOWN = "RehireDiscountShown";
	/// <summary>
	/// Set when a discount window starts and reset by each paid hire, allowing one discount window
	/// per paid hire.
	/// </summary>
	protected bool _rehireDiscountShown;

	protected const string REHIRE_DISCOUNT_END_TIMESTAMP = "RehireDiscountEndTimestamp";
	protected TimestampTimer _rehireDiscountEndTimestampTimer;

	protected const string PERFORMED_REAL_HIRE = "PerformedRealHire";
	/// <summary>
	/// Set only by a paid hire; StartRehireTimer refuses to run until it is true.
	/// </summary>
	protected bool _performedRealHire = false;

	protected const string COLLECT_ITEM_QUANTITY = "CollectItemQuantity";
	/// <summary>
	/// Quantity bought in Gather and granted in Collect; saved so a reload between the two keeps
	/// it.
	/// </summary>
	protected int _collectItemQuantity = 0;

	protected const string COOLDOWN_END_TIMESTAMP_NAME = "CooldownEndTimestamp";
	/// <summary>
	/// Started when a search begins, so the cooldown counts from the start of the search rather
	/// than from collection.
	/// </summary>
	protected TimestampTimer _cooldownEndTimestampTimer;

	protected ProtoHirableForager _protoData = null;
	/// <summary>
	/// Cached on first read; the SVDataScript's Data must be a ProtoHirableForager or the cast
	/// throws InvalidCastException.
	/// </summary>
	public ProtoHirableForager ProtoData
	{
		get
		{
			if (_protoData == null)
			{
				_protoData = (ProtoHirableForager)GetComponent<SVDataScript>().Data;
			}
			return _protoData;
		}
	}

	/// <summary>
	/// Trial length in seconds, read from the game setting named by the proto data; HireTrial
	/// passes it to PerformHire.
	/// </summary>
	public long GetTrialDuration()
	{
		return (int)PelneVexDatabase.GetSetting(ProtoData.trialDurationsGameSettingsKey);
	}

	/// <summary>
	/// Parses the comma-separated discount percentages; any non-integer entry discards the whole
	/// list, and a non-empty but invalid setting is logged and the setting's original value is
	/// parsed instead. Example: "10,x" fails, then an original "5,10" yields {5, 10}. An empty
	/// setting splits to one empty entry, fails parsing and returns an empty array without the
	/// fallback.
	/// </summary>
	public int[] GetRehireDiscounts()
	{
		var rehireDiscountGameSetting = PelneVexDatabase.GetSetting(ProtoData.rehireDiscountGameSettingsKey);

		string[] hireDiscountStrings = rehireDiscountGameSetting.stringValue.Split(REHIRE_DISCOUNTS_DELIMITER.ToCharArray());
		int[] hireDiscountsInt = new int[hireDiscountStrings.Length];
		for (int i = 0; i < hireDiscountsInt.Length; ++i)
		{
			if (!int.TryParse(hireDiscountStrings[i], out hireDiscountsInt[i]))
			{
				// Found something that is not an int, so return an empty array.
				hireDiscountsInt = new int[0];
				break;
			}
		}

		if (hireDiscountsInt == null || hireDiscountsInt.Length == 0)
		{
			// If the game setting wasn't empty, but we ended up with invalid parsing,
			// report that fact and parse the backup.
			if (!string.IsNullOrEmpty(rehireDiscountGameSetting.stringValue))
			{
				SVDebugLog.SplunkLog("HirableForager.GetRehireDiscounts GameSettings key=" + ProtoData.rehireDiscountGameSettingsKey + " stringValue='" + rehireDiscountGameSetting.stringValue + "' invalid");

				hireDiscountStrings = rehireDiscountGameSetting.originalStringValue.Split(REHIRE_DISCOUNTS_DELIMITER.ToCharArray());
				hireDiscountsInt = new int[hireDiscountStrings.Length];
				for (int i = 0; i < hireDiscountsInt.Length; ++i)
				{
					if (!int.TryParse(hireDiscountStrings[i], out hireDiscountsInt[i]))
					{
						// Found something that is not an int, so return an empty array.
						hireDiscountsInt = new int[0];

						SVDebugLog.SplunkLog("HirableForager.GetRehireDiscounts GameSettings key=" + ProtoData.rehireDiscountGameSettingsKey + " originalStringValue='" + rehireDiscountGameSetting.originalStringValue + "' invalid");
						break;
					}
				}
			}			
		}

		return hireDiscountsInt;
	}

	/// <summary>
	/// Until the trial is used, returns only a free trial option. After that, options are parsed
	/// from settings (falling back to the original value when parsing yields nothing), sorted by
	/// duration, and, while a rehire discount is active, discounted from the longest option down.
	/// </summary>
	public HirableForagerHireOption[] GetHireOptions()
	{
		if (!UsedTrialHire)
		{
			HirableForagerHireOption[] hireOptions = new HirableForagerHireOption[1];
			hireOptions[0] = new HirableForagerHireOption((int)GetTrialDuration(), 0, 0, 0, HirableForagerHireOptionState.TrialHire);
			return hireOptions;
		}
		var hireOptionsGameSetting = PelneVexDatabase.GetSetting(ProtoData.hireOptionsGameSettingsKey);
		HirableForagerHireOption[] hireOptions2 = HirableForagerHireOption.ParseMultiple(hireOptionsGameSetting.stringValue);

		if (!String.IsNullOrEmpty(hireOptionsGameSetting.stringValue) && hireOptions2.Length == 0)
		{
			SVDebugLog.SplunkLog("HirableForager.GetHireOptions GameSettings key=" + ProtoData.hireOptionsGameSettingsKey + " stringValue='" + hireOptionsGameSetting.stringValue + "' invalid");
			hireOptions2 = HirableForagerHireOption.ParseMultiple(hireOptionsGameSetting.originalStringValue);

			if (!String.IsNullOrEmpty(hireOptionsGameSetting.originalStringValue) && hireOptions2.Length == 0)
			{
				SVDebugLog.SplunkLog("HirableForager.GetHireOptions GameSettings key=" + ProtoData.hireOptionsGameSettingsKey + " originalStringValue='" + hireOptionsGameSetting.originalStringValue + "' invalid");
			}
		}

		// Ascending by duration, so the longest options end up last and receive the discounts.
		Array.Sort(hireOptions2, (HirableForagerHireOption a, HirableForagerHireOption b) =>
		{
			return a.DurationSeconds - b.DurationSeconds;
		});

		if (RehireDiscountActive)
		{
			int[] rehireDiscounts = GetRehireDiscounts();
			// Aligns discounts to the end of the list. Example: 3 options with discounts {10, 20}
			// gives start index 1, so option 1 gets 10% and option 2 gets 20%. With more discounts
			// than options, the index clamps to 0 and only the first discounts are used.
			int rehireDiscountStartIndex = hireOptions2.Length - rehireDiscounts.Length;
			if (rehireDiscountStartIndex < 0) rehireDiscountStartIndex = 0;
			for (int i = rehireDiscountStartIndex; i < hireOptions2.Length; ++i)
			{
				int rehireDiscount = rehireDiscounts[i - rehireDiscountStartIndex];
				// A zero or negative percentage leaves that option at full price and in its normal
				// state.
				if (rehireDiscount <= 0) continue;
				HirableForagerHireOption hireOption = hireOptions2[i];
				hireOption.State = HirableForagerHireOptionState.DiscountRehire;
				hireOption.OldCost = hireOption.Cost;
				// Rounds up after the discount; a cost of 25 at 10% gives ceil(22.5) = 23. OldCost
				// keeps the pre-discount price for display.
				hireOption.Cost = Mathf.CeilToInt(hireOption.Cost * (1.0f - (rehireDiscount / 100.0f)));
				hireOption.Discount = rehireDiscount;
			}
		}

		return hireOptions2;
	}

	/// <summary>
	/// Builds one priced option per rolled quantity, or returns null when nothing has been rolled.
	/// Cost is quantity times the boosted sell price, reduced by lootPriceDiscountPct and
	/// truncated. Example: 4 items at a price of 10 with a 25% discount gives 4 * 10 * 0.75 = 30.
	/// Gather(int) repeats this formula, so the two must stay in step.
	/// </summary>
	public HirableForagerGatherOption[] GetGatherOptions()
	{
		if (_searchItemQuantities == null)
		{
			SVDebugLog.SplunkLog("HirableForager.GetCollectOptions _searchItemQuantities=null");
			return null;
		}

		ProtoInventoryItem searchItem = GetSearchItem();
		HirableForagerGatherOption[] gatherOptions = new HirableForagerGatherOption[_searchItemQuantities.Length];
		for (int i = 0; i < gatherOptions.Length; ++i)
		{
			int searchItemQuantity = _searchItemQuantities[i];
			int bonusSeafaringPrice = BoostManager.ApplyBoost(searchItem.maxSeafaringPrice, BoostModifierType.BonusSellCoins, searchItem.id);
			var totalcost = (int)(searchItemQuantity * bonusSeafaringPrice * (1.0f - (ProtoData.lootPriceDiscountPct / 100.0f)));
			gatherOptions[i] = new HirableForagerGatherOption(_searchItemQuantities[i], totalcost, searchItem.id);
		}
		return gatherOptions;
	}

	/// <summary>
	/// Returns null without a level manager. Otherwise offers every inventory item unlocked at the
	/// current level, shown in storage, with a positive sell price and not blacklisted, together
	/// with how many the player owns.
	/// </summary>
	public HirableForagerSearchOption[] GetSearchOptions()
	{
		SVLevelManager levelManager = SVLevelManager.Instance;
		if (levelManager == null)
		{
			return null;
		}
		// Gather all the items that meet our criteria.
		List<HirableForagerSearchOption> searchOptions = new List<HirableForagerSearchOption>();
		Dictionary<string, ProtoInventoryItem> first = PelneVexDatabase.GetDataByType<ProtoInventoryItem>(true);
		foreach (KeyValuePair<string, ProtoInventoryItem> inventoryItem in first)
		{
			if (inventoryItem.Value.levelUnlock <= levelManager.Level 
				&& inventoryItem.Value.showInStorage
				&& inventoryItem.Value.maxSeafaringPrice > 0
				&& Array.IndexOf(ProtoData.blacklistedParts, inventoryItem.Key) < 0)
			{
				int itemCount = FarmStorageManager.Instance.GetItemCount(FarmStorageType.All, inventoryItem.Key);
				searchOptions.Add(new HirableForagerSearchOption(itemCount, false, inventoryItem.Key));
			}
		}
		// Sort the results by the number of that item
		searchOptions.Sort((HirableForagerSearchOption a, HirableForagerSearchOption b) =>
		{
			// Ascending by owned count, so the items the player has least of come first.
			return a.Quantity - b.Quantity;
		});
		return searchOptions.ToArray();
	}

	public Range<int>[] GetLootOptions()
	{
		return ProtoData.lootOptions;
	}

	public int[] GetSearchItemQuantities()
	{
		return _searchItemQuantities;
	}

	public long GetSearchDurationSeconds()
	{
		return SEARCH_DURATION_SECONDS;
	}

	public long GetGatherDurationSeconds()
	{
		return GATHER_DURATION_SECONDS;
	}

	public long GetCooldownDurationSeconds()
	{
		return ProtoData.cooldownDuration;
	}

	public long GetRehireDiscountDurationSeconds()
	{
		return REHIRE_DISCOUNT_DURATION_SECONDS;
	}

	/// <summary>
	/// Looks up the proto for the stored search item id; a null or unknown id depends on the
	/// database lookup.
	/// </summary>
	public ProtoInventoryItem GetSearchItem()
	{
		return PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_searchItem);
	}

	/// <summary>
	/// Requires ReadyToHire and an unused trial; the trial is marked used before the hire starts so
	/// the saved data already records it.
	/// </summary>
	public void HireTrial()
	{
		if (_state != HirableForagerState.ReadyToHire)
		{
			SVDebugLog.SplunkLog("HirableForager.HireTrial _state=" + _state + "!=" + HirableForagerState.ReadyToHire);
			return;
		}
		if (_usedTrialHire)
		{
			SVDebugLog.SplunkLog("HirableForager.HireTrial _usedTrialHire=" + _usedTrialHire + "!=" + false);
			return;
		}

		StatManager.Instance.TrackCount("game_actions", "premium_help", "free_trial", "accept", 1);
		_usedTrialHire = true;

		PerformHire(GetTrialDuration(), true);
	}

	/// <summary>
	/// Rebuilds the options on every call, so optionIndex must refer to a list built under the same
	/// trial and discount state; an index out of range throws IndexOutOfRangeException.
	/// </summary>
	public void Hire(int optionIndex)
	{
		HirableForagerHireOption[] hireOptions = GetHireOptions();
		var hireOption = hireOptions[optionIndex];
		Hire(hireOption);
	}

	/// <summary>
	/// Does nothing when there is no player instance. Otherwise the hard-currency purchase flow
	/// runs, and tracking plus PerformHire happen only in its success callback, so a cancelled or
	/// failed purchase leaves the state unchanged.
	/// </summary>
	public void Hire(HirableForagerHireOption option)
	{
		if (_state != HirableForagerState.ReadyToHire)
		{
			SVDebugLog.SplunkLog("HirableForager.Hire _state=" + _state + "!=" + HirableForagerState.ReadyToHire);
			return;
		}
		if (option == null)
		{
			SVDebugLog.SplunkLog("HirableForager.Hire option=null");
			return;
		}

		if (SVPlayer.Instance != null)
		{
			InventoryHelper.BuyFlow((string)PelneVexDatabase.GetSetting("HardCostCurrency"), 
				option.Cost, InventoryHelper.Currency, 
				delegate
				{
					StatManager.Instance.TrackCount("game_actions", "premium_help", "buy", option.DurationSeconds.ToString(), option.Cost.ToString(), 1);
					StatManager.Instance.TrackEconomy(option.Cost, (string)PelneVexDatabase.GetSetting("HardCostCurrency"), "outflow", "premium_help", option.DurationSeconds.ToString(), null, null);

					PerformHire(option.DurationSeconds, false);
				},
				"HirableForager.Hire", "HirableForager.Hire");
		}
	}

	/// <summary>
	/// A paid hire clears _rehireDiscountShown so that the next return to ReadyToHire can open a
	/// new discount window. The hire ends at now + durationSeconds, when OnHireEnd moves back to
	/// ReadyToHire.
	/// </summary>
	protected void PerformHire(long durationSeconds, bool trial)
	{
		if (!trial)
		{
			_performedRealHire = true;
			_rehireDiscountShown = false;
		}

		SetHireEndTimestamp(SVTime.CurrentUnix() + durationSeconds);
		SetState(HirableForagerState.ReadyToSearch);
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// Silent form of StartRehireTimer's guards, for callers that may run in any state.
	/// </summary>
	public void TryStartRehireTimer()
	{
		if (_state != HirableForagerState.ReadyToHire || !_performedRealHire || _rehireDiscountShown) return;

		StartRehireTimer();
	}

	/// <summary>
	/// Opens the discount window for 900 seconds; each failed precondition is logged and ignored.
	/// </summary>
	public void StartRehireTimer()
	{
		if (_state != HirableForagerState.ReadyToHire )
		{
			SVDebugLog.SplunkLog("HirableForagerState.StartRehireTimer _state=" + _state + "!=" + HirableForagerState.ReadyToHire);
			return;
		}
		if (!_performedRealHire)
		{
			SVDebugLog.SplunkLog("HirableForagerState.StartRehireTimer _performedRealHire=false");
			return;
		}
		if (_rehireDiscountShown)
		{
			SVDebugLog.SplunkLog("HirableForagerState.StartRehireTimer _rehireDiscountShown=true");
			return;
		}

		_rehireDiscountShown = true;
		SetRehireDiscountEndTimestamp(SVTime.CurrentUnix() + GetRehireDiscountDurationSeconds());
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// The item id is stored before SetState so the later picks and the save see it; Searching
	/// starts both the search timer and the cooldown timer.
	/// </summary>
	public void SearchFor(string newSearchItem)
	{
		if (_state != HirableForagerState.ReadyToSearch)
		{
			SVDebugLog.SplunkLog("HirableForager.SearchFor _state=" + _state + "!=" + HirableForagerState.ReadyToSearch);
			return;
		}

		_searchItem = newSearchItem;
		SetState(HirableForagerState.Searching);
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// Draws one inclusive random value per loot range. Example: ranges [1..3] and [5..5] could
	/// give {2, 5}. Runs only in SearchComplete.
	/// </summary>
	protected void GenerateSearchItemQuantities()
	{
		if (_state != HirableForagerState.SearchComplete)
		{
			SVDebugLog.SplunkLog("HirableForager.GenerateSearchItemQuantities _state=" + _state + "!=" + HirableForagerState.SearchComplete);
			return;
		}

		Range<int>[] lootOptions = GetLootOptions();
		_searchItemQuantities = new int[lootOptions.Length];
		for (int i = 0; i < _searchItemQuantities.Length; ++i)
		{
			Range<int> lootOption = lootOptions[i];
			_searchItemQuantities[i] = RangeUtil.GetRandomInclusive(lootOption);
		}
		SVGameManager.RequestSaveUserBlob();
	}

	protected void ClearSearchItemQuantities()
	{
		_searchItemQuantities = null;
		SVGameManager.RequestSaveUserBlob();
	}

	protected void UpdateCooldownDoneLocalNotification()
	{
		// long.MaxValue marks an unscheduled cooldown, so any pending notification is removed;
		// otherwise one is scheduled for the cooldown end time.
		if (_cooldownEndTimestampTimer.GetTimestamp() == long.MaxValue)
		{
			LocalNotificationManager.Instance.RemoveLocalNotification(ProtoData.cooldownDoneLocalNotifKey);
		}
		else
		{
			string notifText = ZLoc.T("App", ProtoData.cooldownDoneLocalNotifKey, null);
			LocalNotif cooldownDoneLocalNotif = new LocalNotif(COOLDOWN_DONE_NOTIF_PREFIX + ProtoData.id, 4, notifText, _cooldownEndTimestampTimer.GetTimestamp(), "timer_feature_ready", "shelly", null, null, null);
			LocalNotificationManager.Instance.SetLocalNotification(cooldownDoneLocalNotif);
		}
	}

	/// <summary>
	/// Declines to buy anything; ReadyToSearch discards the rolled quantities, so a new search
	/// rolls again.
	/// </summary>
	public void GatherNone()
	{
		if (_state != HirableForagerState.SearchComplete)
		{
			SVDebugLog.SplunkLog("HirableForager.GatherNone _state=" + _state + "!=" + HirableForagerState.SearchComplete);
			return;
		}

		SetState(HirableForagerState.ReadyToSearch);
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// Prices the chosen rolled quantity with the same formula as GetGatherOptions; quantityIndex
	/// must be within _searchItemQuantities.
	/// </summary>
	public void Gather(int quantityIndex)
	{
		if (_state != HirableForagerState.SearchComplete)
		{
			SVDebugLog.SplunkLog("HirableForager.Gather(int) _state=" + _state + "!=" + HirableForagerState.SearchComplete);
			return;
		}

		var searchItem = GetSearchItem();
		int searchItemQuantity = _searchItemQuantities[quantityIndex];
		int bonusSeafaringPrice = BoostManager.ApplyBoost(searchItem.maxSeafaringPrice, BoostModifierType.BonusSellCoins, searchItem.id);
		int cost = (int)(searchItemQuantity * bonusSeafaringPrice * (1.0f - (ProtoData.lootPriceDiscountPct / 100.0f)));
		Gather(new HirableForagerGatherOption(
			searchItemQuantity, cost,
			searchItem.id), null);
	}



	/// <summary>
	/// Buys with soft currency through the purchase flow; PerformGather and successCallback run
	/// only when the purchase succeeds.
	/// </summary>
	public void Gather(HirableForagerGatherOption option, System.Action successCallback = null)
	{
		if (_state != HirableForagerState.SearchComplete)
		{
			SVDebugLog.SplunkLog("HirableForager.Gather(HirableForagerCollectOption) _state=" + _state + "!=" + HirableForagerState.SearchComplete);
			return;
		}

		SVInventory currency = InventoryHelper.Currency;
		InventoryHelper.BuyItemFlow(option.ItemName, option.Quantity,
		                            (string)PelneVexDatabase.GetSetting("SoftCostCurrency"), option.Cost,
		                            currency,
		                            delegate
		                            {
			StatManager.Instance.TrackCount("game_actions", "premium_help", "use", option.ItemName, option.Quantity.ToString(), option.Cost.ToString(), 1);
			StatManager.Instance.TrackEconomy(option.Cost, (string)PelneVexDatabase.GetSetting("SoftCostCurrency"), "outflow", "premium_help", option.ItemName, option.Quantity.ToString());
			PerformGather(option.Quantity);
			if (successCallback != null)
				successCallback();
		}, "HirableForager.Collect", true);
	}

	/// <summary>
	/// Stores the quantity for Collect before entering Gathering, which starts the gather timer.
	/// </summary>
	protected void PerformGather(int quantity)
	{
		_collectItemQuantity = quantity;
		SetState(HirableForagerState.Gathering);
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// Needs GatherComplete. If storage would overflow, the upgrade dialog opens and the state
	/// stays GatherComplete so a later tap can retry; otherwise the items are granted through a
	/// doober and the cooldown starts.
	/// </summary>
	public void Collect()
	{
		if (_state != HirableForagerState.GatherComplete)
		{
			SVDebugLog.SplunkLog("HirableForager.Gather(HirableForagerCollectOption) _state=" + _state + "!=" + HirableForagerState.SearchComplete);
			return;
		}

		StorageCheckResult storageCheckResult = FarmStorageManager.Instance.CheckForOverflow(_searchItem, _collectItemQuantity);
		if (storageCheckResult.success == false)
		{
			FarmStorageManager.ShowUpgradeDialog(storageCheckResult, FarmStorageType.Barn);
			return;
		}
	
		SVUIManager.Instance.CreateDooberForResource(_searchItem, _collectItemQuantity, transform.position, delayInSeconds: 0);
		SetState(HirableForagerState.Cooldown);
	}


	/// <summary>
	/// Prefabs and anchor points for the tappable icons shown in SearchComplete (head) and
	/// GatherComplete (shell).
	/// </summary>
	[SerializeField] public GameObject HeadPickPrefab;
	[SerializeField] public Transform HeadPickTarget;
	[SerializeField] public GameObject ShellPickPrefab;
	[SerializeField] public Transform ShellPickTarget;

	/// <summary>
	/// Replaces any existing pick with one showing the searched item's icon; tapping it calls
	/// HandleTap.
	/// </summary>
	public void CreateHeadPick()
	{
		DestroyPick();

		var item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_searchItem);
		_pick = SVGuitarPickManager.Instance.SpawnPick (0, 0, HeadPickTarget, 0, item.icon, HeadPickPrefab);
		_pick.ClickHandler += HandleTap;
	}

	public void CreateShellPick()
	{
		DestroyPick();

		var item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_searchItem);
		_pick = SVGuitarPickManager.Instance.SpawnPick (0, 0, ShellPickTarget, 0, item.icon, ShellPickPrefab);
		_pick.ClickHandler += HandleTap;
	}

	protected SVGuitarPick _pick;
	/// <summary>
	/// Clearing the reference after destroying it makes repeated calls do nothing.
	/// </summary>
	public void DestroyPick()
	{
		if (_pick != null)
		{
			Destroy (_pick.gameObject);
			_pick = null;
		}
	}

	/// <summary>
	/// Returns early for the same state so its side effects do not run twice.
	/// performEndCooldownCheck is false only during restore, when the cooldown timestamp has not
	/// yet been reloaded.
	/// </summary>
	public void SetState(HirableForagerState newState, bool performEndCooldownCheck = true)
	{
		if (_state == newState) return;
	
		HirableForagerState oldState = _state;
		_state = newState;
		switch (_state)
		{
		case HirableForagerState.ReadyToHire:
			SetHireEndTimestamp(long.MaxValue);
			SetCooldownEndTimestamp(long.MaxValue);
			SetStateEndTimestamp(long.MaxValue);

			DestroyPick();
			ClearSearchItemQuantities();
			break;
		case HirableForagerState.ReadyToSearch:
			SetCooldownEndTimestamp(long.MaxValue);
			SetStateEndTimestamp(long.MaxValue);

			DestroyPick();
			ClearSearchItemQuantities();
			break;
		case HirableForagerState.Searching:
			SetCooldownEndTimestamp(SVTime.CurrentUnix() + GetCooldownDurationSeconds());
			SetStateEndTimestamp(SVTime.CurrentUnix() + GetSearchDurationSeconds());

			DestroyPick();
			ClearSearchItemQuantities();
			break;
		case HirableForagerState.SearchComplete:
			SetStateEndTimestamp(long.MaxValue);

			// Existing quantities, for example ones just restored from the save, are kept so a
			// reload does not roll again.
			if (_searchItemQuantities == null)
			{
				GenerateSearchItemQuantities();
			}
			CreateHeadPick();
			break;
		case HirableForagerState.Gathering:
			SetStateEndTimestamp(SVTime.CurrentUnix() + GetGatherDurationSeconds());

			DestroyPick();
			break;
		case HirableForagerState.GatherComplete:
			SetStateEndTimestamp(long.MaxValue);

			CreateShellPick();
			break;
		case HirableForagerState.Cooldown:
			DestroyPick();
			ClearSearchItemQuantities();
			break;
		}

		// Notify listeners of the new state.
		RaiseNewState(_state, oldState);

		// The cooldown timer started at the search begin and may have expired during Gathering;
		// its callback then only refreshed the notification, so leaving Cooldown has to be done
		// here.
		if (performEndCooldownCheck && _state == HirableForagerState.Cooldown)
		{
			if (!_cooldownEndTimestampTimer.IsActive())
			{
				OnCooldownEnd(_cooldownEndTimestampTimer);
			}
		}
	}

	public void SetUsedTrialHire(bool newUsedTrialHire)
	{
		_usedTrialHire = newUsedTrialHire;
		SVGameManager.RequestSaveUserBlob();
	}

	public void SetRehireDiscountShown(bool newRehireDiscountShown)
	{
		_rehireDiscountShown = newRehireDiscountShown;
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// Setting long.MaxValue disarms the timer without firing OnHireEnd.
	/// </summary>
	public void SetHireEndTimestamp(long newHireEndTimestamp)
	{
		_hireEndTimestampTimer.SetTimestamp(newHireEndTimestamp);
	}

	public void SetStateEndTimestamp(long newStateEndTimestamp)
	{
		_stateEndTimestampTimer.SetTimestamp(newStateEndTimestamp);
	}

	/// <summary>
	/// The notification is refreshed on every change so it follows the current cooldown end.
	/// </summary>
	public void SetCooldownEndTimestamp(long newCooldownEndTimestamp)
	{
		_cooldownEndTimestampTimer.SetTimestamp(newCooldownEndTimestamp);

		UpdateCooldownDoneLocalNotification();
	}

	public void SetRehireDiscountEndTimestamp(long newRehireDiscountEndTimestamp)
	{
		_rehireDiscountEndTimestampTimer.SetTimestamp(newRehireDiscountEndTimestamp);
	}

	/// <summary>
	/// An expired hire resets to ReadyToHire from any state, discarding the search in progress.
	/// </summary>
	void OnHireEnd(TimestampTimer timestampTimer)
	{
		SetState(HirableForagerState.ReadyToHire);
	}

	/// <summary>
	/// Advances the timed phases; states not listed here are ignored.
	/// </summary>
	void OnStateEnd(TimestampTimer timestampTimer)
	{
		switch (_state)
		{
		case HirableForagerState.Searching:
			SetState(HirableForagerState.SearchComplete);
			break;
		case HirableForagerState.Gathering:
			SetState(HirableForagerState.GatherComplete);
			break;
		case HirableForagerState.Cooldown:
			SetState(HirableForagerState.ReadyToSearch);
			break;
		}
	}

	void OnRehireDiscountEnd(TimestampTimer timestampTimer)
	{
		RaiseRehireDiscountExpired();
	}

	/// <summary>
	/// Leaves only Cooldown; in other states the expiry just clears or refreshes the notification,
	/// and SetState handles the exit later.
	/// </summary>
	void OnCooldownEnd(TimestampTimer timestampTimer)
	{
		switch (_state)
		{
		case HirableForagerState.Cooldown:
			SetState(HirableForagerState.ReadyToSearch);
			break;
		}

		UpdateCooldownDoneLocalNotification();
	}

	/// <summary>
	/// While level-locked, a tap only shows the locked dialog. Otherwise taps are ignored during
	/// the timed phases, collect in GatherComplete, and open the forager dialog in every other
	/// state.
	/// </summary>
	public void HandleTap()
	{
		if (IsLevelLocked)
		{
			GenericLockedPanel.SpawnGenericLockedDialog(ProtoData.levelLock, 
				ProtoData.levelLockedTitleKey, HirableForager.UNLOCK_AT_LEVEL_KEY, 
				ProtoData.levelLockedDescriptionKey, 
				ProtoData.levelLockedIconType);
		} 
		else
		{
			if(State == HirableForagerState.Searching || State == HirableForagerState.Gathering)
			{
				// Nothing to do while searching or gathering.
			}
			else if(State == HirableForagerState.GatherComplete)
			{
				Collect();
			}
			else
			{
				HirableForagerDialog dia = SVUIManager.Instance.OpenCustomDialog<HirableForagerDialog>();
				dia.Initialize(null, this);
			}
		}
	}

	public HirableForagerState State
	{
		get
		{
			return _state;
		}
	}
	public long HireEndTimestamp {
		get
		{
			return _hireEndTimestampTimer.GetTimestamp();
		}
	}
	public long StateEndTimestamp {
		get
		{
			return _stateEndTimestampTimer.GetTimestamp();
		}
	}
	public long CooldownEndTimestap {
		get
		{
			return _cooldownEndTimestampTimer.GetTimestamp();
		}
	}
	public long RehireDiscountEndTimestamp {
		get
		{
			return _rehireDiscountEndTimestampTimer.GetTimestamp();
		}
	}
	public bool UsedTrialHire {
		get
		{
			return _usedTrialHire;
		}
	}
	/// <summary>
	/// True while the discount end timer is running; GetHireOptions applies discounts only then.
	/// </summary>
	public bool RehireDiscountActive
	{
		get
		{
			if (_rehireDiscountEndTimestampTimer.IsActive()) return true;
			return false;
		}
	}

	public bool IsLevelLocked
	{
		get
		{
			// Locked while the player's level is strictly below levelLock; reaching levelLock
			// unlocks.
			if (SVLevelManager.Instance.Level < ProtoData.levelLock)
			{
				return true;
			} 
			else
			{
				return false;
			}
		}
	}

	/// <summary>
	/// The timers exist before the entity's saved part is restored or the game saved (both can
	/// come before Start).
	/// </summary>
	public void Awake()
	{
		// Each timer is bound to exactly one handler, which decides the transition from the
		// current state.
		_hireEndTimestampTimer = new TimestampTimer();
		_hireEndTimestampTimer.SetCallback(OnHireEnd);
		_stateEndTimestampTimer = new TimestampTimer();
		_stateEndTimestampTimer.SetCallback(OnStateEnd);
		_rehireDiscountEndTimestampTimer = new TimestampTimer();
		_rehireDiscountEndTimestampTimer.SetCallback(OnRehireDiscountEnd);
		_cooldownEndTimestampTimer = new TimestampTimer();
		_cooldownEndTimestampTimer.SetCallback(OnCooldownEnd);
		// Registration lets the game manager call GetBlobDataToSave and RestoreFromBlobData on
		// this component.
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		var blobSave = new BlobSaveDictionary();
		blobSave.Add(SEARCH_ITEM_NAME, _searchItem);
		if (_searchItemQuantities != null)
		{
			// Saved only when present, so restoring a save without this key leaves the current
			// quantities unchanged.
			blobSave.Add(SEARCH_ITEM_QUANTITIES_NAME, new BlobSaveList(_searchItemQuantities.GetEnumerator()));
		}

		blobSave.Add(USED_TRIAL_NAME, _usedTrialHire);
		blobSave.Add(REHIRE_DISCOUNT_SHOWN, _rehireDiscountShown);
		blobSave.Add(PERFORMED_REAL_HIRE, _performedRealHire);
		blobSave.Add(REHIRE_DISCOUNT_END_TIMESTAMP, _rehireDiscountEndTimestampTimer.GetTimestamp());
		blobSave.Add(COLLECT_ITEM_QUANTITY, _collectItemQuantity);

		// Saved as uint; restore casts it back to HirableForagerState.
		blobSave.Add(STATE_NAME, (uint)State);

		blobSave.Add(STATE_END_TIMESTAMP_NAME, _stateEndTimestampTimer.GetTimestamp());

		blobSave.Add(COOLDOWN_END_TIMESTAMP_NAME, _cooldownEndTimestampTimer.GetTimestamp());

		blobSave.Add(HIRE_END_TIMESTAMP_NAME, _hireEndTimestampTimer.GetTimestamp());

		return blobSave;
	}

	public void RestoreFromBlobData(Dictionary<string, object> blobData)
	{
		// Each value falls back to the current field when its key is missing.
		_searchItem = blobData.GetOrDefault(SEARCH_ITEM_NAME, _searchItem);
		List<int> searchItemQuantities = blobData.GetList<int>(SEARCH_ITEM_QUANTITIES_NAME);
		if (searchItemQuantities != null)
		{
			_searchItemQuantities = new int[searchItemQuantities.Count];
			// Restored before SetState so that entering SearchComplete reuses these quantities
			// instead of rolling new ones.
			searchItemQuantities.CopyTo(_searchItemQuantities);
		}
		SetUsedTrialHire(blobData.GetOrDefault(USED_TRIAL_NAME, _usedTrialHire));
		_rehireDiscountShown = blobData.GetOrDefault(REHIRE_DISCOUNT_SHOWN, _rehireDiscountShown);
		_performedRealHire = blobData.GetOrDefault(PERFORMED_REAL_HIRE, _performedRealHire);
		SetRehireDiscountEndTimestamp(blobData.GetOrDefault(REHIRE_DISCOUNT_END_TIMESTAMP, _rehireDiscountEndTimestampTimer.GetTimestamp()));
		_collectItemQuantity = blobData.GetOrDefault(COLLECT_ITEM_QUANTITY, _collectItemQuantity);

		HirableForagerState blobState = (HirableForagerState)blobData.GetOrDefault(STATE_NAME, (uint)_state);
		// When the saved search item no longer exists, states that depend on it fall back to
		// ReadyToSearch; other states are kept.
		if (!String.IsNullOrEmpty(_searchItem))
		{
			ProtoInventoryItem searchItem = ItemManager.Instance.GetItem(_searchItem);
			if (searchItem == null)
			{
				switch (blobState)
				{
					case HirableForagerState.Searching:
					case HirableForagerState.SearchComplete:
					case HirableForagerState.Gathering:
					case HirableForagerState.GatherComplete:
						SVDebugLog.SplunkLog("HirableForager.RestoreFromBlobData _searchItem=" + _searchItem + " doesn't exist.  blobState=" + blobState + " NewState=" + HirableForagerState.ReadyToSearch);
						blobState = HirableForagerState.ReadyToSearch;
						break;
					default:
						SVDebugLog.SplunkLog("HirableForager.RestoreFromBlobData _searchItem=" + _searchItem + " doesn't exist.  State=" + State + " NOT CHANGING STATE");
						break;
				}
			}
		}
		SetState(blobState, false); // don't perform cooldown end check yet, since we're still in the middle of restoring blob, and the callback might get called in the middle of Cooldown end checking.
		// Timestamps are restored after SetState because entering a state overwrites them (for
		// example, Searching sets now + 10 seconds), and the saved values must win.
		SetStateEndTimestamp(blobData.GetOrDefault(STATE_END_TIMESTAMP_NAME, _stateEndTimestampTimer.GetTimestamp()));
		SetCooldownEndTimestamp(blobData.GetOrDefault(COOLDOWN_END_TIMESTAMP_NAME, _cooldownEndTimestampTimer.GetTimestamp()));
		SetHireEndTimestamp(blobData.GetOrDefault(HIRE_END_TIMESTAMP_NAME, _hireEndTimestampTimer.GetTimestamp()));
	}
}
