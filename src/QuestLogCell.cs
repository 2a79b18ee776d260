/*
 * Draws one quest log row: the giver's head or an icon, task icons with checkmarks, the reward
 * icon and amount, status groups, and a countdown or expiry timer. SetQuest builds the whole view
 * from a quest, and UpdateQuest just calls it again. SetAlerts picks the status groups from the
 * new-alert, completion and counting-down state. Update refreshes the timer text every frame while
 * a timer or countdown group is active. Two timer variants exist, and the properties choose one by
 * whether the quest still has a "newQuest" alert. Clicks reach the Click event except while the
 * quest is counting down to expire.
 */
using System;
using System.Linq;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;


public class QuestLogCell : SVTouchGridCell {
	public UISprite Icon;
	public GameObject BackgroundContainer;
	
	public GameObject InProgressGroup;
	public GameObject CompleteGroup;
	public GameObject ScaleGroup;
	public GameObject ExpiredGroup;
	public GameObject ComingSoonGroup;
	public GameObject CountdownGroup;
	public GameObject RewardGroup;
	public GameObject HeadContainer;
	public GameObject StoryMomentIcon;
	public GameObject RUXGroup;	
	
	
	/// <summary>
	/// Matched by index with TaskCheckmarks, which must be at least as long as this array.
	/// </summary>
	public GameObject[] TaskIcons;
	
	public GameObject[] TaskCheckmarks;
	public GameObject RewardIcon;
	public UILabel RewardAmount;
	public GameObject AlertBadge;
	public UILabel InProgressLabel;
	
	public GameObject NewQuestTimerGroup;
	public UILabel NewQuestTimerTimeLabel;
	public UISprite NewQuestTimerSprite;
	
	public GameObject OldQuestTimerGroup;
	public UILabel OldQuestTimerTimeLabel;
	public UISprite OldQuestTimerSprite;
	
	public UILabel CountdownTimeLabel;
	
	public event Action<QuestLogCell> Click;
	
	public ProtoQuest Quest { get; private set; }
	
	ProtoQuestState _lastState;
	
	/// <summary>
	/// The spawned head. It is destroyed before a new one is made, so repeated SetQuest calls do
	/// not stack heads.
	/// </summary>
	GameObject _heroObject;
	
	public GameObject TimerGroup
	{
		// Chosen again on each access, so removing the quest's "newQuest" alert switches which
		// group these properties return.
		get { return isQuestNew() ? NewQuestTimerGroup : OldQuestTimerGroup; }
	}
	
	public UILabel TimerTimeLabel
	{
		get { return isQuestNew() ? NewQuestTimerTimeLabel : OldQuestTimerTimeLabel; }
	}
	
	public UISprite TimerSprite
	{
		get { return isQuestNew() ? NewQuestTimerSprite : OldQuestTimerSprite; }
	}
	
	public void SetQuest(ProtoQuest quest)
	{
		if (quest == null)
		{
			// A null quest only fades the cell's alpha to 0.1 over 0.25s and leaves its content as
			// it was.
			UIHelper.TweenAlphaRecursive(gameObject, 0.1f, 0.25f, -1f);
			return;
		}
		
		// Both variants are hidden first. ShowTimer later enables only the current one.
		NewQuestTimerGroup.SetActive(false);
		OldQuestTimerGroup.SetActive(false);
		
		Quest = quest;
		_lastState = quest.runtimeState;
		
		SetAlerts(quest);
		ProtoHero hero = PelneVexDatabase.GetDataByTypeAndId<ProtoHero>(quest.giverName);
		if (hero != null) 
		{
			GameObject heroPrefab = SVAssetManager.Load<GameObject>(hero.visualHeadUI);
			if (heroPrefab != null && HeadContainer != null)
			{
				if(_heroObject != null)
				{
					Destroy(_heroObject);
				}
				
				_heroObject = Instantiate(heroPrefab) as GameObject;
				_heroObject.transform.parent = HeadContainer.transform;
				
				_heroObject.transform.localPosition = heroPrefab.transform.localPosition;
				_heroObject.transform.localRotation = heroPrefab.transform.localRotation;
				_heroObject.transform.localScale = heroPrefab.transform.localScale;
			}
			else
			{
				// The plain hero icon is used when there is no head prefab or no container.
				UIHelper.SetIcon(hero.icon, Icon);
			}
		}
		else
		{
			UIHelper.SetIcon(quest.questIcon, Icon);
		}
		
		if (BackgroundContainer != null && !string.IsNullOrEmpty(Quest.questLogCellBackground))
		{
			UISprite bg = UIHelper.SetIcon(Quest.questLogCellBackground, BackgroundContainer);
			// The override scales only x and y. For example, 1.5 turns (2,2,1) into (3,3,1).
			if (bg != null && Quest.questLogCellBGScaleOverride > 0)
			{
				Vector3 s = bg.transform.localScale;
				s.x *= Quest.questLogCellBGScaleOverride;
				s.y *= Quest.questLogCellBGScaleOverride;
				bg.transform.localScale = s;
			}
		}

		bool watchToEarn = false;
		bool timerExpired = Quest.IsCountingDownToExpire();
		bool questComplete = SVQuestManager.Instance.CheckQuest(quest);
		
		// Loops over icon slots, not tasks. Extra slots get their checkmark hidden, and tasks
		// beyond the slot count are not shown.
		for (int x = 0; x < TaskIcons.Count(); x++)
		{
			UIHelper.RemoveAllChildren(TaskIcons[x]);
			
			if (x < quest.tasks.Count())
			{
				ProtoQuestTask questTask = quest.tasks[x];
				if (questTask.type == QuestTaskType.WatchToEarn)
					watchToEarn = true;

				// A task shows as done when its progress reached its amount, or when the whole
				// quest is complete or counting down. For example, 3 of 5 in a complete quest
				// shows at half alpha with a checkmark.
				bool complete = questTask.runtimeProgress >= questTask.amount || timerExpired || questComplete;
				UISprite taskIcon = UIHelper.SetIcon(questTask.icon, TaskIcons[x]);
                if(taskIcon != null)
                {
                    taskIcon.alpha = complete ? 0.5f : 1f;
                }
				TaskCheckmarks[x].SetActive(complete);
			}
			else
			{
				TaskCheckmarks[x].SetActive(false);
			}
		}
		
		// Runs after SetAlerts, so this text replaces the "New" status.
		if (watchToEarn)
			InProgressLabel.text = ZLoc.T("Dialogs", "WatchToEarn_QuestLogCell_Status");
		
		
		UIHelper.RemoveAllChildren(RewardIcon);
		if (quest.rewards.Count() > 0)
		{
			RewardIcon.SetActive(true);
			string icon = Quest.rewardIconOverride;
			// Counting-down quests ignore the icon override and show the first reward item's icon.
			// An unknown item gives an empty icon name.
			if (string.IsNullOrEmpty(icon) || timerExpired)
			{
				ProtoInventoryItem reward = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(quest.rewards[0].item);
				icon = reward != null ? reward.Icon : string.Empty;
			}
			UIHelper.SetIcon(icon, RewardIcon);
			// Shows only the first reward's amount. It is hidden when an override icon or text
			// exists, unless the quest is counting down.
			if (timerExpired || (string.IsNullOrEmpty(Quest.rewardIconOverride) && string.IsNullOrEmpty(Quest.rewardTextOverride)))
			{
				RewardAmount.text = ZLoc.T2("Dialogs", "QuestLogCell_RewardAmount", new object[] { "amount", quest.rewards[0].amount });
				RewardAmount.gameObject.SetActive(true);
			}
			else
			{
				RewardAmount.gameObject.SetActive(false);
			}
		}
		else
		{
			RewardIcon.SetActive(false);
			RewardAmount.gameObject.SetActive(false);
		}
		
		// A timer appears only for quests with both startAfter and finishBy, or with a positive
		// duration.
		if ((quest.startAfter != null && quest.finishBy != null) || quest.durationSeconds > 0)
		{
			if (!timerExpired)
			{
				ShowTimer();
				UpdateTimerLabel();
			}
			else
			{
				ShowTimer(false);
			}
		}
		else
		{
			ShowTimer(false);
		}
		
		StoryMomentIcon.SetActive(quest.isStoryMoment);
	}
	
	public bool isQuestNew()
	{
		if (Quest == null)
			return false;
		
		return SVAlertManager.Instance.AlertExistsForIdAndCategory(Quest.id, "newQuest");
	}
	
	void SetAlerts(ProtoQuest quest)
	{
		bool alert = SVAlertManager.Instance.AlertExistsForIdAndCategory(quest.id, "newQuest");
		bool q = SVQuestManager.Instance.CheckQuest(quest);
		bool timerExpired = quest.IsCountingDownToExpire();

			
		// Complete or counting-down quests never show the new badge.
		if (q || timerExpired)
			alert = false;

		if (alert)
		{
			InProgressLabel.text = ZLoc.T("Dialogs", "QuestLogCell_New");
			AlertBadge.SetActive(true);
		}
		else
		{
			InProgressLabel.text = string.Empty;
			AlertBadge.SetActive(false);
		}
		// Complete shows CompleteGroup and RewardGroup. In progress shows InProgressGroup.
		// Counting down shows only CountdownGroup and hides ScaleGroup.
		CompleteGroup.SetActive(q && !timerExpired);
		InProgressGroup.SetActive(!q && !timerExpired);
		CountdownGroup.SetActive(timerExpired);
        ScaleGroup.SetActive(!timerExpired);
		RewardGroup.SetActive(q && !timerExpired);
		if (ExpiredGroup != null)
			ExpiredGroup.SetActive(false);
		if (ComingSoonGroup != null)
			ComingSoonGroup.SetActive(false);
		if (RUXGroup != null)
			RUXGroup.SetActive(false);
	}
	
	public void UpdateQuest(ProtoQuest quest)
	{
		SetQuest(quest);
	}
	
	void Update()
	{
		if (TimerGroup.activeSelf || CountdownGroup.activeSelf)
			UpdateTimerLabel();
	}

	void ShowTimer(bool show = true)
	{
		if (TimerGroup != null && TimerTimeLabel != null)
		{
			TimerGroup.SetActive(show);
			TimerTimeLabel.gameObject.SetActive(show);
            
            if(Quest.timerIcon != null)
            {
                TimerSprite.SetSprite(Quest.timerIcon);
            }
		}
	}
	
	void UpdateTimerLabel()
	{
		bool q = SVQuestManager.Instance.CheckQuest(Quest);
		
		// Seconds are clamped at 0. A quest whose expires() is 0 never counts as expired here.
		int seconds = Mathf.Max(0, (int)SVTime.SecondsUntil(Quest.expires()));
		bool expired = (seconds <= 0 && Quest.expires() > 0);
		
		string text = string.Empty;
        if (TimerTimeLabel != null || CountdownTimeLabel != null)
        {

            string time = SVTime.SecondsAsFormattedString(seconds, 2, "dhms%");
            // An empty formatted time becomes "0s".
            if (string.IsNullOrEmpty(time))
                time = "0s";
            time = time.Trim();

            if(expired)
            {
                // Once expired, dynamic quests show "coming soon" text and the others show
                // "expired" text.
                text = Quest.isDynamic ? ZLoc.T2("Dialogs", "QuestLogCell_ComingSoon", new object[0]) : ZLoc.T2("Dialogs", "QuestLogCell_Expired", new object[0]);
            }
            else
            {
                text = ZLoc.T2("Dialogs", "QuestLogCell_Timer", new object[] { "time", time });
            }
		}
		
		// Each label changes only while its own group is active.
		if (CountdownTimeLabel != null && CountdownGroup.activeSelf)
		{
			CountdownTimeLabel.text = text;
		}
		
		if (TimerTimeLabel != null && TimerGroup.activeSelf)
		{
			TimerTimeLabel.text = text;
			if(!Quest.isDynamic)
			{
				if (ExpiredGroup != null)
					ExpiredGroup.SetActive(!q && expired);
			}
			else
			{
				if (ComingSoonGroup != null)
				 	ComingSoonGroup.SetActive(!q && expired);
			}
		}
		
		if (RUXGroup != null)
			RUXGroup.SetActive(Quest.questLine == RUXManager.RUXQuestId);
		
		// The timer hides once the quest is complete or counting down, and after that Update
		// refreshes only through CountdownGroup.
		if (q || (Quest.IsCountingDownToExpire() && TimerGroup.activeSelf))
		{
			ShowTimer(false);
		}
	}
				
	public override void OnPress(bool pressed)	{}
	public override void OnHeld()		{}
	public override void OnClick()
	{
		// Counting-down quests ignore taps.
		if(Click != null && !Quest.IsCountingDownToExpire())
		{
			Click(this);
		}
	}
	
	public void SetSelectedEffects(bool selected, float tweenDuration)
	{
		if (Quest != null && ScaleGroup != null)
		{
			// The selected cell tweens to 1.2 times its scale, and the others return to 1.
			TweenScale.Begin(ScaleGroup.gameObject, tweenDuration, selected ? Vector3.one * 1.2f : Vector3.one);
		}
	}
}
