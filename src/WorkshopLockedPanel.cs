/*
 * View model for a locked workshop panel. Initialize expects exactly two models: a ProtoWorkshop
 * and an unlock callback. The getters read the first entry of the workshop's gameboardUnlockCosts
 * to give the cost item and amount, and canPurchase compares that amount with the player's
 * currency count. OnUnlock runs the callback and closes the dialog.
 */
using UnityEngine;
using Legacy.Wellezo;

public class WorkshopLockedPanel : ViewModelBase
{
	private const int REQUIRED_ARGUMENT_COUNT = 2;

	private ProtoWorkshop _workshop;
	private WorkshopCollect.WorkshopUnlockedCallback _callback;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);

		// On a wrong count or type the fields stay null, so the getters return empty, 0 or false
		// and OnUnlock does nothing.
		if(models.Length != REQUIRED_ARGUMENT_COUNT || !(models[0] is ProtoWorkshop))
		{
			return;
		}

		_workshop = models[0] as ProtoWorkshop;
		// The as-cast yields null for any other second argument, which disables OnUnlock.
		_callback = models[1] as WorkshopCollect.WorkshopUnlockedCallback;
	}

	public void OnUnlock()
	{
		if(_callback != null)
		{
			_callback();
			SVUIManager.Instance.CloseDialog(gameObject, false);
		}
	}

	// First we assume there is only one unlock which takes event
	public string getUnlockItem
	{
		get
		{
			if(_workshop == null)
			{
				return string.Empty;
			}

			for (int i = 0; i < _workshop.gameboardUnlockCosts.Length; i++)
			{
				// Returns the key of the first cost entry, or empty when there are no costs.
				return _workshop.gameboardUnlockCosts[i].Key;
			}

			return string.Empty;
		}
	}

	public string getUnlockItemIcon
	{
		get
		{
			if(_workshop == null)
			{
				return string.Empty;
			}
			
			// Unlike getUnlockItem, this walks the entries until one has a non-empty key that
			// resolves to an inventory item.
			for (int i = 0; i < _workshop.gameboardUnlockCosts.Length; i++)
			{
				string id = _workshop.gameboardUnlockCosts[i].Key;
				if (!string.IsNullOrEmpty(id))
				{
					var iteminfo = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(id);
					if (iteminfo != null)
					{
						return iteminfo.icon;
					}
				}
			}

			return string.Empty;
		}
	}

	public int getUnlockAmount
	{
		get
		{
			if(_workshop == null)
			{
				return 0;
			}

			for (int i = 0; i < _workshop.gameboardUnlockCosts.Length; i++)
			{
				return _workshop.gameboardUnlockCosts[i].Value;
			}

			return 0;
		}
	}

	public bool canPurchase
	{
		get
		{
			if(_workshop == null)
			{
				return false;
			}

			int amount = getUnlockAmount;
			// With 30 of the cost item owned and an amount of 25, the result is true.
			return InventoryHelper.Currency.GetCount(getUnlockItem) >= amount;
		}
	}

	public string getHeroPrefabPath 
	{
		get 
		{ 
			if (_workshop != null)
			{
				ProtoHero hero = PelneVexDatabase.GetDataByTypeAndId<ProtoHero>(_workshop.gameboardUnlockHeroId);
				if ( hero != null)
				{
					return hero.visualHeadUI;
				}
			}

			return string.Empty; 
		}
	}

	public string getWorkshopName
	{
		get
		{
			if(_workshop == null)
			{
				return string.Empty;
			}
			return _workshop.GetItemName();
		}
	}

	public string getWorkshopDescription
	{
		get
		{
			if(_workshop == null)
			{
				return string.Empty;
			}
			// A workshop id of "forge" produces the key "forge_description_locked".
			string key = _workshop.id + "_description_locked";
			return _workshop.GetHintTextForCustomKey(key);
		}
	}
}
