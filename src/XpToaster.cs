/*
 * Fills a level-up toast and dismisses it after a timeout. Setup writes the localized labels and
 * lays out up to three level rewards and two mid-level rewards in centered rows. It picks which
 * group to show from a static count of toasts set up so far. Start schedules a single dismissal
 * after dismissTimeout, so Setup's timeout only applies when Setup runs before Start.
 */
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;
using Wellezo.Core.Util;

[RequireComponent(typeof(SVToaster))]
public class XpToaster : MonoBehaviour
{
    public GameObject levelRewardCell;
    public GameObject midLevelRewardCell;

    public GameObject levelRewardGrid;
    public GameObject midLevelRewardGrid;

    public GameObject midLevelRewardGroup;
    public GameObject levelRewardGroup;

    public UILabel levelRewardLabel;
    public UILabel levelEmptyRewardLabel;
    
    public UILabel midLevelRewardLabel;
     
    private SVToaster _toaster;
    public float dismissTimeout = 1.0f;
   
    // Use this for initialization
    void Start()
    {
        _toaster = GetComponent<SVToaster>();            
        // The scheduler takes milliseconds: 1.5 seconds becomes 1500.
        SchedulerManager.Instance.Scheduler().OneTimeCallbackRelative((long)(dismissTimeout * 1000), OnDismissSecondsElapsed);
    }

    void AddRewards(List<KeyValuePair<string, int>> rewards, GameObject grid, GameObject cellPrefab, int maxRewards, float cellWidth)
    {
        if (rewards == null)
        {
            return;
        }

        int cellCount = 0;
        // Centering uses the number of cells actually placed, not the list length.
        int iconCount = Mathf.Min(maxRewards, rewards.Count); 
        foreach(var kvp in rewards)
        {
            var gc = grid.AddChild(cellPrefab);
            var cell = gc.GetComponent<XpToasterCell>();
            cell.Setup(kvp.Key, kvp.Value);
            // Cells sit cellWidth apart around zero. Three at width 100 land at -100, 0 and 100;
            // two at width 115 land at -57.5 and 57.5.
            float xPos = (cellCount * cellWidth) - ((iconCount - 1) * cellWidth / 2);            
            gc.transform.localPosition = new Vector3(xPos, 0f,0f);
            cellCount++;
            if(cellCount >= maxRewards)
            {
                break;
            }
        }
    }
    
    public void Setup(Dictionary<string,object> tokens,
                       List<KeyValuePair<string,int>> levelRewards,
                       List<KeyValuePair<string,int>> midLevelRewards,
                       float timeoutSeconds)
    {
        dismissTimeout = timeoutSeconds;
        if(levelRewardLabel != null)
        {
            levelRewardLabel.text = ZLoc.T("Dialogs", "XpToaster_LevelText", tokens);
            // Exactly one of the two level labels is active: the reward text when level rewards
            // exist, the empty text otherwise.
            levelRewardLabel.gameObject.SetActive(levelRewards != null && levelRewards.Count > 0);
        }
        if(levelEmptyRewardLabel != null)
        {
            levelEmptyRewardLabel.text = ZLoc.T("Dialogs", "XpToaster_EmptyLevelText", tokens);
            levelEmptyRewardLabel.gameObject.SetActive(levelRewards == null || levelRewards.Count == 0);
        }
        if (midLevelRewardLabel != null)
        {
            midLevelRewardLabel.text = ZLoc.T("Dialogs", "XpToaster_MidLevelText", tokens);            
        }

        AddRewards(levelRewards, levelRewardGrid, levelRewardCell, 3, 100);
        AddRewards(midLevelRewards ,midLevelRewardGrid, midLevelRewardCell, 2, 115);

        //Toasts alternate between displaying mid-level rewards and level rewards.
        bool hasMidLevelRewards = midLevelRewards != null && midLevelRewards.Count > 0;
        // shown counts Setup calls across all toasters. With mid-level rewards, the first toast
        // (shown 0) shows them and the second (shown 1) shows level rewards, and so on. Without
        // them the level group always shows, though the count still advances.
        bool showingMidLevelRewards = hasMidLevelRewards && (shown % 2) == 0;

        if (midLevelRewardGroup != null)
        {
            midLevelRewardGroup.SetActive(showingMidLevelRewards);
        }
        if (levelRewardGroup != null)
        {
            levelRewardGroup.SetActive(!showingMidLevelRewards);
        }

        shown++;
    }


    public void OnDismissSecondsElapsed()
    {
        //dismissing this toaster will self-destruct it - faster destruction will save us from excess ngui updates
        _toaster.Dismiss();
    }

    private static int shown = 0;
}
