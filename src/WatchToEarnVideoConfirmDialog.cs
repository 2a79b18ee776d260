/*
 * Confirm dialog shown before a watch-to-earn video. Initialize tracks a surfacing stat and fills
 * the reward visuals. Setup, used on the quest path, builds the reward from the current platform's
 * settings and stores a callback. Start subscribes to the global DialogClosing event, and when a
 * callback exists while offline it closes itself and shows a toaster. OnDialogClose runs the
 * callback when this dialog is the one closing. OnWatchVideoButtonClick closes the dialog and
 * shows a video ad for the stored type.
 */
using System;
using System.Collections.Generic;
using Wellezo.Ads.UnityAdsWrapper;

using UnityEngine;

[RequireComponent(typeof(SVDialog))]
public class WatchToEarnVideoConfirmDialog : SVQuestDialog
{
    public UISprite rewardSprite = null;
    public SVLocLabel rewardCountLabel = null;
    public SVLocLabel rewardItemLabel = null;

    private string _platform;
    private string _type;
    /// <summary>
    /// Set only by Setup and run by OnDialogClose.
    /// </summary>
    private Action _action = null;

    public void Initialize(string type, WatchToEarnRewards reward, string platform)
    {
        _type = type;
        _platform = platform;

        StatManager.Instance.TrackCount("game_actions",
                "w2e",
                _type,
                "view_surfacing",
                null,
                "watch_dialog");

        if (rewardSprite != null)
        {
            string icon = null;
            var protoInventoryItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(reward.RewardName);
            if (protoInventoryItem != null)
            {
                icon = protoInventoryItem.icon;
                if (rewardItemLabel != null){

                    if (reward.Amount > 1){
                            rewardItemLabel.LocKey = "WatchToEarn_RewardItems";
                    }else{
                            rewardItemLabel.LocKey = "WatchToEarn_RewardItem";
                    }

                    var locParams = new Dictionary<string, object>();
                    locParams["count"] = WellezoConvert.ToStringInvariant( reward.Amount );
                    locParams["itemName"] = protoInventoryItem.GetItemNameToken(reward.Amount);
                    rewardItemLabel.Localize(locParams);
                }
            }

            if (icon != null)
            {
                UIHelper.SetIcon(icon, rewardSprite);
            }
        }

        if (rewardCountLabel != null)
        {
            rewardCountLabel.Localize("rewardCount", reward.Amount);
        }
    }

    private void Start()
    {
        SVDialog.DialogClosing += OnDialogClose;
        // Only dialogs given a callback by Setup close themselves when offline; dialogs set up
        // through Initialize alone stay open.
        if (_action != null && !NetStatus.IsOnline())
        {
            // Ad tracking runs only when the current platform string is "unity".
            if (AdsPlatformManager.CURRENT_PLATFORM == "unity")
            {
                UnityAdsBootstrap.UnityAdsPackage.WatchToEarnTrackerService.TrackProposeReward (AdsPlatformManager.Instance.GetTypeForSlotID (_type), WatchToEarnTrackerServiceBase.ProposeRewardStage.FailedToShow, "Not online close the dialog!");
            }
            SVUIManager.Instance.CloseDialog(gameObject, false);
            ToasterHelper.ShowMDSToaster();
        }
        else 
        {
           if (AdsPlatformManager.CURRENT_PLATFORM == "unity")
           {   
               UnityAdsBootstrap.UnityAdsPackage.WatchToEarnTrackerService.TrackProposeReward (AdsPlatformManager.Instance.GetTypeForSlotID (_type), WatchToEarnTrackerServiceBase.ProposeRewardStage.Displayed);
           }
        }

    }

    private void OnDestroy()
    {
        // Unsubscribing from the static event keeps a destroyed dialog from being called later.
        SVDialog.DialogClosing -= OnDialogClose;
    }

    void OnDialogClose(GameObject target, bool slide)
    {
        // DialogClosing fires for any dialog, so the target check limits the callback to this one.
        if (this.gameObject == target && _action != null)
        {
            _action();
        }
    }
    
    //MDS has changed setting a referent so override and move on
    public override void Setup( ProtoQuest quest, SVQuestDialogType dialogType, Action action )
    {
        string reward = AdsPlatformManager.Instance.GetW2EReward(AdsPlatformManager.CURRENT_PLATFORM);
        int amount = AdsPlatformManager.Instance.GetW2ERewardAmount(AdsPlatformManager.CURRENT_PLATFORM);

        // Uses "quest" as the type, so a later video click shows the ad for that type.
        Initialize("quest", new WatchToEarnRewards(reward, amount), AdsPlatformManager.CURRENT_PLATFORM);

        _action = action;
    }

    public void OnWatchVideoButtonClick(GameObject button)
    {
        SVUIManager.Instance.CloseDialog(gameObject, false);

        // Nothing happens beyond closing when _type is null, which is the case if neither
        // Initialize nor Setup ran.
        if (_type != null){
            if(AdsPlatformManager.CURRENT_PLATFORM == "unity")
            {
                // The slot id is mapped to an ad type and back to a slot id for tracking, and both
                // the Displayed and Accepted stages are recorded on click.
                string adType = AdsPlatformManager.Instance.GetTypeForSlotID (_type);
                UnityAdsBootstrap.UnityAdsPackage.WatchToEarnTrackerService.TrackProposeReward (AdsPlatformManager.GetSlotIDForType (adType), WatchToEarnTrackerServiceBase.ProposeRewardStage.Displayed);
                UnityAdsBootstrap.UnityAdsPackage.WatchToEarnTrackerService.TrackProposeReward (AdsPlatformManager.GetSlotIDForType (adType), WatchToEarnTrackerServiceBase.ProposeRewardStage.Accepted);

            }

            AdsPlatformManager.Instance.ShowVideoAd( _type, false, _platform );
        }
    }
}
