/*
 * Fills one helper card with a hero's lock state, name, 3D head, send button and a list of item
 * drops, and shows a tooltip while the card is pressed. Setup must run first: it stores the dialog
 * and hero, decides the lock, and builds the drop list that both the visible drop slots and the
 * tooltip read. The drop list is gathered from every ruin's loot table, using the table of the
 * ruin's highest mastery level, and is summed per item. Pressing the send button hands the hero id
 * back to the dialog.
 */
using UnityEngine;
using System.Collections.Generic;

using Legacy.Wellezo.Dravalin.ZLocalization;

public class HelpingHandDonateCell : MonoBehaviour
{
	public GameObject Lock;
	public UISprite Icon;
	public GameObject HeadVisual;
	public UILabel NameLabel;
	public UILabel LockLabel;
	public GameObject Active;
	public SpriteAndLabel[] ItemDrops;
	public GameObject SendButtonOn;
	public GameUIButton SendButton;
	public GameObject SendButtonOff;
	public GameObject TooltipPrefab;
    public GameObject TooltipParent;

    private ProtoHero _hero = null;
	private HelpingHandDialog _dialog;
	private bool _selected = false;
	private bool _locked = true;
	private SVTooltip _tooltip = null;
	private List<DropRate> _dropRates;

	public const string TOOLTIP_TITLE_KEY = "FarmHands_Tooltip_Title";
	public const string TOOLTIP_BODY_KEY = "FarmHands_Tooltip_Body";
	public const string TOOLTIP_LOCKED_KEY = "FarmHands_Tooltip_Locked";

	public void Setup(
		HelpingHandDialog dialog,
		ProtoHero heroData,
		bool isFunctional)
	{
		_dialog = dialog;
		_hero = heroData;

		// The eligibility expression defaults to true when it can't be evaluated, so the card
		// counts as unlocked in that case.
		_locked = !ProtoExpressionExtensions.EvaluateOrDefault(heroData.lendingEligibilityExpression, true);
		Lock.SetActive(_locked);

		// Lock state controls only whether the button reacts; isFunctional below chooses which
		// button visual is shown, independently of the lock.
		SendButton.isEnabled = !_locked;

		if (_locked && Icon != null)
		{
			// Half grey marks a locked hero; the head model gets the same tint below.
			Icon.color = new Color(0.5f, 0.5f, 0.5f, 1f);
		}

		if (LockLabel != null && HeroManager.Instance != null)
		{
			int unlockLevel = HeroManager.Instance.GetLevelUnlock(_hero.id);
			LockLabel.text = ZLoc.T2("Dialogs", "CastleKeepCard_LevelUnlock", new object[] {"level", unlockLevel});
			LockLabel.gameObject.SetActive(_locked);
		}

		if (NameLabel != null)
		{
			NameLabel.text = _hero.GetItemName();
			NameLabel.gameObject.SetActive(true);
		}

		GameObject headPrefab = SVAssetManager.Load<GameObject>(_hero.visualHeadUI);
		if (headPrefab != null && HeadVisual != null)
		{
			GameObject head = GameObject.Instantiate(headPrefab) as GameObject;
			// Setting the parent keeps the world pose, so the prefab's local position, rotation
			// and scale are copied afterwards to place the head relative to HeadVisual.
			head.transform.parent = HeadVisual.transform;
			head.transform.localPosition = headPrefab.transform.localPosition;
			head.transform.localRotation = headPrefab.transform.localRotation;
			head.transform.localScale = headPrefab.transform.localScale;
			if (_locked)
			{
				Clipped3DModel clipped = HeadVisual.GetComponentInChildren<Clipped3DModel>();
				if (clipped != null)
				{
					clipped.tint = new Color(0.5f, 0.5f, 0.5f, 1f);
				}
			}
		}

		SendButtonOn.SetActive(isFunctional);
		SendButtonOff.SetActive(!isFunctional);

		SetupItemDrops();
	}

	private void HandleHelpingHandSelected(string heroId)
	{
		if(!heroId.Equals(_hero.id))
		{
            _selected = false;
			if(Active != null)
			{
				Active.SetActive(false);
			}
		}
	}

	private void SetupItemDrops()
	{
		_dropRates = GetItemDrops(_hero.id);
		_dropRates.Sort(new DropRateComparer());
		SetupItemsList();
	}
	
	/// <summary>
	/// Fills the slots in sorted drop order and hides the rest. It stops at the first null slot or
	/// when slots run out, and skips drops with no item data without using a slot. For example,
	/// five drops with one unknown item and three slots show the first three known items.
	/// </summary>
	public void SetupItemsList()
	{
		int spriteIdx = 0;
		if (ItemDrops == null)
		{
			return;
		}
		if(_dropRates != null)
		{
			for (int i = 0; i < _dropRates.Count; i++)
			{
				DropRate drop = _dropRates[i];
				// Stopping at a null slot means the hiding loop below starts there and passes over
				// that null slot.
				if (spriteIdx >= ItemDrops.Length || ItemDrops[spriteIdx] == null)
				{
					break;
				}
				ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(drop.Item);
				if(item == null)
				{
					continue;
				}
				ItemDrops[spriteIdx].gameObject.SetActive(true);
				ItemDrops[spriteIdx].Setup(item.Icon, item.GetItemShortName());
				spriteIdx++;
			}
		}
		//Disable rest
		for (; spriteIdx < ItemDrops.Length; spriteIdx++)
		{
			if (ItemDrops[spriteIdx] != null)
			{
				ItemDrops[spriteIdx].gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Returns one entry per item this hero can drop, with each rate summed over all ruins whose
	/// loot table lists the hero.
	/// </summary>
	private List<DropRate> GetItemDrops(string helpingHandID)
	{
		List<DropRate> rates = new List<DropRate>();
		
		Dictionary<string, ProtoRuin> ruins = PelneVexDatabase.GetDataByType<ProtoRuin>(true);
		if(ruins != null)
		{
			foreach(var kvRuin in ruins)
			{
				if(kvRuin.Value == null)
				{
					continue;
				}
				string lootId = kvRuin.Value.lootTableId;
				// The ruin's own loot table is used unless a mastery level above zero exists; the
				// highest level wins, and on a tie the first one found is kept. For example,
				// levels 1, 3 and 2 pick the table of level 3.
				int mastery = 0;
				foreach(var masteryLevel in kvRuin.Value.masteryLevels)
				{
					if(masteryLevel != null
					   && masteryLevel.masteryLevel > mastery)
					{
						mastery = masteryLevel.masteryLevel;
						lootId = masteryLevel.lootTableId;
					}
				}
				ProtoLootTable table = string.IsNullOrEmpty(lootId) ? null : PelneVexDatabase.GetDataByTypeAndId<ProtoLootTable>(lootId);
				if(table != null)
				{
					foreach(var drop in table.heroDrops)
					{
						if(drop != null && drop.hero == helpingHandID)
						{
							float rate = drop.dropRate;
							DropRate itemDrop = new DropRate(drop.item, rate);
							// When IndexOf matches an entry already in the list, the rate is added
							// to it, so an item from two ruins at 0.1 and 0.2 ends at 0.3.
							int idx = rates.IndexOf(itemDrop);
							if(idx >= 0)
							{
								rates[idx].Rate += rate;
							}
							else
							{
								rates.Add(itemDrop);
							}
						}
					}
				}
			}
		}
		
		return rates;
	}
	
	/// <summary>
	/// Press shows the tooltip and release destroys it; nothing happens while the card is inactive
	/// in the hierarchy.
	/// </summary>
	public void OnPress(bool pressed)
	{
		if (base.gameObject.activeInHierarchy)
		{
			if (pressed)
			{
				showTooltip();
			}
			else{
				_tooltip.Destroy();
				_tooltip = null;
			}
		}
	}
	
	
	private void showTooltip()
	{
		string title = ZLoc.T2("Dialogs", TOOLTIP_TITLE_KEY, new object[] {"name", _hero.GetItemName()} );
		string description = string.Empty;
		if (_locked)
		{
			description = ZLoc.T2("Dialogs", 
			                     TOOLTIP_LOCKED_KEY,
			                     new object[] {
				"level", HeroManager.Instance.GetLevelUnlock(_hero.id)});
		}
		else
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			// Items are numbered from 1 with no gaps, so skipped items never leave a hole in the
			// item1, item2 keys the body text uses.
			int i = 1;
			foreach(DropRate drop in _dropRates)
			{
				ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(drop.Item);
				// An item with no proto data is skipped, as in the drop list.
				if(item == null)
				{
					continue;
				}
				parameters.Add("item" + i, item.GetItemNameToken());
				i += 1;
			}
			description = ZLoc.T("Dialogs", TOOLTIP_BODY_KEY, parameters);
		}
		_tooltip = TitledTooltip.AddTooltip(TooltipParent, TooltipPrefab, title, description);
	}
	
	public void OnSendClicked()
	{
		_dialog.SendFarmHand(_hero.id);
	}
}
