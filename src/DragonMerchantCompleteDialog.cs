/*
 * Handles the merchant reward dialog. Setup stores the rewards and callback, fills icon and label
 * slots by index from item data, and makes icon clicks and the collect button close the dialog.
 * When OnDialogClosing runs, rewards with an icon slot fly out as doobers from their icons, and
 * the rest are added straight to currency. Each reward is also recorded as economy inflow and
 * added to a flag total, and then the callback runs. The back button closes the dialog the same
 * way.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;
using System;
using System.Collections.Generic;
using UnityEngine;

public class DragonMerchantCompleteDialog : MonoBehaviour, IHardwareBackButtonHandler
{
	public AnimationPlayer CharacterAnimation;

	public SVButtonCallDelegate CollectButton;

	public UISprite[] RewardIcons;

	public UILabel[] RewardLabels;

	private List<KeyValuePair<string, int>> _rewards;

	private Action _callback;

	private void Start()
	{
	}

	public void Setup(List<KeyValuePair<string, int>> rewards, Action callback = null)
	{
		_rewards = rewards;
		_callback = callback;
		ItemManager instance = ItemManager.Instance;
		if (rewards != null)
		{
			for (int i = 0; i < rewards.Count; i++)
			{
				ProtoInventoryItem item = instance.GetItem(rewards[i].Key);
				if (i < RewardIcons.Length && RewardIcons[i] != null && item != null)
				{
					string icon = item.Icon;
					UIAtlas atlas = SVUIManager.Instance.GetAtlasForSpriteName(icon);
					// MakePixelPerfect resizes the sprite, so the scale captured here is put back
					// afterward to keep the slot's layout size.
					Vector3 localScale = RewardIcons[i].transform.localScale;
					// When no atlas holds the icon, the slot keeps its prefab sprite but still
					// gets the click handler.
					if (atlas != null)
					{
						RewardIcons[i].atlas = atlas;
						RewardIcons[i].spriteName = icon;
						RewardIcons[i].MakePixelPerfect();
						RewardIcons[i].transform.localScale = localScale;
					}
					UIEventListener.Get(RewardIcons[i].gameObject).onClick += RewardClickCallback;
					// The collect button is wired inside the loop, so it is set only when at least
					// one reward has an icon slot and a known item.
					CollectButton.OnActivateMethod = TapClickCallback;
				}
				if (i < RewardLabels.Length && RewardLabels[i] != null && item != null)
				{
					int value = rewards[i].Value;
					// item comes from the lookup above and is checked for null in the condition.
					RewardLabels[i].text = ZLoc.T2("Dialogs", "Wholesaler_Reward", "amount", value, "itemName", item.GetItemNameToken(value));
				}
			}
		}
	}

	private void OnDialogClosing()
	{
		// The callback runs even when there are no rewards, because DropDoober just returns in
		// that case.
		DropDoober();
		if (_callback != null)
		{
			_callback();
		}
	}

	private void TapClickCallback(SVButtonCallDelegate d)
	{
		SVUIManager.Instance.CloseDialog(base.gameObject);
	}

	private void RewardClickCallback(GameObject go)
	{
		SVUIManager.Instance.CloseDialog(base.gameObject);
	}

	private void DropDoober()
	{
		if (_rewards == null)
		{
			return;
		}
		HUD hud = SVUIManager.Instance.CurrentHud.GetComponent<HUD>();
		if (hud != null)
		{
			hud.SetDPExpanded(expand: true);
		}
		for (int i = 0; i < _rewards.Count; i++)
		{
			StatManager.Instance.TrackEconomy(_rewards[i].Value, _rewards[i].Key, "inflow", "merchant");
			// Rewards past the last icon slot get no doober and go straight into the currency
			// inventory.
			if (i < RewardIcons.Length)
			{
				GameObject dooberObject = SVUIManager.Instance.CreateDooberForResource(_rewards[i].Key, _rewards[i].Value, RewardIcons[i].transform.position);
				if (dooberObject != null)
				{
					SVDoober doober = dooberObject.GetComponent<SVDoober>();
					if (doober != null)
					{
						doober.transform.position = RewardIcons[i].transform.position;
						doober.customSize = RewardIcons[i].transform.localScale.x;
						doober.PauseTime = 1f;
						doober.DisperseOnMap = false;
						doober.TextColor = new Color(0f, 0f, 0f);
					}
				}
			}
			else
			{
				InventoryHelper.Currency.Add(_rewards[i].Key, _rewards[i].Value, "heli grant", silent: false);
			}
			// The flag key is the prefix plus the item id, so each item accumulates its own total
			// across dialogs.
			InventoryHelper.Flags.Add("totalDragonMerchantRewards" + _rewards[i].Key, _rewards[i].Value, "Achievements", false, "Flag", true);
		}
	}

	public void OnHardwareBackButtonPressed(ref BackButtonFlags flags)
	{
		// Both flags are cleared so the engine does not act on the back press itself, and the
		// dialog is closed here instead.
		flags.BackButtonEnabled = false;
		flags.CloseDialogInEngine = false;
		SVUIManager.Instance.CloseDialog(base.gameObject);
	}
}
