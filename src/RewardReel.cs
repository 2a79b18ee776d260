/*
 * Runs one reward reel through three states: Unpurchased; Unspun, after a spin is paid for or
 * granted free; and Active, after a spin has granted rewards. TrySpin pays through PurchaseSpin,
 * which uses a held free-spin item before any currency. SpinInternal then removes the previous
 * spin's removable rewards, rolls the reel's loot table, grants what it can and records it in a
 * persisted history. Prices depend on the state, teaser ids are rolled and cached for display, and
 * the rewards, shown reward id, history and state are saved and restored as one blob.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class RewardReel
{
	enum ReelState
	{
		Unpurchased = 0,
		Unspun,
		Active,
	}

	private ProtoRewardReel _reelData;
	private ReelState _currentState;
	private IViewableReward _shownReward;
	private List<BaseReward> _lastGrantedRewards = new List<BaseReward>();
	private PersistedObjectHistory<BaseReward> _rewardHistory;
	private string[] _cachedTeaserIds;
	private const int kMaxTeaserRolls = 10;

	public RewardReel(ProtoRewardReel reelData)
	{
		_reelData 		= reelData;
		_rewardHistory 	= new PersistedObjectHistory<BaseReward>(GetRewardSaveData, GetRewardFromBlobData, kTimeToKeepRewardHistory);
	}

	public bool IsActive 
	{
		// An Unspun reel also counts as active while it still has a shown reward. The
		// current-reward getter and the save data both depend on this.
		get { return _currentState == ReelState.Active || (_currentState == ReelState.Unspun && _shownReward != null); }
	}

	public bool IsPurchased
	{
		get { return _currentState == ReelState.Unspun; }
	}

	/// <summary>
	/// Takes back each granted reward that implements IRemovableReward, then returns the reel to
	/// Unpurchased with no shown reward. Other rewards stay with the player.
	/// </summary>
	void ResetReward()
	{
		if(_lastGrantedRewards != null)
		{
			foreach(var reward in _lastGrantedRewards)
			{
				if((reward as IRemovableReward) != null)
				{
					(reward as IRemovableReward).Remove();
				}
			}

			_lastGrantedRewards.Clear();
		}

		_currentState 	= ReelState.Unpurchased;
		_shownReward	= null;
	}

	/// <summary>
	/// Any waiting free-spin items are consumed before the reset.
	/// </summary>
	public void ExpireReel()
	{
		TryRedeemFreeSpin();
		ResetReward();
	}

	public bool HasFreeSpin()
	{
		if(InventoryHelper.Currency == null || _reelData == null)
		{
			return false;
		}

		return InventoryHelper.Currency.GetCount(_reelData.freeSpinItem) > 0;
	}

	public bool IsItemFreeSpin(string id)
	{
		return id == _reelData.freeSpinItem;
	}

	public void RedeemFreeSpin()
	{
        // Removes the whole held count of the free-spin item, not just one.
        InventoryHelper.Currency.Remove(_reelData.freeSpinItem, InventoryHelper.Currency.GetCount(_reelData.freeSpinItem), "Redeem free spin", null);
	}

	public bool TryRedeemFreeSpin()
	{
		if(HasFreeSpin())
		{
			RedeemFreeSpin();
			return true;
		}

		return false;
	}

	/// <summary>
	/// Marks a spin as already paid for, so the next purchase skips payment.
	/// </summary>
	public void GrantFreeSpin(string reason)
	{
		_currentState = ReelState.Unspun;
	}

	public void PurchaseSpin(Action<bool> callback)
	{
		if(_currentState == ReelState.Unspun)
		{
			callback(true);
			return;
		}

		PurchaseSpin(GetSpinPurchaseCurrencyId(), GetSpinPurchasePrice(), callback);
	}

	public void PurchaseSpin(string item, int cost, Action<bool> callback = null)
	{
		if(callback == null)
		{
			callback = delegate(bool success) { };
		}

		// A held free-spin item is used before any currency, whatever item and cost were passed
		// in.
		if(TryRedeemFreeSpin())
		{
			_currentState = ReelState.Unspun;
			callback(true);
			return;
		}

		// Have to verify spin cost is ok now, cost may have been overriden
		if (InventoryHelper.Currency.GetCount(item) < cost)
		{
			if (item == GameProtoDatabase.GetHardCostCurrencyName())
			{
				TormeVexNotifications.RaiseNeedMorePremiumCurrency("RewardReel", "BuySpin", cost);
				callback(false);
			}
			else if (item == GameProtoDatabase.GetSoftCostCurrencyName())
			{
				TormeVexNotifications.RaiseNeedMoreSoftCurrency("RewardReel", "BuySpin", cost);
				callback(false);
			}
			else
			{
				// Only the hard and soft currency names are handled. Any other item the player is
				// short of throws here.
				throw new NotImplementedException("Reel does not support non hard/soft currency");
			}
			return;
		}

		// The state becomes Unspun and the currency is removed only when the deduction is
		// confirmed. Declining reports false and changes nothing.
		InventoryHelper.ConfirmCurrencyDeduction(item, cost, InventoryHelper.Currency, "reel_spin", delegate
		{
			_currentState = ReelState.Unspun;
			InventoryHelper.Currency.Remove(item, cost, "reel_spin");
			callback(true);
		}, delegate
		{
			callback(false);
		});
	}

	public void TrySpin(Action<bool> callback)
	{
		PurchaseSpin(delegate(bool success) {
			if(success)
				success = SpinInternal();

			if(callback != null)
			{
				callback(success);
			}
		});
	}

	bool SpinInternal()
	{
		// Resetting first means a respin replaces the previous spin's rewards, removing those it
		// can. The state also stays Unpurchased if the roll below fails.
		ResetReward();

		List<BaseReward> rolledRewards = LootTableManager.Instance.RollRewards(_reelData.lootTableId);

		Dictionary<string, int> potentialRewards = LootTableManager.Instance.GetPotentialRewards(new LootArgs(_reelData.lootTableId));

		// The shown reward is the last rolled reward whose id is among the table's potential
		// rewards. If none match, the spin reports false with nothing granted.
		foreach(var i in rolledRewards)
		{
			if(potentialRewards.ContainsKey(i.ItemId))
			{
				_shownReward = i;
			}
		}
		
		if(_shownReward == null)
		{
			return false;
		}


		// Only rewards whose Grant returns true are kept and logged in the history. A failed grant
		// is therefore neither removed on reset nor saved.
		foreach (BaseReward reward in rolledRewards)
		{
			IGrantableReward grantableReward = reward as IGrantableReward;
			if (grantableReward != null)
			{
				if (grantableReward.Grant())
				{
					_lastGrantedRewards.Add(reward);
					_rewardHistory.LogObjectForNow(reward);
				}
			}
		}
		
		if(_lastGrantedRewards.Count == 0)
		{
			return false;
		}
		
		_currentState = ReelState.Active;
		SVGameManager.RequestSaveUserBlob();
		return true;
	}

	public IViewableReward GetCurrentViewableRewardData()
	{
		if(_shownReward == null || !IsActive)
			return null;

		return _shownReward;
	}

	public IViewableReward GetFakeViewableRewardData()
	{
		return BaseReward.CreateRewardFromProtoId(_reelData.firstTeaserItemId);
	}

	public List<BaseReward> GetAllGrantedRewards()
	{
		return _lastGrantedRewards;
	}

	public string[] GetTeaserRewardIds(bool recalculateCache = false)
	{
		// The cache is rebuilt on request or when it is empty, so a roll that found no ids is
		// tried again on the next call.
		if(recalculateCache || _cachedTeaserIds == null || _cachedTeaserIds.Length == 0)
		{
			HashSet<string> set = new HashSet<string>();
			// Rolls the teaser table up to 10 times, stopping early once minTeaserCount distinct
			// ids are collected.
			for(int tries=0; set.Count < _reelData.minTeaserCount && tries<kMaxTeaserRolls; tries++)
			{
				Dictionary<string, int> rolled = LootTableManager.Instance.RollDoobers(_reelData.teaserLootTableId);
				foreach (string itemId in rolled.Keys) {
					set.Add(itemId);
				}
			}

			List<string> ids = new List<string>((IEnumerable<string>)set);

			// If we still don't have enough, duplicate the entire list until we have enough
			if(ids.Count < _reelData.minTeaserCount && ids.Count > 0)
			{
				// Repeats the whole distinct set until the minimum is reached. For example, a
				// minimum of 5 with two distinct ids gives six entries, each id three times.
				while(ids.Count < _reelData.minTeaserCount)
				{
					ids.AddRange(set);
				}
			}

			_cachedTeaserIds = ids.ToArray();
		}

		return _cachedTeaserIds;
	}

	public List<IViewableReward> GetCachedTeaserRewardObjects(bool recalculateCache = false)
	{
		if(_cachedTeaserIds == null || _cachedTeaserIds.Length == 0 || recalculateCache)
		{
			GetTeaserRewardIds(true);
		}

		List<IViewableReward> teasers = new List<IViewableReward>();
		for(int i=0; i<_cachedTeaserIds.Length; i++)
		{
			// Ids with no matching reward type are skipped, so the list can be shorter than the
			// cached ids.
			BaseReward reward = BaseReward.CreateRewardFromProtoId(_cachedTeaserIds[i]);
			if(reward != null)
			{
				teasers.Add(reward);
			}
		}

		return teasers;
	}

	public string GetSpinPurchaseCurrencyId()
	{
		// If it's unpurchased but there's a free spin waiting, return it a sthe first spinCurrency
		if(HasFreeSpin() && _currentState != ReelState.Unspun)
		{
			return _reelData.freeSpinItem;
		}

		// An Unspun reel is already paid for, so it gives no currency and a price of 0. A respin
		// of an Active reel uses the respin cost.
		switch(_currentState)
		{
		case ReelState.Unpurchased:
			return _reelData.spinCostItem;
		case ReelState.Unspun:
			return null;
		case ReelState.Active:
			return _reelData.respinCostItem;
		}

		return _reelData.spinCostItem;
	}

	public int GetSpinPurchasePrice()
	{
		// If it's unpurchased but there's a free spin waiting, return it a spinCurrency = 1
		if(HasFreeSpin() && _currentState != ReelState.Unspun)
		{
			return 1;
		}

		switch(_currentState)
		{
		case ReelState.Unpurchased:
			return _reelData.spinCostAmount;
		case ReelState.Unspun:
			return 0;
		case ReelState.Active:
			return _reelData.respinCostAmount;
		}

		return _reelData.spinCostAmount;
	}

	#region Persistence

	/// <summary>
	/// Changing any of these keys stops existing saves from restoring that field.
	/// </summary>
	const string kRewardSaveKey 			= "r";
	const string kRewardShownSaveKey		= "sr";
	const string kRewardHistorySaveKey 		= "k";
	const string kStateSaveKey 				= "s";
	const int 	 kTimeToKeepRewardHistory 	= 1512000;

	private BlobSaveDictionary GetRewardSaveData(BaseReward reward)
	{
		return reward.GetBlobDataToSave();
	}

	private BaseReward GetRewardFromBlobData(Dictionary<string, object> ht)
	{
		return BaseReward.CreateRewardFromSaveData(ht);
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		var blob = new BlobSaveDictionary();

		// Granted rewards and the shown id are written only while the reel is active and has
		// rewards. The history and the state are always written.
		if(IsActive && _lastGrantedRewards != null && _lastGrantedRewards.Count > 0)
		{
			var list = new BlobSaveList();
			foreach(var reward in _lastGrantedRewards)
			{
				list.Add(reward.GetBlobDataToSave());
			}
			blob.Add(kRewardSaveKey, list);
			blob.Add(kRewardShownSaveKey, _shownReward.ItemId);
		}

		blob.Add(kRewardHistorySaveKey, _rewardHistory.GetBlobSaveList());
		blob.Add(kStateSaveKey, (int)_currentState);

		return blob;
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		// Restored rewards are appended to the current list without being granted again. The shown
		// reward is the last one whose id matches the saved shown id.
		List<Dictionary<string, object>> restoredRewards = membersAndValues.GetList<Dictionary<string, object>>(kRewardSaveKey);
		if(restoredRewards != null)
		{
			string rewardShownId = membersAndValues.GetOrDefault(kRewardShownSaveKey, string.Empty);
			foreach(Dictionary<string,object> ht in restoredRewards)
			{
				BaseReward restored = BaseReward.CreateRewardFromSaveData(ht);
				if(restored != null)
				{
					_lastGrantedRewards.Add(restored);
					if(restored.ItemId == rewardShownId)
					{
						_shownReward = restored;
					}
				}
			}
		}

		// A missing state key gives 0, which is Unpurchased.
		_currentState = (ReelState)membersAndValues.GetOrDefault(kStateSaveKey, 0);

		List<Dictionary<string, object>> history = membersAndValues.GetList<Dictionary<string, object>>(kRewardHistorySaveKey);
		if(history != null)
		{
			_rewardHistory.RestoreFromData(history);
		}
	}
	#endregion
}
