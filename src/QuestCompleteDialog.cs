/*
 * Shows a completed quest, with its reward cells, the quest giver's art and its outro text, and
 * handles collecting the rewards. Setup builds one grid cell per item reward and one per
 * loot-table entry, lays out the grid and spawns the giver model. Continue or the hardware back
 * button leads to CollectReward, which runs once. It tweens the reward cells toward tweenTarget
 * and sends prize boxes off as doobers, then calls Terminate after 1.5 s. Terminate cleans up,
 * runs the callback, raises the quest's COMPLETE event and closes the dialog. During the level 4
 * FTUE it may also open the next quest, which OnDestroy checks through _showDialog.
 */
using System;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;
using System.Collections.Generic;
using Object=UnityEngine.Object;

public class QuestCompleteDialog : SVQuestDialog, IHardwareBackButtonHandler
{
    public UILabel titleLabel;
    public UILabel descriptionLabel;
    public GameObject heroArtContainer;
    public GameObject tweenTarget;
    public GameObject CollectButton;
    public UIGrid rewardGrid;
    public GameObject RewardCellPrefab;

    private ProtoQuest _quest;
    private Action _action;
    private bool _showDialog;
    private bool _isClosing;
    private GameObject _heroObject;
    private bool _closeInitiated;
    private List<ZTween.Sequence> _tweenSequenceList;

    public virtual void Start()
    {
        HUDTween.RaiseTween(HUDTweenType.disperse);
    }

    /// <summary>
    /// The HUD is not reset while the quest log or status dialog is open, or when Terminate has
    /// already opened another quest dialog.
    /// </summary>
    public virtual void OnDestroy()
    {
        if (!QuestLog.isOpen && !QuestStatusDialog.isOpen && !_showDialog)
        {
            HUDTween.RaiseReset(HUDTweenType.disperse);
        }
    }

    public override void Setup(ProtoQuest quest, SVQuestDialogType dialogType, Action action)
    {
        _quest = quest;
        _action = action;
        _isClosing = false;
        _closeInitiated = false;

        foreach (ProtoQuestReward reward in quest.rewards)
        {
            string rewardItem = reward.item;
            int rewardAmount = reward.amount;

            if (string.IsNullOrEmpty(rewardItem))
            {
                continue;
            }

            string rewardNameString;
            // The quest's icon override is only a fallback. An inventory item's icon wins, then a
            // decoration's icon.
            string rewardIconString = quest.rewardIconOverride;

            ProtoInventoryItem rewardItemAsInventory = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(rewardItem);
            if (rewardItemAsInventory != null)
            {
                rewardIconString = rewardItemAsInventory.Icon;
            }
            else
            {
                ProtoDecoration rewardItemAsDecoration = PelneVexDatabase.GetDataByTypeAndId<ProtoDecoration>(reward.item);
                if (rewardItemAsDecoration != null)
                {
                    rewardIconString = rewardItemAsDecoration.icon;
                }
            }

            // XP gets its own "+N" text. Every other item uses the count/thing template with the
            // item's localized name.
            if (rewardItem == "xp")
            {
                rewardNameString = "+" + rewardAmount.ToStringInvariant() + " " + ZLoc.T2("Item", "xp_name");
            }
            else
            {
                rewardNameString = ZLoc.T2("App", "doober_positive", "count", rewardAmount, "thing", ZLoc.TK("Item", rewardItem + "_name", String.Empty, rewardAmount));
            }
            GameObject w = NGUITools.AddChild( rewardGrid.gameObject, RewardCellPrefab );
            QuestRewardCell r = w.GetComponent<QuestRewardCell> ();
            // A prefab without QuestRewardCell stops this loop, so the remaining item rewards get
            // no cells.
            if (null == r)
                break;

            r.Setup ( rewardNameString, rewardIconString );
        }

        foreach (ProtoQuestReward reward in quest.rewards)
        {
            if (String.IsNullOrEmpty(reward.lootTable))
            {
                continue;
            }

            // Each loot-table entry becomes its own cell carrying its BaseReward. CollectReward
            // later uses that reward to spot prize boxes.
            List<BaseReward> lootTable = LootTableManager.Instance.PeekRewards(reward.lootTable, null);

            foreach (BaseReward lootReward in lootTable)
            {
                string rewardIconString = lootReward.ProtoItem.icon;
                string rewardNameString = ZLoc.T2("App", "doober_positive", "count", lootReward.Quantity, "thing", ZLoc.TK("Item", lootReward.ProtoItem.id + "_name", string.Empty, lootReward.Quantity));

                GameObject e = NGUITools.AddChild( rewardGrid.gameObject, RewardCellPrefab );
                QuestRewardCell f = e.GetComponent<QuestRewardCell> ();
                if (null == f)
                    break;

                f.Setup ( rewardNameString, rewardIconString, lootReward );
            }
        }

        // Called once after both passes so the grid lays out every cell together.
        rewardGrid.Reposition ();

        ProtoHero protoHero = PelneVexDatabase.GetDataByTypeAndId<ProtoHero>(quest.giverName);
        if (protoHero != null)
        {
            GameObject heroPrefab = SVAssetManager.Load<GameObject>(protoHero.GetVisualUI());

            _heroObject = (GameObject)GameObject.Instantiate(heroPrefab);
            _heroObject.transform.parent = heroArtContainer.transform;
            _heroObject.transform.localPosition = new Vector3(0f, 0f, 0f);
            _heroObject.transform.localRotation = Quaternion.identity;
            // The prefab's own scale is kept, not reset to one.
            _heroObject.transform.localScale = heroPrefab.transform.localScale;

            if (!string.IsNullOrEmpty(quest.giverCompletionAnimation))
            {
                AnimationPlayer animPlayer = _heroObject.GetComponent<AnimationPlayer>();
                if (animPlayer != null)
                {
                    animPlayer.CrossFade(quest.giverCompletionAnimation, true);
                }
            }
        }

        titleLabel.text = quest.GetQuestName();
        descriptionLabel.text = quest.GetQuestOutroDescription(new Dictionary<String, object> { { "farmName", ZLoc.TN(SocialManager.Instance.FarmName, Legacy.Wellezo.Dravalin.WellezoMiSocial.Gender) } });

        if (FTUEManager.IsFTUEActive() && CollectButton != null )
        {
            BouncyArrow.AttachArrow( CollectButton, BouncyArrow.ArrowDirection.Right);
        }
    }

    public void OnHardwareBackButtonPressed(ref BackButtonFlags flags)
    {
        QuestLog.goBack = true;
        CollectReward();
        flags.BackButtonEnabled = true;
        // CloseDialogInEngine is false because Terminate closes the dialog itself, once the reward
        // tweens have had their time.
        flags.CloseDialogInEngine = false;
    }

    public void OnContinueButtonClick()
    {
        QuestLog.goBack = true;
        CollectReward();
    }

    private void CollectReward()
    {
        // Guards against double taps or back presses that would start the tweens again and call
        // Terminate twice.
        if(!_closeInitiated)
        {
            _closeInitiated = true;
            SVSoundManager.Instance.PlaySoundEvent( "sndQuestComplete" );
            if (rewardGrid.GetChildList().Count > 0 && tweenTarget != null)
            {
                int specialPrizeIndex = 0;
                _tweenSequenceList = new List<ZTween.Sequence>();
                foreach (Transform child in rewardGrid.GetChildList())
                {
                    QuestRewardCell cell = child.gameObject.GetComponent<QuestRewardCell>();
                    if (null != cell && null != cell._baseReward)
                    {
                        // Prize box item rewards are not tweened. Their doober is spawned at the
                        // cell's position without granting, and the cell is hidden.
                        ItemReward itemRew = cell._baseReward as ItemReward;
                        if (itemRew != null && itemRew.IsPrizeBox)
                        {
                            itemRew.DooberWithoutGrant(child.transform.position);
                            
                            //Hide the item in the UI
                            child.gameObject.SetActive(false);
                            specialPrizeIndex++;
                           
                            continue;
                        }
                    }

                    // Everything else just do normal cool animations and such
                    float animDuration = 0.5f;
                    Vector3 tweenTargetPos = tweenTarget.transform.position;

                    ZTween.Sequence questRewardSequence = ZTween.CreateSequence(true);

                    // Each prize box found earlier in the grid adds 0.5 s before this cell moves.
                    // With two prize boxes ahead of it, a cell waits 1.0 s.
                    float waitDuration = specialPrizeIndex * 0.5f;

                    questRewardSequence.WaitFor(waitDuration);

                    ZTween.Group questRewardMoveGroup = questRewardSequence.AddGroup();
                    questRewardMoveGroup.MoveToX(child.gameObject, Vector3.one * tweenTargetPos.x, animDuration, ZTween.Ease.EaseInBack);
                    // X moves over the full 0.5 s. Y moves over 0.25 s, with half the duration
                    // passed as its last argument.
                    questRewardMoveGroup.MoveToY(child.gameObject, Vector3.one * tweenTargetPos.y, animDuration / 2, ZTween.Ease.EaseInExpo, animDuration / 2);

                    _tweenSequenceList.Add(questRewardSequence);
                }

                // Terminate runs on a fixed 1.5 s timer, not when the tweens end. Any sequence
                // still running is reset in Cleanup.
                Invoke("Terminate", 1.5f);
            }
            else
            {
                Terminate();
            }
        }
    }

    private void OnTransitionComplete(object data)
    {
        Terminate();
    }

    protected virtual void Terminate()
    {
        _isClosing = true;
        Cleanup();

        if (_action != null)
        {
            _action();
        }

        // Listeners such as quest HUD widgets learn of completion only after the callback has run.
        TormeVexNotifications.RaiseQuestEvent(_quest.id, SVQuestEventType.COMPLETE);

        if (_isClosing && gameObject != null)
        {
            SVUIManager.Instance.CloseDialog(gameObject);
        }

		if(SVLevelManager.Instance.Level == 4 && (FTUEManager.IsFTUEActive()))
		{
			// work list bug work around: We have to wait for all of the handlers 
			// for the Quest complete event.  Then process the next quest, which 
			// SHOULD have an available quest given there is a work list at level 4,
			// Level 4 can only be completed by the work list.

			SVQuestManager questManager = SVQuestManager.Instance;
			questManager.ProcessAllQuests();

			List<ProtoQuest> visibleQuests = questManager.GetVisibleQuests();
			if(visibleQuests.Count > 0)
			{
				questManager.ShowDialog(visibleQuests[0], null);
				// Marks that a new quest dialog is now showing, so OnDestroy leaves the HUD
				// dispersed.
				_showDialog = true;
			}
		}
    }

    private void Cleanup()
    {
        if (_tweenSequenceList != null)
        {
            foreach (ZTween.Sequence seq in _tweenSequenceList)
            {
                // Resetting each sequence stops the reward tweens when the dialog closes before
                // they finish.
                seq.Reset();
            }
        }

        if (_heroObject != null)
        {
            Destroy(_heroObject);
            _heroObject = null;
        }
    }
}
