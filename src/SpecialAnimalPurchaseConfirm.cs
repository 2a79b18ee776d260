/*
 * Confirms the purchase of one special item whose ProtoMill data is looked up by proto id. Setup
 * stores the result callback, runs Initialize and closes the market dialog. OnTapBuy charges the
 * purchase costs and grants the item, and OnDialogClosing hands _confirm to the callback when the
 * dialog closes. The get properties expose the item data and return empty values while no data is
 * loaded; Start disperses the HUD and OnDestroy resets it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using StreamingScrollPanelListExtension;

[RequireComponent(typeof(SVDialog))]
public class SpecialAnimalPurchaseConfirm : ViewModelBase {
	private ProtoMill		millData;
	private Action<bool>	_callback;
	private bool			_confirm;

	void Start()
	{
		// Paired with the reset raised in OnDestroy.
		HUDTween.RaiseTween(HUDTweenType.disperse, null, 0.5f);
	}

	public void Setup(Market market, ViewModelBase parent, string protoId, Action<bool> callback = null)
	{
		_callback = callback;
		Initialize(parent, protoId);
		SVUIManager.Instance.CloseDialog(market.gameObject);
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);

		// Only a single string model is used; anything else leaves millData as it was.
		if(models.Length != 1 || !(models[0] is string))
			return;
			
		millData = PelneVexDatabase.GetDataByTypeAndId<ProtoMill>(models[0] as string);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		HUDTween.RaiseReset(HUDTweenType.disperse, null, 0.5f);
	}

	private void OnTapBuy()
	{
		// Set before the checks; only a failed cost check clears it, so the callback sees false in
		// that case.
		_confirm			= true;
		string specialItem	= millData.id;
		var currency		= SVPlayer.Instance.GetInventory("currency");
		
		if (InventoryHelper.CheckItems(millData.purchaseCosts, currency)) 
		{
			// Both failure paths report the shortfall from GetRemainingItemsCost as needed premium
			// currency.
			if (currency.DeductInventory(millData.purchaseCosts, "MarketBuySpecialsAnimal-" + specialItem))
			{
				InventoryHelper.GrantedMarketItems.Add(specialItem, 1, "SpecialAnimal.PurchaseConfirm");
				// Stores the evaluated expiry expression for this item, with 0 as the default.
				TuningManager.Instance.SetTuningTimestamp(millData.id, ProtoExpressionExtensions.EvaluateOrDefault(millData.expiringEndtimeExpression, 0));
				// Logs the first cost entry as a negative outflow.
				StatManager.Instance.TrackEconomy(-millData.purchaseCosts[0].Value, "key", "outflow", "market", "specialItem", specialItem, "paid");
				Market.OpenDialog(specialItem);
			}
			else
			{
				int missingAmount = InventoryHelper.GetRemainingItemsCost(millData.purchaseCosts, currency);
				TormeVexNotifications.RaiseNeedMorePremiumCurrency("market", millData.id, missingAmount);
			}
		} 
		else 
		{
			int missingAmount = InventoryHelper.GetRemainingItemsCost(millData.purchaseCosts, currency);
			TormeVexNotifications.RaiseNeedMorePremiumCurrency("market", millData.id, missingAmount);
			_confirm = false;
		}
		// The dialog closes and the sound plays whether or not the purchase went through.
		SVUIManager.Instance.CloseDialog(this.gameObject);

		SVSoundManager.Instance.PlaySoundEvent("sndCollectRare");
	}

	private void OnDialogClosing()
	{
		if (_callback != null)
			_callback(_confirm);
	}

	public string getId
	{
		get {
			
			if (millData == null)
				return "";
			
			return millData.id;
		}
	}
	
	public string getIcon
	{
		get {
			
			if (millData == null)
				return "";
			
			return millData.icon;
		}
	}

	public string getUIVisual
	{
		get {
			
			if (millData == null)
				return "";
			
			return millData.visualUI;
		}
	}

	public string getlAltUIVisual
	{
		get {
			
			if (millData == null)
				return "";
			
			return millData.altVisualUI;
		}
	}

	public string getName
	{
		get {
			
			if (millData == null)
				return "";
			
			return millData.GetItemName();
		}
	}

	public string getDescriptionLocKey
	{
		get {
			
			if (millData == null)
				return "";
			
			return millData.GetItemDescriptionKey();
		}
	}
	
	/// <summary>
	/// Returns null when there is no data or no recipe list; recipe items missing from the database
	/// are skipped, so the array can be shorter than the list.
	/// </summary>
	public string[] getRecipeIcons
	{
		get {
			
			List<string> recipeIconList = new List<string>(0);

			if (millData == null)
				return null;
			
			if (millData.recipeList != null)
			{
				foreach (var recipe in millData.recipeList)
				{
					ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(recipe.lootItem);
					if (item != null)
						recipeIconList.Add(item.icon);
				}

				return recipeIconList.ToArray();
			}

			return null;
		}
	}
	
	/// <summary>
	/// The value of the first cost entry, or 0 when there is no data or no cost.
	/// </summary>
	public int getCost
	{
		get
		{
			if (millData == null || millData.purchaseCosts == null || millData.purchaseCosts.Length == 0)
				return 0;
			return millData.purchaseCosts[0].Value;
		}
	}
}
