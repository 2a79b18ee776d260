/*
 * A toast that shows an item's icon, requirement text and buy price. It dismisses itself a fixed
 * time after Awake. Setup compares the player's count with the requirement. Text and the buy
 * button appear only when the player is short and the item has a hard-cash price. Pressing buy
 * runs the stored callback and then dismisses the toast.
 */
using UnityEngine;
using System;

/// <summary>
/// Toast to show when the user has currently selected an item (deco, start selling, or resource) and a potential "requirements"
/// </summary>
[RequireComponent(typeof(SVToaster))]
public class RequirementsToaster : MonoBehaviour 
{
	public float dismissTimeout = 1.5f;

	private SVToaster _toaster = null;
	
	public Action callback;
	
	public UILabel buyButtonLabel;
	public UILabel requirementLabel;
	public UIButton buyButton;
	public UISprite icon;
	
	void Awake()
	{
		_toaster = GetComponent<SVToaster>();		
		// The timeout is in seconds and the scheduler takes milliseconds, so the default 1.5
		// becomes 1500. The timer starts at Awake, not at Setup.
		SchedulerManager.Instance.Scheduler().OneTimeCallbackRelative((long)(dismissTimeout * 1000), OnDismissSecondsElapsed);
	}
	
	private void OnDismissSecondsElapsed()
	{
		_toaster.Dismiss();
	}
	
	public void Setup(string itemId, int requirement, string top, string right, Action callback)
	{
		ItemManager manager = ItemManager.Instance;
		ProtoInventoryItem item = manager.GetItem(itemId);
		
        SVInventory genericInventory = InventoryHelper.Currency;
        int itemCount = (genericInventory == null ? 0 : genericInventory.GetCount(item.id));
		
		bool playerSatisfied = itemCount >= requirement;
		bool cantBuy = item.hardCashPrice <= 0;
        
		requirementLabel.text = playerSatisfied || cantBuy? string.Empty: top;
		// Prices only the shortfall. For example, requirement 5 with 2 held prices 3 items.
		buyButtonLabel.text = manager.GetItemCost(itemId, requirement - itemCount).ToStringInvariant();
		buyButton.gameObject.SetActive(!playerSatisfied && !cantBuy);
		UIHelper.SetIcon(item.Icon, icon, true);
		
		this.callback = callback;
	}

	private void OnBuyButtonClick()
	{
		// The callback runs before the toast is dismissed.
		if (callback != null)
		{
			callback();
		}
		_toaster.Dismiss();
	}	
}
