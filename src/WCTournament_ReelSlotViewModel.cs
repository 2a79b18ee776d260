/*
 * One slot of a tournament reward reel. Initialize needs an IViewableReward with a proto item and
 * a WCTournament_ReelViewModel parent, and marks the slot active only when no second model is
 * passed. Start subscribes to the reel's static spin events. When a spin completes, the active
 * slot takes the reel's active reward and every slot pushes its properties. For a boost reward,
 * the slot resolves the boosted item, which then supplies the name, token and hint.
 */
using UnityEngine;


public class WCTournament_ReelSlotViewModel : ViewModelBase
{
	private IViewableReward _rewardItem;
	private bool _isActive;
	private ProtoData _buffedItem;
	private WCTournament_ReelViewModel _reelView;

	public string[] SpecialItemIds;
	
	public WCTournament_ReelSlotViewModel() : base()
	{
	}

	private BoostReward _boostReward
	{
		get { return _rewardItem as BoostReward; }
	}

	private ItemReward _itemReward
	{
		get { return _rewardItem as ItemReward; }
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		if (models.Length < 1 || !(models[0] is IViewableReward))
			return;
		
		_reelView = parent as WCTournament_ReelViewModel;
		if (_reelView == null)
			return;
		
		_rewardItem = models[0] as IViewableReward;
		if (_rewardItem.ProtoItem == null)
			return;
		
		// Any second model, whatever its value, makes this a passive slot that keeps its reward
		// across spins.
		if (models.Length < 2)
		{
			_isActive = true;
		}
		else
		{
			_isActive = false;
		}

		if (IsBoost)
		{
			// Finds the boosted item from the boost reward with the _points_boost suffix; when
			// none is found, IsItemBoost stays false.
			_buffedItem = _boostReward.GetBoostedItemWithConventionDelimiter("_points_boost");
		}
		
		base.Initialize(parent, models);	
		NotifyAllPropertiesChanged();
	}

	public void Start()
	{
		WCTournament_ReelViewModel.OnSpinStart += WCTournament_ReelViewModel_OnSpinStart;
		WCTournament_ReelViewModel.OnSpinComplete += WCTournament_ReelViewModel_OnSpinComplete;		
	}

	private void WCTournament_ReelViewModel_OnSpinStart()
	{
	}

	private void WCTournament_ReelViewModel_OnSpinComplete()
	{
		if (_isActive)
		{
			_rewardItem = _reelView.GetActiveReward;
			// Cleared first so that a boost from the previous reward doesn't carry over to a
			// non-boost result.
			_buffedItem = null;

			if (IsBoost)
			{
				_buffedItem = _boostReward.GetBoostedItemWithConventionDelimiter("_points_boost");
			}
		}
		NotifyAllPropertiesChanged();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		WCTournament_ReelViewModel.OnSpinStart -= WCTournament_ReelViewModel_OnSpinStart;
		WCTournament_ReelViewModel.OnSpinComplete -= WCTournament_ReelViewModel_OnSpinComplete;		
	}

	public string GetIconName { get { return _rewardItem != null ? _rewardItem.ProtoItem.icon : null; } }

	public string GetLocalizedItemName 
	{
		get 
		{ 
			if (_buffedItem != null)
			{
				return _buffedItem.GetItemName();
			}
			return (_rewardItem.ProtoItem as ProtoData).GetItemName(); 
		}
	}

	public Legacy.Wellezo.Dravalin.ZLocalization.ILocalizerToken GetItemNameToken
	{
		get 
		{ 			
			if (_buffedItem != null)
			{
				return _buffedItem.GetItemNameToken();
			}

			return (_rewardItem.ProtoItem as ProtoData).GetItemNameToken();
		}
	}

	public string GetLocalizedHintText 
	{
		get 
		{ 
			if (_buffedItem != null)
			{
				return _buffedItem.GetItemDescription();
			}
			return (_rewardItem.ProtoItem as ProtoData).GetItemDescription(); 
		}
	} 

	public bool CanShowSelection
	{
		get
		{
			WCTournament_ReelViewModel reelViewModel = (_parent as WCTournament_ReelViewModel);
			// Selection shows only after at least one spin and while the reel isn't animating;
			// tooltips need only the latter.
			return reelViewModel != null && !reelViewModel.IsAnimating && reelViewModel.HasBeenSpun;
		}
	}

	public bool CanShowTooltip
	{
		get
		{
			WCTournament_ReelViewModel reelViewModel = (_parent as WCTournament_ReelViewModel);
			return (reelViewModel != null && !reelViewModel.IsAnimating);
		}
	} 

	public bool IsActiveReward { get { return _isActive; } }


	public bool IsBoost { get { return _boostReward != null; } }
	public bool IsItemBoost { get { return _buffedItem != null; } }
	public bool IsWorkshopBoost { get { return _buffedItem != null && _buffedItem is ProtoWorkshop; } }

	public bool IsSpecial
	{
		get
		{
			if (_rewardItem != null)
			{
				// Compares the reward's ItemId with each entry of the public SpecialItemIds array.
				for (int i = 0; i < SpecialItemIds.Length; i++)
				{
					if (SpecialItemIds[i] == _rewardItem.ItemId)
					{
						return true;
					}
				}
			}

			return false;
		}
	}

	public string GetItemId { get { return _rewardItem != null ? _rewardItem.ItemId : null; }	}
	public int GetMultiplier
	{ get
		{
			if (IsBoost)
			{
				// Non-boost rewards report 0.
				return _boostReward.GetBoostMultiplier();
			}
			return 0;
		} 
	}
}
