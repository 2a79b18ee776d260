/*
 * Shows the level-up and mid-level information dialog. SetupXp or SetupMidData stores the close
 * callback, then Setup locates the player's level from the XP value, fills the title, body and
 * unlock labels, and builds item cells for that level's custom level-up data. FinalSetup then adds
 * reward cells and chooses between the one-pane and two-pane layouts. Start disperses the HUD
 * tween and blocks other tweens; OnDialogClosing restores them, runs the callback and may prompt
 * for push notifications. Unlocked item cells cycle their icon animations in turn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;
using System.Collections;


public class XPLevelUpInfoDialog : MonoBehaviour
{
	
	public UILabel[] TitleLabels;
    public UILabel[] BodyLabels;
    public UILabel[] UnlockLabels;
	
	public GameObject ItemGrid;
	public GameObject RewardGrid;
	public GameObject OnePaneRewardGrid;
	public UIDragScrollView dragPanel;
    public SVSnappedPanel SnappedPanel;
	public GameObject TwoPaneRewardGroup;
	public GameObject OnePaneRewardGroup;
	public GameObject TwoPaneItemGroup;

    public LevelUpItemCell ItemCell;
	public LevelUpItemCell FeatureCell;
	public LevelUpItemCell FeatureCellSmall;
	public MidLevelItemCell RewardCell;

    private int _level;
    private ProtoCustomLevelUpDialog _data;
	/// <summary>
	/// Set only by SetupMidData. When non-null it switches the title, the body text and which body
	/// label is hidden.
	/// </summary>
	private ProtoCustomMidLevelDialog midData;
    private int _itemCount;
    private Action closeCallback;

    /// <summary>
    /// Cells built by AddCell; their count decides the two-pane layout, the cycling animation and
    /// the snapping panel.
    /// </summary>
    private List<LevelUpItemCell> _cells = new List<LevelUpItemCell>(0);
    /// <summary>
    /// Only cells added to RewardGrid are kept here, and their count serves as the next reward's
    /// position index.
    /// </summary>
    private List<MidLevelItemCell> _rewards = new List<MidLevelItemCell>(0);
	private const string SCREENSHOTSETTING = "ScreenshotBuildingName";

    private void Start() {
        HUDTween.RaiseTween(HUDTweenType.disperse);
        HUDTween.MomentarilyPreventOtherTweens = true;
    }

    // Calculate the current level, start and end xp for it and set the data accordingly.
    private void Setup(int currentXp)
    {
        ProtoLevel currentLevelProto = null;    // store the current level so we can get the start xp
        ProtoLevel nextLevelProto = null;       // store the next look so we can get the next xp

        // iterate through the levels until we find the current and next level
        foreach (ProtoLevel proto in PelneVexDatabase.GetDataByType<ProtoLevel>().Values)
        {
            if (proto.xpRequirement <= currentXp)
            {
                currentLevelProto = proto;          // we haven't found the right level, but it is most likely this one. Keep it around.
            }
            else
            {
                nextLevelProto = proto;          // we've jumped over the current level, meaning our that this is the next level up.
                break;                              // break
            }
        }

        // this should never happen under any normal circumstances, but if we
        // somehow within a level, or have changed the proto data enough for this
        // to happen, simply exit
        if (currentLevelProto == null)
            return;

        // _level is one above the matched level's level field. With thresholds 0, 100 and 250 and
        // currentXp 180, the level at 100 matches and the one at 250 is next.
        _level = currentLevelProto.level + 1;
        // With the numbers above, currentLevelXp is 180 - 100 = 80.
        int currentLevelXp = currentXp - currentLevelProto.xpRequirement;

        if (TitleLabels != null) {
			string titleToken = "MidLevel_Title";
			// A custom title token from the mid-level data replaces "MidLevel_Title".
			if (midData != null && !string.IsNullOrEmpty(midData.customTitle)) {
				titleToken = midData.customTitle;
			}

            string titleLabelText = ZLoc.T2("Dialogs", titleToken, new object[] { "level", LocaleFormatter.formatNumber(_level) });
			if (titleLabelText == null)
				titleLabelText = string.Empty;

            foreach (UILabel titleLabel in TitleLabels) {
                if (titleLabel == null)
                    continue;

                titleLabel.text = titleLabelText;
            }
            
        }

		if (BodyLabels != null)
		{
			// Mid-level text shows currentXp (the mid-level threshold) minus the player's XP.
			// Otherwise it shows the next level's threshold minus the player's XP, or empty text
			// when there is no next level.
			string bodyLabelText = midData != null
				? ZLoc.T2("Dialogs", "XPLevelUpInfo_MidLevel", new object[] { "amount", LocaleFormatter.formatNumber(currentXp - SVLevelManager.Instance.XP) })
					: (nextLevelProto != null ? ZLoc.T2("Dialogs", "XPLevelUpInfo_LevelUp", new object[] { "amount", nextLevelProto.xpRequirement - SVLevelManager.Instance.XP }) : string.Empty);
			if (bodyLabelText == null) {
				bodyLabelText = string.Empty;
			}
			
            foreach (UILabel body in BodyLabels) {
                if (body == null)
                    continue;
                
                body.text = bodyLabelText;
                body.gameObject.SetActive(true);
            }
			
			// Assumes at least two body labels: the first is hidden for a plain level-up and the
			// second for a mid-level dialog.
			if (midData == null)
				BodyLabels[0].gameObject.SetActive(false);
			else
				BodyLabels[1].gameObject.SetActive(false);
		}

        if (UnlockLabels != null)
		{
			string unlockLabelText = ZLoc.T2("Dialogs", "XPLevelUpInfo_Unlock", new object[] { "level", LocaleFormatter.formatNumber(_level) });
			if (unlockLabelText == null)
				unlockLabelText = string.Empty;
			
            foreach (UILabel unlock in UnlockLabels)
            {
                if (unlock == null)
                    continue;
                
                unlock.text = unlockLabelText;
            }
			
		}
        
        float fillAmount = 1f;  // default to 1, this will be the case if we have maxed out levels
        if (nextLevelProto != null) {
            int currentLevelXpRequirement = nextLevelProto.xpRequirement - currentLevelProto.xpRequirement;
            // With the numbers above, this is 80 / (250 - 100), about 0.53.
            fillAmount = (float)currentLevelXp / (float)currentLevelXpRequirement;
        }

        // iterate over the proto database for custom levelup data and set the dialog up with
        // this level's magic
        foreach (KeyValuePair<string, ProtoCustomLevelUpDialog> data in PelneVexDatabase.GetDataByType<ProtoCustomLevelUpDialog>())
        {
            // Takes the first custom level-up entry whose level equals _level. Without one, no
            // item cells or animation are set up, although FinalSetup still runs.
            if (data.Value.level == _level)
            {
                _data = data.Value;
                break;
            }
        }

        if (_data == null)
            return;

        SetItemsUnlocked();

        // The coroutine starts only after every cell exists, because it iterates _cells.
        StartCoroutine(PlayCellAnimationInTurns(3f));
    }

	public void SetupXp(int currentXp, Action callback)
	{
		closeCallback = callback;
		Setup(currentXp);
		FinalSetup();
	}

	public void SetupMidData(ProtoCustomMidLevelDialog data, Action callback)
	{
		// midData must be set before Setup, since Setup reads it for the title and body.
		midData = data;
		closeCallback = callback;
		Setup(data.xpRequirement);
		FinalSetup();
	}

	private void FinalSetup()
	{
		SetRewards();

		// Two panes are used only when item cells exist; otherwise only the one-pane reward group
		// is shown.
		bool twoPane = _cells.Count > 0;

		if(OnePaneRewardGroup != null)
			OnePaneRewardGroup.SetActive(!twoPane);
		if(TwoPaneRewardGroup != null)
			TwoPaneRewardGroup.SetActive(twoPane);
		if(TwoPaneItemGroup != null)
			TwoPaneItemGroup.SetActive(twoPane);
	}
	
	private void SetRewards()
	{
		// The same peeked reward set is placed into each grid that exists.
		Dictionary<string, int> rewards = MidLevelManager.PeekRewards(midData);

		float diff = rewards.Count >= 4 ? 120f : 160f;
		foreach (KeyValuePair<string, int> reward in rewards)
		{
			// Centres the rewards around 0 on x. With 3 rewards and a spacing of 160, the
			// positions are -160, 0 and 160; with 4 rewards and a spacing of 120, they are -180,
			// -60, 60 and 180.
			float y = (_rewards.Count * diff) - ((rewards.Count - 1) * diff / 2);

			if (OnePaneRewardGrid != null && rewards != null)
            {
                MidLevelItemCell rewardCell = NGUITools.AddChild(OnePaneRewardGrid.gameObject, RewardCell.gameObject).GetComponent<MidLevelItemCell>();
				rewardCell.Setup(reward.Key, reward.Value);
				rewardCell.gameObject.transform.localPosition = new Vector3(y, 0f, 0f);
            }

			if (RewardGrid != null && rewards != null)
			{
				MidLevelItemCell rewardCell = NGUITools.AddChild(RewardGrid.gameObject, RewardCell.gameObject).GetComponent<MidLevelItemCell>();
				rewardCell.Setup(reward.Key, reward.Value);
				rewardCell.gameObject.transform.localPosition = new Vector3(y, 0f, 0f);
				_rewards.Add(rewardCell);
			}
		}
	}

    private void TapClickCallback(SVButtonCallDelegate d)
    {
        SVUIManager.Instance.CloseDialog(gameObject);
    }

	public void OnShareClick()
	{
        // The setting names a scene object, and the camera pans toward it before the dialog
        // closes.
        string name = (string)PelneVexDatabase.GetSetting(SCREENSHOTSETTING);
        if(!string.IsNullOrEmpty(name))
        {
            GameObject target = GameActionUtils.FindObjectByName(name);
            if(target != null)
                GameActionUtils.PanCameraUninterrupted(target.transform.position, SVRtsCameraController.GetNonNormalizedDistance(0.3f), null, false, false);
        }

		StatManager.Instance.TrackCount("hud_clicks", "progress-bar", "click_bar", 
		                                "share", "click", 1);

		SVUIManager.Instance.CloseDialog(gameObject);
	}

    private void OnDialogClosing()
    {
        // Undoes what Start set, then runs the caller's callback before the push prompt.
        HUDTween.MomentarilyPreventOtherTweens = false;
        HUDTween.RaiseReset(HUDTweenType.disperse);

        if (closeCallback != null)
            closeCallback();

        PushNotificationManager manager = PushNotificationManager.Instance;
        // The soft prompt is shown only when the manager exists and the device is online.
        if (manager != null && NetStatus.IsOnline())
        {
            manager.ShowPushNotifSoftPrompt(PushNotificationManager.PushNotifSoftPromptReason.Levelup);
        }
    }

    private IEnumerator PlayCellAnimationInTurns(float interval = 2f)
    {
        Animation curAnim = null;
        // With no cells the loop exits at once. Otherwise the index wraps around, so it keeps
        // cycling until Unity stops the coroutine along with the object.
        for(int i = 0; i < _cells.Count; i = (i + 1) % _cells.Count)
        {
            LevelUpItemCell cell = _cells[i];
            if (cell.IconAnimation != null)
            {
                // A cell sharing the current Animation, or a single cell, is not restarted on
                // every pass.
                if (curAnim == null || curAnim != cell.IconAnimation)
                {
                    if (curAnim != null)
                    {
                        curAnim.Stop();
                    }
                    cell.IconAnimation.CrossFade(cell.IconAnimation.clip.name);
                    curAnim = cell.IconAnimation;
                }
            }
            yield return new WaitForSeconds(interval);
        }
    }

    private void SetItemsUnlocked()
    {
        int count = 0;

        GameObject newGO;

        // featureLocTexts is indexed in parallel, so it needs at least as many entries as
        // featureIcons.
        for (int i = 0; i < _data.featureIcons.Length; i++)
        {
            // Cells appear in this order: features, points of interest, market items, recipes and
            // loot. Only the first two are marked as features.
            newGO = AddCell(_data.featureIcons[i], ZLoc.T2("Dialogs", _data.featureLocTexts[i], new object[0]), null, ItemCell.gameObject, 0.9f, null, true);
			newGO.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            count++;
        }

		List<ProtoRuin> pois = PlayerManager.GetUnlockedPOIToShowOnLevelUp(_level);
		for (int i = 0; i < pois.Count; i++) {
			ProtoRuin poi = pois[i];
			
			newGO = AddCell(poi.icon, poi.GetItemName(), null, ItemCell.gameObject, 0.9f, null, true);
			newGO.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
			count++;
		}

		List<IProtoMarketItem> marketItemsToBeUnlocked = PlayerManager.GetUnlockedMarketItemsToShowOnLevelUp(_level);
		for (int i = 0; i < marketItemsToBeUnlocked.Count; i++)
		{
			IProtoMarketItem marketItem = marketItemsToBeUnlocked[i];

			// The farm plot entry also shows how many plots this level unlocks as its amount text.
			if ((marketItem as ProtoMarketItem).id == GameProtoDatabase.GetFarmPlotName()) 
			{
				int plotsToUnlock = PlayerManager.GetUnlockedFarmPlotsToShowOnLevelUp(_level);
				newGO = AddCell(marketItem.marketIcon, (marketItem as ProtoData).GetItemName(), null, ItemCell.gameObject, 0.9f, plotsToUnlock.ToStringInvariant(), false);
			}
			else 
			{
				newGO = AddCell(marketItem.marketIcon, (marketItem as ProtoData).GetItemName(), null, ItemCell.gameObject, 1f, null, false);
			}
			newGO.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
			count++;
		}

		List<ProtoInventoryItem> recipes = PlayerManager.GetUnlockedRecipesToShowOnLevelUp(_level);
		for (int i = 0; i < recipes.Count; i++) {
			ProtoInventoryItem recipe = recipes[i];

			newGO = AddCell(recipe.Icon, recipe.GetItemName(), null, ItemCell.gameObject, 0.9f, null);
			newGO.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
			count++;
		}

        Dictionary<string, int> loot = LootTableManager.Instance.PeekDoobers(_data.awardItemsLootTable, null);

        foreach (KeyValuePair<string, int> l in loot) {
            var prefab = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(l.Key);

			// Loot that is not an inventory item is logged and skipped, so it gets no cell.
			if (prefab == null) 
			{
				var splunk = "XPLevelUpInfoDialog.SetItemsUnlocked level=" + _data.level + " loot=" + _data.awardItemsLootTable +" item=" + l.Key + " NOT ProtoInventoryItem";
				SVDebugLog.SplunkLog(splunk, string.Empty, string.Empty);

				continue;
			}

            string text = ZLoc.T2("App", "ItemNameToFriendlyItemName", new object[] { "itemName", prefab.GetItemNameToken(l.Value) });

			newGO = AddCell(prefab.Icon, text, null, ItemCell.gameObject, 0.9f, l.Value.ToStringInvariant());
			newGO.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            count++;
        }
		
		// Six or more cells use the narrower width of 125 instead of 165.
		float diffW = count >= 6 ? 125f : 165f;

		CenterCells(diffW);
    }

	private void CenterCells(float cellWidth)
	{
		// With more than five cells the snapping panel is enabled and starts on the third cell.
		if (_cells.Count > 5 && SnappedPanel != null)
		{
			SnappedPanel.enabled = true;
			SnappedPanel.SelectedItem = _cells[2].transform;
		}
	}

    /// <summary>
    /// Instantiates the prefab under ItemGrid and records the cell in _cells, which the layout and
    /// the animation depend on.
    /// </summary>
    private GameObject AddCell(string icon, string text, string hintText, GameObject prefab, float scale = 1, string amountText = null, bool isFeature = false)
    {
        LevelUpItemCell cell = NGUITools.AddChild(ItemGrid.gameObject, prefab).GetComponent<LevelUpItemCell>();
		cell.Setup(icon, text, hintText, dragPanel, scale, amountText, isFeature);

        _itemCount++;
        _cells.Add(cell);

        return cell.gameObject;
    }

	#region Helper Functions

	/// <summary>
	/// Peeks the mid-level rewards and checks whether storage can hold them. If not, and the FTUE
	/// is inactive, it shows the barn upgrade dialog and returns false.
	/// </summary>
	private bool CheckOverflow()
	{
		Dictionary<string, int> items = MidLevelManager.PeekRewards(midData);
		var storageCheckResult = FarmStorageManager.Instance.CheckForOverflow(items);
		if (!storageCheckResult.success && !FTUEManager.IsFTUEActive())
		{
			FarmStorageManager.ShowUpgradeDialog(storageCheckResult, FarmStorageType.Barn);
			return false;
		}

		return true;
	}

	#endregion
}
