/*
 * Shows a purchase confirmation for a boost and reports the player's choice. Setup stores the
 * callback and hands the boost id to Initialize, which looks up the ProtoBoost. The properties
 * expose its texts, icon, amount and first purchase cost, falling back to empty or zero when no
 * boost was found. OnTapBuy marks the purchase confirmed and closes the dialog, and
 * OnDialogClosing passes that flag to the callback, so any other way of closing reports false. The
 * HUD is dispersed in Start and reset in OnDestroy.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

[RequireComponent(typeof(SVDialog))]
public class MarketBoostPurchaseConfirm : ViewModelBase
{
	private ProtoBoost boost;
	System.Action<bool> _callback;
	bool _confirm = false;

	private void Start()
	{
		HUDTween.RaiseTween(HUDTweenType.disperse, null, 0.5f);
	}

	public void Setup(ViewModelBase parent, string boostId, System.Action<bool> callback)
	{
		_callback = callback;
		Initialize(parent, new object[] { boostId });
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);

		// Anything but a single string leaves boost null, so every property returns its fallback.
		if (models.Length != 1 || !(models[0] is string))
		{
			return;
		}

		boost = BoostManager.GetProtoBoostByID(models[0] as string);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		HUDTween.RaiseReset(HUDTweenType.disperse, null, 0.5f);
	}
	
	public string dialogTitle 
	{
		get 
		{ 
			string result = string.Empty;

			if(boost != null)
			{
				result = ZLoc.T2("Dialogs", "RatingBoost-PurchaseConfirm-title_" + boost.id);
			}

			return result;
		}
	}
	
	public string dialogSubTitle 
	{
		get 
		{ 
			string result = string.Empty;

			if(boost != null)
			{			
				string key = "RatingBoost-PurchaseConfirm-subtitle_" + boost.id;
				result = boost.GetLocalizedTempDurationText(key, "dhms");
			}

			return result;
		}
	}
	
	public string dialogBoostHeader
	{
		get
		{
			string result = string.Empty;

			if(boost != null)
			{
				result = ZLoc.T2("Dialogs", "RatingBoost-PurchaseConfirm-header_" + boost.id);
			}

			return result;
		}
	}
	
	public string dialogBoostDescription
	{
		get
		{
			string result = string.Empty;

			if(boost != null)
			{
				result = boost.GetItemDescription();
			}

			return result;
		}
	}
	
	public string boostIcon
	{
		get 
		{
			string result = string.Empty;

			if(boost != null)
			{
				result = boost.marketIcon;
			}

			return result;
		}
	}

	public int boostAmount
	{
		get 
		{
			int result = 0;

			if(boost != null)
			{
				result = boost.buildAmount;
			}
			
			return result;
		}
	}

	public int boostPremiumCost 
	{
		get
		{
			// Uses the first entry of purchaseCosts; 0 when the boost or its costs are missing.
			int premiumCostToBuy = (boost != null && boost.purchaseCosts != null && boost.purchaseCosts.Length > 0) ? boost.purchaseCosts[0].Value : 0;
			return premiumCostToBuy;
		}
	}
	
	private void OnTapBuy()
	{
		// Set before closing so the callback made while closing receives true.
		_confirm = true;
		SVUIManager.Instance.CloseDialog(this.gameObject, false);
		SVSoundManager.Instance.PlaySoundEvent("sndCollectRare");
	}
	
	void OnDialogClosing()
	{
		if(_callback != null)
		{
			_callback(_confirm);
		}
	}
}
