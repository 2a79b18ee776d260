/*
 * Shows the player's level, the progress within that level and markers for mid-level milestones on
 * the XP bar, and opens a dialog about the next level when clicked. Setting tweenedAmount stores
 * the XP total and looks up the current and next level records. It then refreshes the label and
 * slider, and rebuilds the notches only when the shown level changes. That setter also fills the
 * next-level record, max-level flags and remaining XP that OnClick reads, so OnClick reflects the
 * last value set.
 */
using UnityEngine;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class HudXpDisplay : SVHudResourceDisplay {

	public UILabel LevelLabel;
	public UISlider XpProgressBar;
	public float NotchWidth;
	public GameObject NotchContainer;
	public GameObject NotchPrefab;
	public float ToasterTimeout = 3f;

	/// <summary>
	/// Level the notches were last built for; it starts at 0, so the first assignment with any
	/// other level builds them.
	/// </summary>
	private int _lastLevel;
	private bool _atMax = false;
	/// <summary>
	/// True when the current level equals the max level; _atMax means the XP maps past it.
	/// </summary>
	private bool _almostMax = false;
	/// <summary>
	/// XP still needed to reach the next level, updated only when a next level record exists.
	/// </summary>
	private int _xpToNextLevel;
	private ProtoLevel _nextProtoLevel;
	private ProtoLevel _currentProtoLevel;
	public override int tweenedAmount
	{
		get 
		{
			return Amount;
		}
		set 
		{
			Amount = value;
			_currentProtoLevel = PelneVexDatabase.GetProtoLevelForXp(Amount);
			int maxLevel = SVLevelManager.GetMaxLevel();
			// Both flags come from comparing the XP-derived level with the max level: equal sets
			// _almostMax, greater sets _atMax.
			_almostMax= _currentProtoLevel.level == maxLevel;
			_atMax= _currentProtoLevel.level > maxLevel;
			if (!_atMax)
			{
				_nextProtoLevel = PelneVexDatabase.GetProtoLevelForLevel(_currentProtoLevel.level + 1);
			}
			else
			{ 
				_nextProtoLevel = null;
			}

			// Past max, the label is clamped to the max level.
			int currentLevel = _atMax ? maxLevel : _currentProtoLevel.level;
			
			if (LevelLabel != null)
				LevelLabel.text = WellezoConvert.ToStringInvariant(currentLevel);

            float xpPercentComplete = 1;
			if (!_atMax)
			{
				// Calculate how much xp and much xp remains.
                int xpPastLevelThreshold = Amount - _currentProtoLevel.xpRequirement;
				if (_nextProtoLevel != null)
				{
					int xpPastLastLevelThreshold = _nextProtoLevel.xpRequirement - _currentProtoLevel.xpRequirement;

					if (AmountLabel != null)
						AmountLabel.text = (xpPastLevelThreshold + "/" + xpPastLastLevelThreshold);

					xpPercentComplete = (float)xpPastLevelThreshold / (float)xpPastLastLevelThreshold;
					_xpToNextLevel = xpPastLastLevelThreshold - xpPastLevelThreshold;

				}
				else
				{
					if (AmountLabel != null)
						AmountLabel.text = string.Empty;
				}
			}
			else
			{
				if (AmountLabel != null)
					AmountLabel.text = string.Empty;
			}

			if (XpProgressBar != null)
				XpProgressBar.value = xpPercentComplete;

			// Notches depend only on the level, so XP changes inside a level skip the rebuild.
			if (_lastLevel != currentLevel)
			{
				if (NotchPrefab != null && NotchContainer != null)
				{
					// Wipe out the old notches
					foreach (Transform child in NotchContainer.transform)
					{
						if (child != null && child.gameObject != null)
							Destroy(child.gameObject);
					}

					// No need to display them if we are at max level.
					if (!_atMax && !_almostMax)
					{
						// This logic depends on the current level being how far we are between level requirements.  i.e. our actual 
						// amount could be 1000/600.  In this case, we are level 3, and how far we are through level 3, is 400/600
						int xpPerMidlevelThreshold = _currentProtoLevel.xpRequirement;
						// The upper bound is one below the next level's requirement, so a
						// milestone exactly at the next level gets no notch.
						int xpPerThresholdLast = _nextProtoLevel != null ? (_nextProtoLevel.xpRequirement -1) : (xpPerMidlevelThreshold);
	
						// Get all the midlevels
						Dictionary<string, ProtoCustomMidLevelDialog> midlevels = PelneVexDatabase.GetDataByType<ProtoCustomMidLevelDialog>();
						foreach (var kvp in midlevels)
						{
							ProtoCustomMidLevelDialog protoData = kvp.Value;
							if (xpPerMidlevelThreshold > protoData.xpRequirement)
								continue;
							if (protoData.xpRequirement > xpPerThresholdLast)
								continue;
		
							// Calculate the x position
							float pct = (float)(protoData.xpRequirement - xpPerMidlevelThreshold) / (float)(xpPerThresholdLast - xpPerMidlevelThreshold);
							float xPos = pct * NotchWidth;
		
							GameObject newNotch = Instantiate(NotchPrefab);
							newNotch.transform.parent = NotchContainer.transform;
							newNotch.transform.localScale = Vector3.one;
							newNotch.transform.localPosition = new Vector3(xPos, 0.0f, -1.0f);
						}
					}
				}
				
				// This makes sure we only rebuild the notches once per level
				_lastLevel = currentLevel;
			}
		}
	}

	private Transform _oldParent = null;

	void OnClick()
	{
		SVUIManager ui = SVUIManager.Instance;
		// Clicks are ignored while any dialog is open.
		if (ui.AnyOpenDialogs())
		{
			return;
		}

		StatManager.Instance.TrackCount(
				"hud_clicks",
				"progress_bar",
				"click_bar",
				"view",
				1);

		if (_nextProtoLevel != null && !_almostMax && !_atMax)
		{
			var protoRewardItems = new List<KeyValuePair<string, int>>(0);
			var midLevelRewardItems = new List<KeyValuePair<string, int>>(0);
			int xpForThisLevel = _xpToNextLevel;
			int xpForMidLevel = _xpToNextLevel;

			xpForThisLevel = _nextProtoLevel.xpRequirement;

			// Use _nextProtoLevel.level instead of currentLevel because we want to
			// show the items for the NEXT level, not this level.
			List<IProtoMarketItem> unlocks = PlayerManager.GetUnlockedMarketItemsToShowOnLevelUp(_nextProtoLevel.level);
			if (unlocks != null && unlocks.Count > 0)
			{
				foreach (IProtoMarketItem item in unlocks)
				{
					var icon = item.marketIcon;
					if (string.IsNullOrEmpty(icon))
					{
						continue;
					}			
					protoRewardItems.Add(new KeyValuePair<string, int>(icon, 0));
				}
			}

			// A mid-level milestone is used only if it falls no later than the next level's
			// requirement; otherwise it is cleared so the dialog shows plain XP.
			ProtoCustomMidLevelDialog midLevelProtoForNextLevel = MidLevelManager.FindNextProtoData(Amount);
			if (midLevelProtoForNextLevel != null && midLevelProtoForNextLevel.xpRequirement <= _nextProtoLevel.xpRequirement)
			{
				xpForMidLevel = midLevelProtoForNextLevel.xpRequirement;

                Dictionary<string, int> midLevelRewards = MidLevelManager.PeekRewards(midLevelProtoForNextLevel);
				ItemManager im = ItemManager.Instance;
				if (im != null && midLevelRewards != null && midLevelRewards.Count > 0)
				{
					foreach (KeyValuePair<string, int> reward in midLevelRewards)
					{
						ProtoInventoryItem item = im.GetItem(reward.Key);
						if (item != null)
						{
							var icon = item.Icon;
							if (string.IsNullOrEmpty(icon))
							{
								continue;
							}

							midLevelRewardItems.Add(new KeyValuePair<string, int>(icon, reward.Value));
						}
					}
				}
			}
			else
			{
				midLevelProtoForNextLevel = null;
			}

			// Both counts are the XP left from the current total; the dialog parameters hold them
			// as invariant strings along with the next level number.
			int xpUntilLevel = xpForThisLevel - Amount;
			int xpUntilMidLevel = xpForMidLevel - Amount;
			
			var paramsForDialog = new Dictionary<string, object>();
			paramsForDialog["level"] = WellezoConvert.ToStringInvariant(_nextProtoLevel.level);
			paramsForDialog["xp"] = WellezoConvert.ToStringInvariant(xpUntilLevel);
			paramsForDialog["midlevelxp"] = WellezoConvert.ToStringInvariant(xpUntilMidLevel);

			XPLevelUpInfoDialog nextLevelPanel = SVUIManager.Instance.OpenCustomDialog<XPLevelUpInfoDialog>();
			// If the dialog fails to open, the display is left untouched.
			if (nextLevelPanel == null)
			{
				return;
			}

			// The parent is saved so the exit callback can put the display back under it after the
			// dialog closes.
			_oldParent = gameObject.transform.parent;
			gameObject.SetActive(false);

			System.Action exitCallback = () =>
			{
				// Removes the UIPanel added below and restores the saved parent, undoing the lift
				// above the dialog.
				Destroy(gameObject.GetComponent<UIPanel>());

				gameObject.transform.parent = _oldParent;
				_oldParent = null;
			};

			// if there are items to show, show the mid level when there is one
			// (mid levels override the xp level up display in this case)
			if (protoRewardItems.Count > 0 || midLevelRewardItems.Count > 0)
			{
				if (midLevelProtoForNextLevel != null)
				{
					nextLevelPanel.SetupMidData(midLevelProtoForNextLevel, exitCallback);
				}
				else
				{
					nextLevelPanel.SetupXp(Amount, exitCallback);
				}
			}
			// there are no items to show, so show the xp user interface
			else
			{
				nextLevelPanel.SetupXp(Amount, exitCallback);
			}

			GameObject uiAnchor = GameObject.Find("UI Root (2D)");

			// Moving the display under the UI root, with its own panel one depth above the closest
			// panel, keeps it visible over the dialog. It is hidden during the move and shown
			// again after.
			UIPanel panel = gameObject.AddComponent<UIPanel>();
			gameObject.transform.parent = uiAnchor.gameObject.transform;
			panel.depth = SVUIManager.Instance.ClosestPanelDepth + 1;
			gameObject.SetActive(true);
		}
		else
		{
			// At or past the max level there is no next level to describe, so a timed toaster is
			// shown instead.
			ToasterHelper.ShowInfoToaster(ZLoc.T2 ("Dialogs", "HUD_XPToasterMax"), ToasterTimeout);
		}
	}
} //end class
