/*
 * Shows one quest's status: its title, description, an optional countdown, a streak line for
 * dynamic quests, reward slots, one cell per task and the quest giver's art. Setup must run before
 * Start, because Start returns at once while Quest is null. Start builds the whole view once.
 * Update then only refreshes the countdown. A quest notification can close the dialog. OnDestroy
 * undoes the HUD tween, the event subscription and the tutorial arrow, and it invokes Closed,
 * which includes the callback that Setup subscribed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;
using Legacy;
using Legacy.Wellezo.Dravalin;
using System.Linq;

public class QuestStatusDialog : SVQuestDialog
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is true while an instance exists.
	/// </summary>
	public static bool isOpen = false;

	public GameObject CellPrefab;

	public UILabel QuestHeader;
    public UILabel QuestBody;
	public UILabel[] RewardLabels;
	public GameObject[] rewardContainers;

	public GameObject HeroArtContainer;
	
	public ProtoQuest Quest{get;set;}
	
	private SVQuestManager questManager;
	
	public UIGrid taskGrid;
	
	public GameObject CloseButton;

    public GameObject TimerGroup;
    public UILabel TimerLabel;
    public GameObject SpecialGroup;
    public UILabel SpecialLabel;

    /// <summary>
    /// Set in Start when a timer is shown; cleared once the tasks are complete or the time runs
    /// out, after which Update does nothing.
    /// </summary>
    private bool _updateTimer = false;
    
    public event Action Closed;

	public override void Setup(ProtoQuest quest, SVQuestDialogType dialogType, Action closeCallback)
	{
		Quest = quest;
		
		// A completed quest also opens a generic completion notice on top of this dialog.
		if (dialogType == SVQuestDialogType.COMPLETE)
		{
			SVGenericDialog.Open(string.Empty, 
				ZLoc.T("Dialogs", "QuestComplete_Body"), 
				ZLoc.T("App", "Okay"), 
				null, null);
		}

        // The callback runs from OnDestroy, whatever closed the dialog.
        this.Closed += closeCallback;
	}
	
	// Use this for initialization
    protected void Awake()
	{
        isOpen = true;
    }
    
    protected void Update()
    {
        if (_updateTimer && this.Quest != null)
        {
            if(Quest.AreTasksComplete())
            {
                this.TimerGroup.SetActive(false);
                _updateTimer= false;
                return;
            }
            // Negative remaining time is clamped to 0, which then takes the hide branch below
            // rather than showing a countdown.
            int timeLeft = Mathf.Max(0, (int)SVTime.SecondsUntil(Quest.expires()));
            // Formats at most two units from days, hours, minutes and seconds.
            string TimeLeftFormatted = SVTime.SecondsAsFormattedString(timeLeft, 2, "dhms%");
            if(string.IsNullOrEmpty(TimeLeftFormatted))
            {
                TimeLeftFormatted = "0s";
            }
            
            TimeLeftFormatted = TimeLeftFormatted.Trim();

            if (timeLeft > 0)
		    {
                this.TimerLabel.text = ZLoc.T2("Quest", "Quest_Timer", new object[]{"time", TimeLeftFormatted});

            }
            else
            {
                this.TimerGroup.SetActive(false);
                _updateTimer = false;
            }
        }
    }
	protected void Start()
    {		
    	if (Quest == null)
		{
			return;
		}
		
		questManager = SVQuestManager.Instance;

	    this.QuestHeader.text = Quest.GetQuestName();
        this.QuestBody.text = Quest.GetQuestDescription(new Dictionary<string,object>() {{"farmName", ZLoc.TN(SocialManager.Instance.FarmName, WellezoMiSocial.Gender)}});

        // Both timer fields are optional; without either, _updateTimer stays false and Update
        // never touches them.
        if(TimerGroup != null && TimerLabel != null)
        {
            bool showTimer = false;
            if(Quest.expires() > 0 && Quest.timeValid())
            {
                showTimer = true;
            }
    	    this.TimerGroup.SetActive(showTimer);
            this._updateTimer = showTimer;
        }

        if(SpecialGroup != null && SpecialLabel != null)
        {
            // For a non-dynamic quest the group is hidden. A dynamic quest whose series is not
            // found leaves the group in its prefab state.
            if(Quest.isDynamic)
            {
                ProtoDynamicQuestSeries series = PelneVexDatabase.GetDataByTypeAndId<ProtoDynamicQuestSeries>(Quest.questLine);
                if(series != null)
                {
                    this.SpecialGroup.SetActive(true);
                    this.SpecialLabel.text = ZLoc.T2("Quest", "DynamicQuest_StreakInfo", 
                        new object[]
                        {
                            "winStreak", InventoryHelper.GetFlag(series.winStreakFlagName),
                            "longestWinStreak", InventoryHelper.GetFlag(series.longestWinStreakFlagName)
                        }
                    );
                }
            }
            else
            {
                this.SpecialGroup.SetActive(false);
            }
        }

	    ProtoQuestReward[] rewards = QuestRewardManager.PeekQuestRewards(Quest);

		int i = 0;
		// Fills only as many slots as all three arrays allow. For example, 4 rewards with 3 labels
		// and 3 containers fill slots 0 to 2, and i ends at 3.
		for (; i < rewards.Length && i < RewardLabels.Length && i < rewardContainers.Length; ++i)
		{
            ProtoQuestReward reward = rewards[i];
            this.RewardLabels[i].gameObject.SetActive(true);
            ILocalizerToken itemNameToken =  ZLoc.TK("Item", reward.item + "_name", string.Empty, reward.amount);
            // The text override applies to slot 0 only. For slot 0, an icon override without a
            // text override hides the label, so only the override icon shows.
            if(!string.IsNullOrEmpty(Quest.rewardTextOverride) && i == 0)
            {
                this.RewardLabels[i].text = ZLoc.T2("Dialogs", Quest.rewardTextOverride, new object[]{"itemName", itemNameToken, "amount", reward.amount});
            }
            else if(!string.IsNullOrEmpty(Quest.rewardIconOverride) && i == 0)
            {
                this.RewardLabels[i].gameObject.SetActive(false);
            }
            else
            {
                this.RewardLabels[i].text = ZLoc.T2("Dialogs", "QuestDialog_Reward", new object[]{"itemName", itemNameToken, "amount", reward.amount});
            }

            if (this.rewardContainers[i] != null)
            {
                string icon = Quest.rewardIconOverride;
                // Slots after 0 ignore the icon override. They look the reward up as an inventory
                // item first, then as a decoration.
                if(string.IsNullOrEmpty(icon) || i > 0)
                {
                    ProtoInventoryItem inventoryItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(reward.item);
                    if (inventoryItem != null)
                    {
                        icon = inventoryItem.Icon;
                    }
                    else
                    {
                        ProtoDecoration decoration = PelneVexDatabase.GetDataByTypeAndId<ProtoDecoration>(reward.item);
                        if (decoration != null)
                        {
                            icon = decoration.icon;
                        }
                    }
                }
                UIHelper.SetIcon(icon, this.rewardContainers[i].GetComponentInChildren<UISprite>(), false);
            }
            
        }

		// Hides unused reward slots. The condition uses ||, so the loop runs to the longer length
		// and each array is indexed only within its own length.
		for (; i < RewardLabels.Length || i < rewardContainers.Length; ++i)
		{
			if (i < rewardContainers.Length && rewardContainers[i] != null)
			{
				rewardContainers[i].SetActive(false);
			}
            if (i < RewardLabels.Length)
            {
                this.RewardLabels[i].gameObject.SetActive(false);
            }
		}
		
		// An idle quest with no duration is started here, before the cells are built.
		if (Quest.runtimeState == ProtoQuestState.Idle && Quest.durationSeconds <= 0)
		{
			// for some reason, the quest may need starting
			questManager.StartQuest(Quest);

		}
				
		// Read after the possible StartQuest call, so it sees any state change that call made;
		// cells of an idle quest get ShowBuyButton false.
		bool questState = Quest.runtimeState == ProtoQuestState.Idle;

		int numTasks = Quest.tasks.Length;
        for (i = 0; i < numTasks; ++i)
		{
			QuestStatusDialogCell cell = NGUITools.AddChild(taskGrid.gameObject, CellPrefab).GetComponent<QuestStatusDialogCell>();
			
			if (cell != null)
			{	
				// Names are zero-padded to four digits, so their alphabetical order matches task
				// order. For example, task 12 becomes "0012", which sorts after "0009".
				cell.gameObject.name = string.Format("{0:0000}", i);

				cell.Quest = Quest;
				cell.Task = Quest.tasks[i];
				// Task indices given to cells are one-based.
				cell.TaskIndex = i + 1;
				cell.ShowBuyButton = !questState;
			}
		}

		// Reposition runs once, after all cells are added.
		taskGrid.Reposition();	
		
		ProtoHero giverHero = PelneVexDatabase.GetDataByTypeAndId<ProtoHero>(Quest.giverName);
		if( giverHero != null )
		{
			GameObject heroPrefab = SVAssetManager.Load<GameObject>(giverHero.GetVisualUI());
			GameObject artCopy = (GameObject)GameObject.Instantiate(heroPrefab);
            // Pose is reset relative to the container, but the prefab's own scale is kept.
            artCopy.transform.parent = HeroArtContainer.transform;
            artCopy.transform.localPosition = new Vector3(0,0,0);
            artCopy.transform.localRotation = Quaternion.identity;
			artCopy.transform.localScale = heroPrefab.transform.localScale;
			if( !string.IsNullOrEmpty(Quest.giverProgressAnimation) )
			{
				AnimationPlayer player = artCopy.GetComponent<AnimationPlayer>();
				if ( player != null )
				{
					player.Play(Quest.giverProgressAnimation, true);
				}
			}
		}
		// Removed in OnDestroy; subscribing here means a dialog whose Quest was null never
		// subscribes.
		TormeVexNotifications.QuestEvent += OnQuestEvent;

        // Reset in OnDestroy unless the quest log is still open.
        HUDTween.RaiseTween(HUDTweenType.disperse, null , 0.5f);

        if(FTUEManager.IsFTUEActive() && CloseButton != null)
        {
            BouncyArrow.AttachArrow(CloseButton, BouncyArrow.ArrowDirection.Right, 0.15f, 0.15f, BouncyArrow.ArrowStyle.Tap);
        }
    }

    protected void OnQuestEvent(string questId, SVQuestEventType eventType)
    {
        // The event's quest id and type are not used; any quest event re-checks this dialog's
        // quest and closes the dialog when CheckQuest returns true.
        if (SVQuestManager.Instance.CheckQuest(Quest))
        {
            SVUIManager.Instance.CloseDialog(gameObject);
        }
    }

    protected void OnBackButton()
    {
        // Flags the quest log to be shown again once this dialog closes.
        QuestLog.goBack = true;
        SVUIManager.Instance.CloseDialog(this.gameObject);
    }
    
    protected void OnDestroy()
    {
        isOpen= false;
		TormeVexNotifications.QuestEvent -= OnQuestEvent;

        if(!QuestLog.isOpen)
        {
            HUDTween.RaiseReset(HUDTweenType.disperse, null , 0.5f);
        }

        if (Closed != null)
        {
            Closed();
        }

        if (FTUEManager.IsFTUEActive())
        {
            BouncyArrow.RemoveArrow();
        }
    }
}
