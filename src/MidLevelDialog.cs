/*
 * Builds the mid-level reward dialog. Public Setup stores the dialog data and close callback,
 * fills the titles and XP bar from the level table, lays out the reward cells, and picks a
 * one-pane or two-pane layout. Start raises the shown event and disperses the HUD. Closing
 * restores HUD tweens, calls RollRewards, launches a doober from each tracked reward cell, runs
 * the callback, and may show a push-notification prompt when online.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MidLevelDialog : MonoBehaviour
{
    public delegate void LevelUpDialogShownHandler();

    public UILabel[] TitleLabels;
    public UILabel[] BodyLabels;
    public UILabel[] UnlockLabels;
    public UISlider XpProgressBar;
    public GameObject RewardGrid;
    public GameObject OnePaneRewardGrid;
    public UIDragScrollView dragPanel;

    public GameObject TwoPaneRewardGroup;
    public GameObject OnePaneRewardGroup;
    public GameObject TwoPaneItemGroup;


    public LevelUpItemCell ItemCell;
    public LevelUpItemCell FeatureCell;
    public LevelUpItemCell FeatureCellSmall;
    public MidLevelItemCell RewardCell;

    int _level;
    ProtoCustomLevelUpDialog _data;
    ProtoCustomMidLevelDialog midData;
    List<LevelUpItemCell> _cells = new List<LevelUpItemCell>(0);
    List<MidLevelItemCell> _rewards = new List<MidLevelItemCell>(0); 
    int _itemCount;
    Action closeCallback;

    /// <summary>
    /// Static event, so listeners hear about every instance; Start raises it.
    /// </summary>
    public static event LevelUpDialogShownHandler LevelUpDialogShown;

    public static void RaiseLevelUpDialogShown()
    {
        if (LevelUpDialogShown != null)
        {
            LevelUpDialogShown(); 
        } 
    }

    void Start()
    {

        MidLevelDialog.RaiseLevelUpDialogShown();

        HUDTween.RaiseTween(HUDTweenType.disperse, null, 0.5f);
        // Stays set until OnDialogClosing clears it and resets the dispersed HUD.
        HUDTween.MomentarilyPreventOtherTweens = true;
    }

    /// <summary>
    /// Walks the ProtoLevel records in the order the database returns them, which assumes ascending
    /// xpRequirement. The last record at or below currentXp becomes current and the first one above
    /// becomes next. Example: requirements 0, 100 and 250 with currentXp 180 give current = the 100
    /// level and next = the 250 level. If currentXp is below every requirement, the method returns
    /// and leaves the labels untouched.
    /// </summary>
    void Setup(int currentXp)
    {
        ProtoLevel currentLevelData = null;
        ProtoLevel nextLevelData = null;

        IEnumerable<ProtoLevel> equips = PelneVexDatabase.GetDataByType<ProtoLevel>(true).Values; 
        
        foreach (ProtoLevel i in equips)
        {
            if (i.xpRequirement <= currentXp)
            {
                currentLevelData = i;
            }
            else
            {
                nextLevelData = i;
                break;
            }
        }
        
        if (currentLevelData == null)
        {
            return;
        }

        // The dialog's level is one past the level whose requirement has already been met.
        _level = currentLevelData.level + 1;

        if (TitleLabels != null)
        {
            string title = "MidLevel_Title";
            // A custom title replaces the default localization key, but it still receives the
            // level token.
            if (midData != null && !string.IsNullOrEmpty(midData.customTitle))
            {
                title = midData.customTitle;
            }

            string result = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2(ZString.Dialogs,
				title, new object[] { "level", _level });

			// A null localization result is shown as empty text rather than assigned to the
			// labels.
			if (result == null)
                result = string.Empty;

            foreach (UILabel label in TitleLabels)
            {
                if (label == null)
                {
                    continue;
                }

                label.text = result;
            }
        }

        if (BodyLabels != null)
        {
            string result = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2(ZString.Dialogs,
				"MidLevel_SubTitle", new object[] { "level", _level });

			if (result == null)
                result = string.Empty;
            
            foreach (UILabel label in BodyLabels)
            {
                if (label == null)
                {
                    continue;
                }
                
                label.text = result;
            }
        }

        if (UnlockLabels != null)
        {
            string result = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2(ZString.Dialogs,
				"MidLevel_Unlock", new object[] { "level", _level });

			if (result == null)
                result = string.Empty;

            foreach (UILabel label in UnlockLabels)
            {
                if (label == null)
                {
                    continue;
                }

                label.text = result;
            }
        }

        // Progress within the current band. Example: current 100, next 250 and xp 180 give 80/150
        // ≈ 0.53. With no next level the bar shows full at 1.
        int currAmount = currentXp - currentLevelData.xpRequirement;

        float val = 1.0f;

        if (nextLevelData != null)
        {
            int totalAmount = nextLevelData.xpRequirement - currentLevelData.xpRequirement;
            val = ((float)currAmount / (float)totalAmount);
        }

        if (XpProgressBar != null)
        {
            XpProgressBar.value = val;
        }

        // Stores the first custom level-up dialog record whose level equals _level.
        foreach (KeyValuePair<string, ProtoCustomLevelUpDialog> kvp in PelneVexDatabase.GetDataByType<ProtoCustomLevelUpDialog>(true))
        {
            if (kvp.Value.level == _level)
            {
                _data = kvp.Value;
                break;
            }
        }
        
        if (_data == null)
        {
            return;
        }
    }

    /// <summary>
    /// midData must be assigned before the private Setup reads customTitle and before SetRewards
    /// reads the rewards, so this order is required.
    /// </summary>
    public void Setup(ProtoCustomMidLevelDialog data, Action callback)
    {
        midData = data;
        closeCallback = callback;

        Setup(data.xpRequirement);

        SetRewards();

        // The one-pane layout is shown when _cells is empty. Otherwise both two-pane groups are
        // activated instead.
        bool showOnePaneGroup = _cells.Count <= 0 ? true : false;

        if (OnePaneRewardGroup != null)
        {
            OnePaneRewardGroup.SetActive(showOnePaneGroup);
        }

        if (TwoPaneRewardGroup != null)
        {
            TwoPaneRewardGroup.SetActive(!showOnePaneGroup);
        }

        if (TwoPaneItemGroup != null)
        {
            TwoPaneItemGroup.SetActive(!showOnePaneGroup);
        }
    }

    /// <summary>
    /// Peeks at the rewards without rolling them. Spacing is 120 for four or more rewards, else
    /// 160. x = index*offset - (count-1)*offset/2 centers the row, so three rewards land at -160, 0
    /// and 160. The index comes from _rewards.Count, which only advances when RewardGrid is
    /// assigned.
    /// </summary>
    private void SetRewards()
    {
        Dictionary<string, int> data = MidLevelManager.PeekRewards(midData);

        float offset = data.Count >= 4 ? 120f : 160f;
        foreach (KeyValuePair<string, int> reward in data)
        {
            float cellWidth = _rewards.Count * offset - (data.Count-1) * offset / 2f;
            
            if (OnePaneRewardGrid != null && data != null)
            {
                // One-pane cells are not added to _rewards, so only RewardGrid cells drop doobers
                // when the dialog closes.
                GameObject go = NGUITools.AddChild(OnePaneRewardGrid.gameObject, RewardCell.gameObject);
                MidLevelItemCell cell = go.GetComponent<MidLevelItemCell>();
                cell.Setup(reward.Key, reward.Value);
                
                cell.gameObject.transform.localPosition = new Vector3(cellWidth, 0, 0);
            }

            if (RewardGrid != null && data != null)
            {
                GameObject go = NGUITools.AddChild(RewardGrid.gameObject, RewardCell.gameObject);
                MidLevelItemCell cell = go.GetComponent<MidLevelItemCell>();
                cell.Setup(reward.Key, reward.Value);
                
                cell.gameObject.transform.localPosition = new Vector3(cellWidth, 0, 0); 
                _rewards.Add(cell);
            }
        }
    }

    void TapClickCallback(SVButtonCallDelegate d)
    {
        SVUIManager.Instance.CloseDialog(this.gameObject, false);
    }

    void RewardClickCallback(GameObject go)
    {
        SVUIManager.Instance.CloseDialog(this.gameObject, false);
    }

    /// <summary>
    /// HUD tweens are re-enabled before the reset is raised, so the reset tween is not blocked by
    /// the flag set in Start.
    /// </summary>
    void OnDialogClosing()
    {
        HUDTween.MomentarilyPreventOtherTweens = false;
        HUDTween.RaiseReset(HUDTweenType.disperse, null, 0.5f);

        DropDoober();

        if (closeCallback != null)
        {
            closeCallback();
        }

        PushNotificationManager pushManager = PushNotificationManager.Instance;

        if (pushManager != null && NetStatus.IsOnline())
        {
            pushManager.ShowPushNotifSoftPrompt(PushNotificationManager.PushNotifSoftPromptReason.Levelup);
        }
    }

    /// <summary>
    /// Cycles through _cells with no end, cross-fading each cell's icon animation and stopping the
    /// previous one, then waiting interval seconds. The index wraps with modulo, so three cells
    /// play 0, 1, 2, 0, and so on. With no cells the loop never starts.
    /// </summary>
    IEnumerator PlayCellAnimationInTurns(float interval = 2)
    {
        Animation curAnim = null;

        for (int i = 0; i < _cells.Count; )
        {
            LevelUpItemCell cell = _cells[i];

            if (cell.IconAnimation != null)
            {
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
            i = (i + 1) % _cells.Count;
        }
    }

    /// <summary>
    /// Uses the same centering formula as SetRewards. Two cells of width 100 sit at -50 and 50.
    /// </summary>
    void CenterCells(float cellWidth)
    {
        for (int i = 0; i < _cells.Count; i++)
        {
            LevelUpItemCell cell = _cells[i];
            float cellWidth2 = i * cellWidth - (_cells.Count - 1) * cellWidth / 2f;
            
            cell.gameObject.transform.localPosition = new Vector3(cellWidth2, 0, 0);
        }
    }

    /// <summary>
    /// Opens the full level-up dialog for the given data, then checks the market for newly unlocked
    /// items.
    /// </summary>
    static void ShowDialog(ProtoCustomLevelUpDialog levelUpData)
    {
        LevelUpDialog dialog = SVUIManager.Instance.OpenCustomDialog<LevelUpDialog>();
        dialog.Setup(levelUpData); 
        ItemManager.Instance.CheckForAndNotifyOfMarketUnlocks();
    }

    /// <summary>
    /// Returns false and shows the barn upgrade dialog when the peeked rewards would overflow
    /// storage. While FTUE is active it returns true despite an overflow.
    /// </summary>
    bool CheckOverflow()
    { 
        var data = MidLevelManager.PeekRewards(midData);
        
        var storageResult = FarmStorageManager.Instance.CheckForOverflow(data);
        if (!storageResult.success && !FTUEManager.IsFTUEActive())
        {
            FarmStorageManager.ShowUpgradeDialog(storageResult, FarmStorageType.Barn);
            return false;
        }
        
        return true;
    }

    /// <summary>
    /// Calls RollRewards for midData before animating. Each non-null cell gets a rising index,
    /// which MidLevelItemCell turns into a staggered pause.
    /// </summary>
    private void DropDoober()
    {
        if (_rewards != null)
        {
            MidLevelManager.RollRewards(midData);

            int i = 0;
            
            foreach (MidLevelItemCell entity in _rewards)
            {
                if (entity != null)
                {
                    entity.DropDoober(i++);
                }
            }
        }
    }
}
