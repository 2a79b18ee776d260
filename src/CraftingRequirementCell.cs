/*
 * One requirement row: icon, name and a "have/required" label, placed on the good or bad label
 * object depending on whether the player's count covers the requirement. Setup reads the player's
 * count, subscribes to resource notifications and forwards presses to the dialog. Update counts
 * the displayed requirement from its previous value to the new one.
 */
using System;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class CraftingRequirementCell : MonoBehaviour
{
	string _itemId;

	public UISprite Icon;
	public UILabel NameLabel;
	public GameObject GoodAmountLabel;
	public GameObject BadAmountLabel;
	
	int _required;
	int _amount;
	int _displayedRequired;
		
	public int Amount
	{
		get { return _amount; }
		set { _amount = value; UpdateLabels(); }
	}

	DateTime nextTick = SVDateTime.Now;

	// step toward requirement count from last requirement count
	void Update()
	{
		// Every 75 ms it moves 20% of the gap, rounded away from zero and at least 1. For example,
		// 10 to 20 goes 12, 14, 16, 17, 18, 19, 20; starting from 0 it jumps straight to the
		// target.
		if (_displayedRequired != _required)
		{
			DateTime now = SVDateTime.Now;
			if (now >= nextTick)
			{
				int deltaAmount = _required - _displayedRequired;
				float bump = deltaAmount * 0.2f;
				int advanceAmount = (int)(deltaAmount > 0 ? Mathf.Ceil(bump) : Mathf.Floor(bump));
				if (deltaAmount == _required)
				{
					advanceAmount = deltaAmount;
				}
				else if (advanceAmount == 0)
				{
					advanceAmount = deltaAmount > 0 ? 1 : -1;
				}

				_displayedRequired += advanceAmount;
				
				TimeSpan time = new TimeSpan(0, 0, 0, 0, 75);
				nextTick = now + time;
				
				UpdateLabels();
			}
		}
	}

	void UpdateLabels()
	{
		// The good or bad choice compares against the real _required, while the text shows the
		// animated _displayedRequired.
		string goodLabel = LocaleFormatter.formatNumber(Amount, "number") + "/" + LocaleFormatter.formatNumber(_displayedRequired, "number");

		if (GoodAmountLabel != null)
		{
			UILabel l = GoodAmountLabel.GetComponent<UILabel>();
			l.text = Amount < _required ? string.Empty : goodLabel;
		}
		if (BadAmountLabel != null)
		{
			UILabel l = BadAmountLabel.GetComponent<UILabel>();
			l.text = Amount >= _required ? string.Empty : goodLabel;
		}
	}
	
	private void ResourceChangedCallback(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		if (inventoryName != null && inventoryName != "currency")
		{
			return;
		}
		
		if (this._itemId != itemName)
		{
			return;
		}
		
		this.Amount = amount;
	}


	/// <summary>
	/// Hides the icon by moving it to x 10000 rather than deactivating it.
	/// </summary>
	public void Show(bool visible)
	{
		Icon.transform.localPosition = new Vector3(visible ? 0 : 10000f, Icon.transform.localPosition.y, Icon.transform.localPosition.z);
	}

	public void Setup(ProtoInventoryItem item, int amountNeeded, int lastAmountNeeded, MonoBehaviour dialog)
	{
		ItemManager im = ItemManager.Instance;
		if (im == null)
		{
			return;
		}

		TormeVexNotifications.ResourceChanged += ResourceChangedCallback;
		
		this._itemId = item.id;
		this._required = amountNeeded;
		// Starting the display at the previous requirement lets Update animate the change.
		this._displayedRequired = lastAmountNeeded;

		UIHelper.SetIcon(item.Icon, Icon);

		if (NameLabel != null)
		{
			NameLabel.text = ProtoExtensions.GetItemName(item);
		}

		double playerAmount = 0;
		SVPlayer player = SVPlayer.Instance;
		if (player != null)
		{
			SVInventory currencyInventory = player.GetInventory("currency");
			if (currencyInventory != null)
			{
				playerAmount = currencyInventory.GetCount(item.id);
			}
		}
		this.Amount = (int)playerAmount;
		
		// Presses on this row are forwarded to the dialog's game object.
		UIForwardEvents forward = gameObject.AddComponent<UIForwardEvents>();
		forward.target = dialog.gameObject;
		forward.onPress = true;
	}
	
	void OnDestroy()
	{
		TormeVexNotifications.ResourceChanged -= ResourceChangedCallback;
	}



}
