/*
 * View model for one crafting queue slot. Initialize expects a CraftingQueueSlotModel as the first
 * model and a CraftingDialog as the parent; if either check fails, both stay null, no boost
 * handlers are added, and most properties return empty defaults. The properties expose state,
 * costs, the reward icon and remaining time, and two of them carry ObserveFrequency.Second. Button
 * handlers forward to the dialog or the workshop, boost events re-notify isFrenzyBoosted, and the
 * grow and shrink animations play one clip forwards or backwards.
 */
using UnityEngine;

public class CraftingQueueSlotViewModel : ViewModelBase
{
	private const int REQUIRED_ARGUMENT_COUNT = 1;

	#region members
	protected CraftingQueueSlotModel _model;
	protected CraftingDialog _dialog;
	#endregion

	#region Prefab slots

	public SVTooltip TooltipPrefab;
	public GameObject TooltipContainer;

	public Animation AddSlotAnimation;
	public AnimationClip GrowSlotClip;

	#endregion
	
	private SVTooltip _tooltip;

	#region inheritance

	/// <summary>
	/// base.Initialize runs before the arguments are validated.
	/// </summary>
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent,models);

		if (models.Length < REQUIRED_ARGUMENT_COUNT || !(models[0] is CraftingQueueSlotModel))
		{
			return;
		}

		if (!(parent is CraftingDialog))
		{
			return;
		}
		
		this._model = models[0] as CraftingQueueSlotModel; 
		this._dialog = (CraftingDialog)parent;

		BoostManager.OnBoostActivated += BoostManager_OnBoostActivated;
		BoostManager.OnBoostExpired += BoostManager_OnBoostExpired;
	}
	
	/// <summary>
	/// Removing a handler that was never added to a C# event has no effect, so this also works when
	/// Initialize returned early.
	/// </summary>
	protected override void OnDestroy()
	{
		BoostManager.OnBoostActivated -= BoostManager_OnBoostActivated;
		BoostManager.OnBoostExpired -= BoostManager_OnBoostExpired;
	}
	
	#endregion

	#region ignore

	public CraftingQueueSlotModel.STATE state
	{
		get
		{
			return _model != null ? _model.state : CraftingQueueSlotModel.STATE.EMPTY;
		}
	}

	#endregion
	
	#region premium currency

	public string premiumCost
	{
		get 
		{
			if (_model == null)
			{
				return string.Empty;
			}
			
			return _model.premiumCost.ToString();
		}
	}

	/// <summary>
	/// An active frenzy boost replaces the workshop's cost; otherwise secondsLeft is truncated,
	/// e.g. 90.7 s becomes 90, and passed to the workshop's FastFinish, which must exist in that
	/// case.
	/// </summary>
	[Observe(ObserveFrequency.Second)]
	public string hardCurrencyRushCost
	{
		get
		{
			if (_model == null)
			{
				return string.Empty;
			}
			
			FastFinish fastfinish = _model.workshop.GetComponent<FastFinish>();
			if (isFrenzyBoosted)
			{
				return FastFinish.GetFrenzyBoostFastFinishCost().ToString();
			}
			return fastfinish.GetFastFinishCostWithOverride( (int) secondsLeft).ToString();
		}
	}
	
	public void OnHardCurrencyBuy()
	{
		if (_dialog == null)
		{
			SVDebugLog.SplunkLog("CraftingQueueSlotViewModel.OnHardCurrencyBuy _dialog=null");
			return;
		}
		_dialog.TryFastFinish();
	}

	/// <summary>
	/// Ignored while FTUE is active; after the attempt it re-notifies the four properties a social
	/// purchase can change.
	/// </summary>
	public void OnSocialCurrencyBuy()
	{
		if (_dialog == null)
		{
			SVDebugLog.SplunkLog("CraftingQueueSlotViewModel.OnSocialCurrencyBuy _dialog=null");
			return;
		}
		
		// check if in FTUE
		if (FTUEManager.IsFTUEActive())
		{
			return;
		}
		
		_dialog.TrySocialFastFinish();
		
		//Update stuff that can change w/ social booster purchase:
		NotifyPropertyChanged("showSocialPurchase");
		NotifyPropertyChanged("secondsLeft");
		NotifyPropertyChanged("socialCurrencyQuantity");
		NotifyPropertyChanged("hardCurrencyRushCost");
	}
	
	/// <summary>
	/// Acts only in PURCHASE state: it buys the upgrade directly when allowed, otherwise the dialog
	/// sets up the buy-out.
	/// </summary>
	public void OnPurchaseSlot()
	{
		if (_model == null)
		{
			SVDebugLog.SplunkLog("CraftingQueueSlotViewModel.OnPurchaseSlot model=null");
			return;
		}
		
		if (_model.workshop == null)
		{
			SVDebugLog.SplunkLog("CraftingQueueSlotViewModel.OnPurchaseSlot model.workshop=null");
			return;
		}
		
		if (state == CraftingQueueSlotModel.STATE.PURCHASE)
		{
			WorkshopCollect ws = _model.workshop;
			
			if (ws.CanPurchaseUpgrade)
			{
				ws.PurchaseUpgrade();
			}
			else
			{
				_dialog.ConfigureUpgradeBuyOut();
			}
		}
	}
	/// <summary>
	/// Empty when there is no model, no job, or the reward name matches no item.
	/// </summary>
	public string icon
	{
		get
		{
			if (_model == null || _model.job == null)
			{
				return string.Empty;
			}
			ProtoInventoryItem pit = ItemManager.Instance.GetItem(_model.job.RewardName);
			if (pit == null)
			{
				return string.Empty;
			}
			return pit.icon;
		}
	}
	#endregion

	[Observe(ObserveFrequency.Second)]
	public float secondsLeft
	{
		get
		{
			if (_model == null || _model.job == null)
			{
				return 0.0f;
			}
			// Time left until the job's completion timestamp; 0 when there is no job.
			return SVTime.SecondsUntil(_model.job.CompletesAtTime);
		}
	}

	public bool showSocialPurchase
	{
		get { return GameExpression.isElbowGreaseUnlocked(); }
	}
	#region tooltip
	/// <summary>
	/// _model.job must be non-null here; the text puts the item name and its description on
	/// separate lines.
	/// </summary>
	public void ShowTooltip()
	{
		ProtoInventoryItem itemData = ItemManager.Instance.GetItem(_model.job.RewardName);

		if (itemData != null && TooltipPrefab != null && TooltipContainer != null)
		{
			string description = itemData.GetItemName() + "\n" + ProtoExtensions.GetItemDescription(itemData);
			_tooltip = SVTooltip.AddTooltip(TooltipContainer, TooltipPrefab.gameObject, description);
		}
	}

	public void HideTooltip()
	{
		if (_tooltip != null)
		{
			_tooltip.Hide();
			_tooltip = null;
		}
	}
	#endregion

	#region animation
	/// <summary>
	/// Read-once: the getter clears the model's flag, so only the first read after a slot is added
	/// returns true.
	/// </summary>
	public bool wasJustAdded
	{
		get 
		{
			bool added = _model.wasJustAdded;
			_model.wasJustAdded = false;
			return added;
		}
	}

	/// <summary>
	/// False without a model, job or reward name; otherwise true if any active boost config targets
	/// the dialog workshop's proto id and uses the TIMER VFX type.
	/// </summary>
	public bool isFrenzyBoosted
	{
		get
		{
			if (Model == null || Model.job == null || Model.job.RewardName.IsNullOrEmpty())
			{
				//		    Can't verify if completion is rewarded with a frenzy item
				return false;
			}

			var boosts = DynamicBoostManager.Instance.GetAllActiveBoostConfigs();

			foreach (BoostConfig boostConfig in boosts)
			{
				if (boostConfig != null 
				    && DataHelpers.DoesTarget(boostConfig.Data, _dialog.Workshop.ProtoData.id)
				    && boostConfig.Data.vfxType == ProtoBoostConfig.VFX_TYPE.TIMER)
				{
					return true;
				}
			}

			return false;
		}
	}

	public CraftingQueueSlotModel Model { get { return _model; } }

	private void BoostManager_OnBoostExpired(Boost obj)
	{
		NotifyPropertyChanged("isFrenzyBoosted");
	}
	
	private void BoostManager_OnBoostActivated(Boost obj)
	{
		NotifyPropertyChanged("isFrenzyBoosted");
	}

	public void PlayAddSlotAnimation()
	{
		AddSlotAnimation.Play ();
		
	}

	/// <summary>
	/// Grow and shrink share GrowSlotClip: grow makes the speed positive and starts at time 0, and
	/// shrink makes it negative and starts at the clip's end to play it backwards. The sign and
	/// time change only when the direction flips.
	/// </summary>
	public void PlayGrowSlotAnimation()
	{
		Animation anim = GetComponent<Animation>();
		if(anim[GrowSlotClip.name].speed < 0)
		{
			anim[GrowSlotClip.name].speed = anim[GrowSlotClip.name].speed * -1;
			anim[GrowSlotClip.name].time = 0;
		}
		anim.Play( GrowSlotClip.name );
	}

	public void PlayShrinkSlotAnimation()
	{
		Animation anim = GetComponent<Animation>();
		if(anim[GrowSlotClip.name].speed > 0)
		{
			anim[GrowSlotClip.name].speed = anim[GrowSlotClip.name].speed * -1;
			anim[GrowSlotClip.name].time = GrowSlotClip.length;
		}
		anim.Play( GrowSlotClip.name );
	}
	#endregion
	public void OnTap()
	{
		_dialog.ShowQueueSlotTooltip(this);
	}
}
