/*
 * Rolls a loot table, keeps at most five item/quantity pairs, and shows them in the group whose
 * slot count matches. The collect button, any filled reward icon and the hardware back button all
 * close the dialog. OnDialogClosing then spawns doobers, grants market-item rewards from the full
 * roll, sets the loot flag, checks market unlocks and finally runs the caller's callback. Setup
 * and Start both use currentRewardGroup, so Setup must choose it before closing.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class FiveMaxRewardsDialog : MonoBehaviour, IHardwareBackButtonHandler
{
	public SVButtonCallDelegate CollectButton;
	private List<BaseReward> rollRewards;
	public FiveMaxRewardsGroup[] Groups;
	private FiveMaxRewardsGroup currentRewardGroup;
	private List<KeyValuePair<string, int>> _rewards;
	private Action _callback;
	private string _lootFlag;
	private string _lootTableId;

	public List<KeyValuePair<string, int>> Rewards
	{
		get { return _rewards; }
	}

	/// <summary>
	/// Hides every group and then re-enables the one Setup chose. A Setup call made before Start
	/// therefore still leaves only that group visible.
	/// </summary>
	void Start()
	{

		foreach (FiveMaxRewardsGroup group in Groups)
		{
			group.gameObject.SetActive(false);
		}
		if (currentRewardGroup != null)
		{
			currentRewardGroup.gameObject.SetActive(true);
		}
	}

	public void Setup(string lootTableId, string lootFlag, Action callback = null)
	{
		_rewards = new List<KeyValuePair<string, int>>();
		rollRewards = LootTableManager.Instance.RollRewards (lootTableId);

		foreach( BaseReward reward in rollRewards)
		{
			_rewards.Add(new KeyValuePair<string, int>(reward.ItemId,reward.Quantity));
		}

		// For example, seven rolled rewards keep the first five pairs, while rollRewards still
		// holds all seven for the grants in DropDoober.
		if (_rewards.Count > 5)
		{
			_rewards = _rewards.GetRange (0, 5);
		}

		_lootTableId = lootTableId;
		_lootFlag = lootFlag;
		_callback = callback;
		CollectButton.OnActivateMethod = this.TapClickCallback;

		if (_rewards != null)
		{
			// With more rewards than groups, Setup returns with no group chosen, after the
			// callback and collect button are already wired.
			if (_rewards.Count > Groups.Length)
			{
				return;
			}

			// Groups are indexed by reward count minus one. Three rewards pick Groups[2], and its
			// slots 0 to 2 are filled in order.
			currentRewardGroup = _rewards.Count > 0 && _rewards.Count <= Groups.Length ? Groups[_rewards.Count - 1] : null;

			if (currentRewardGroup != null)
			{
				currentRewardGroup.gameObject.SetActive (true);

				for (int i = 0; i < _rewards.Count; i++)
				{
					ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_rewards[i].Key);
					IProtoMarketItem marketItem = null;
					// An id that is not an inventory item is looked up as a market item. If
					// neither exists, the slot keeps its sprite and label and gets no click
					// handler.
					if(item == null)
					{
						marketItem = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(_rewards[i].Key);
					}
					
					if (currentRewardGroup.RewardIcons[i] != null)
					{
						if( item != null || marketItem != null)
						{
							var icon = item != null ? item.Icon : marketItem.marketIcon;
							var atlas = SVUIManager.Instance.GetAtlasForSpriteName(icon);
							// The transform scale read before MakePixelPerfect is written back
							// after it, keeping the slot's authored scale.
							var origScale = currentRewardGroup.RewardIcons[i].transform.localScale;

							if (atlas != null)
							{
								currentRewardGroup.RewardIcons[i].atlas = atlas;
								currentRewardGroup.RewardIcons[i].spriteName = icon;
								currentRewardGroup.RewardIcons[i].MakePixelPerfect();
								currentRewardGroup.RewardIcons[i].transform.localScale = origScale;
							}

							UIEventListener.Get(currentRewardGroup.RewardIcons[i].gameObject).onClick += RewardClickCallback;
							CollectButton.OnActivateMethod = this.TapClickCallback;

							if (currentRewardGroup.RewardLabels[i] != null)
							{
								var amount = _rewards[i].Value;
								ILocalizerToken itemNameToken = null;
								if (item != null)
								{
									itemNameToken = item.GetItemNameToken (amount);
								}
								else if (marketItem is ProtoDecoration)
								{
									var decorItem = marketItem as ProtoDecoration;
									itemNameToken = decorItem.GetItemNameToken (amount);
								}
								// The label is left empty when there is no name token, for example
								// for a market item that is not a ProtoDecoration.
								currentRewardGroup.RewardLabels[i].text = itemNameToken == null ? string.Empty : ZLoc.T2("Dialogs", "Wholesaler_Reward", new object[] { "amount", amount, "itemName", itemNameToken });
							}
						}						
					}
				}
			}
		}
	}

	/// <summary>
	/// Rewards are dropped and granted and the flag is set before market unlocks are checked; the
	/// caller's callback runs last.
	/// </summary>
	void OnDialogClosing()
	{
		DropDoober();
		//this may have unlocked a market, so pop the cat
		ItemManager.Instance.CheckForAndNotifyOfMarketUnlocks();

		if (_callback != null)
			_callback();
	}
 
	void TapClickCallback(SVButtonCallDelegate d)
	{
		SVUIManager.Instance.CloseDialog (this.gameObject, false);
	}

	void RewardClickCallback(GameObject go)
	{
		SVUIManager.Instance.CloseDialog (this.gameObject, false);
	}

	/// <summary>
	/// Each shown reward is tracked as inflow and spawned as a doober at its icon's world position,
	/// sized by the icon's x scale. Its position comes from currentRewardGroup's icon at the same
	/// index.
	/// </summary>
	void DropDoober()
	{
		//if there are rewards
		if (_rewards != null)
		{
			//Make the resource panel expand
			var hud = SVUIManager.Instance.CurrentHud.GetComponent<HUD>();
			if (hud != null)
				hud.SetDPExpanded(true);

			//spit out doobers
			for (int i = 0; i < _rewards.Count; i++)
			{
				
				
				//track this inflow
				StatManager.Instance.TrackEconomy(_rewards[i].Value, _rewards[i].Key, "inflow", "rewards_dialog");

				var drop = SVUIManager.Instance.CreateDooberForResource(_rewards[i].Key, 
				                                                        _rewards[i].Value, 
				                                                        currentRewardGroup.RewardIcons[i].transform.position);

				if (drop != null)
				{
					SVDoober doober = drop.GetComponent<SVDoober>();

					if (doober != null)
					{
						//force spawn to this world location
						doober.transform.position = currentRewardGroup.RewardIcons[i].transform.position;

						doober.customSize = currentRewardGroup.RewardIcons[i].transform.localScale.x;
						doober.PauseTime = 1.0f;
						doober.DisperseOnMap = false;
						doober.TextColor = new Color(0.0f,0.0f,0.0f);
					}    
				}
			}
			
			// do any post-inflow reward action
			if (rollRewards != null)
			{
				// MarketItemReward entries from the full roll are granted here; a failed Grant
				// just moves on to the next reward.
				foreach(var reward in rollRewards)
				{
					var mItem = reward as MarketItemReward;
					if(mItem != null)
                    {
                        if (!mItem.Grant(false))
                            continue;
                    }
				}
			}

			// Adds 1 to the loot flag and raises a change notification carrying the same value.
			InventoryHelper.Flags.Add (_lootFlag, 1, "rewards_dialog", false, "Flag", true);
			TormeVexNotifications.RaiseFlagChanged (_lootFlag, 1);
		}
	}


	#region IHardwareBackButtonHandler implementation
	/// <summary>
	/// Closes this dialog itself and tells the caller to neither run its own back handling nor
	/// close the dialog in the engine.
	/// </summary>
	public void OnHardwareBackButtonPressed (ref BackButtonFlags flags)
	{
		flags.BackButtonEnabled = false;
		flags.CloseDialogInEngine = false;
		SVUIManager.Instance.CloseDialog (this.gameObject, false);
	}
	#endregion
}
