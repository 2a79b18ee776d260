/*
 * Backs the challenge tab of a co-op event. Initialize stores the event context, and the getters
 * combine its proto event definition, the CoopChallengeManager's live challenge records and the
 * player's current alliance into lists, counts and 0..1 progress values. Row view models for each
 * challenge read this tab's getEventContext to find the current theme. The chat button closes this
 * dialog and opens the community dialog. It also subscribes a one-shot handler that selects the
 * club tab when that dialog starts and then unsubscribes itself.
 */
using System.Linq;
using UnityEngine;

[Unbindable]
public class CoopEventV2_ChallengeTabViewModel : ViewModelBase
{
	private CoopEventV2Manager.EventContext _eventContext;
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		// Requires a single EventContext; otherwise _eventContext stays null and every getter
		// returns its empty default.
		if (models.Length != 1 || !(models[0] is CoopEventV2Manager.EventContext))
		{
			LogError(string.Format("Expecting {0} arguments: [IEventTypeV2Context]", 1));
			return;
		}
		_eventContext = models[0] as CoopEventV2Manager.EventContext;
		if (_eventContext == null)
		{
			LogError("Initialize: Cannot get event context for event");
			return;
		}
	}

	public CoopChallenge[] getCoopChallenges
	{
		get 
		{
			if (_eventContext == null) 
			{
				return null;
			}
			ProtoCoopEventV2 protoV2 = _eventContext.ProtoEventV2 as ProtoCoopEventV2;
			if (protoV2 == null)
			{
				return null;
			}

			// Holds one entry per challenge defined in the proto, in proto order. A challenge with
			// no live record gets a fresh CoopChallenge built from its proto, so the array has no
			// null entries.
			CoopChallenge[] challengeList = new CoopChallenge[protoV2.challenges.Length];
			for (int i = 0; i < challengeList.Length; ++i)
			{
				challengeList[i] = CoopChallengeManager.Instance.getChallengeByGroupAndId(_eventContext.ID, protoV2.challenges[i].challengeId);
				if (challengeList[i] == null)
				{
					challengeList[i] = new CoopChallenge(protoV2.challenges[i], _eventContext.ID);
				}	
			}
			return challengeList; 
		}
	}

	public IEventTypeV2Context getEventContext
	{
		get
		{
			return _eventContext;
		}
	}

	public bool isCooldownState
	{
		get
		{
			if(_eventContext == null)
			{
				return false;
			}
			EventTypeV2Manager manager = _eventContext.manager;
			if(manager == null)
			{
				return false;
			}
			// Cooldown is detected by the type of the manager's current state object, not by
			// timers.
			if(manager.GetState() is CoopEventV2CoolDownState)
			{
				return true;
			}
			return false;
		}
	}

	public int getChallengesCompleted
	{
		get
		{
			if (_eventContext == null) 
			{
				return 0;
			}
			ProtoCoopEventV2 protoV2 = _eventContext.ProtoEventV2 as ProtoCoopEventV2;
			if (protoV2 == null)
			{
				return 0;
			}
			// The count comes from the manager by proto event id, not from the challenges built in
			// getCoopChallenges.
			return CoopChallengeManager.GetNumberOfCoopChallengesWon(protoV2.id);
		}
	}

	public int getTotalChallenges
	{
		get
		{
			if (_eventContext == null) 
			{
				return 0;
			}
			ProtoCoopEventV2 protoV2 = _eventContext.ProtoEventV2 as ProtoCoopEventV2;
			if (protoV2 == null)
			{
				return 0;
			}
			return protoV2.challenges.Length;
		}
	}

	public float getMegaPrizeProgress
	{
		get
		{
			if (_eventContext == null) 
			{
				return 0;
			}
			ProtoCoopEventV2 protoV2 = _eventContext.ProtoEventV2 as ProtoCoopEventV2;
			if (protoV2 == null)
			{
				return 0;
			}
			
			int numberOfGoalScoreWon = 0;
			ProtoCoopChallenge[] challenges = protoV2.challenges;
			foreach(ProtoCoopChallenge challenge in challenges)
			{
				CoopChallenge coopChallenge = CoopChallengeManager.Instance.getChallengeByGroupAndId(_eventContext.ID, challenge.challengeId);
				// A challenge counts only when it has a live record, a positive goal and a co-op
				// score above that goal. For example, 2 such challenges out of 5 give 0.4.
				if (coopChallenge != null && coopChallenge.goalScore > 0 && coopChallenge.CurrentCoopScore > coopChallenge.goalScore)
				{
					numberOfGoalScoreWon++;
				}
			}

			return Mathf.Max(0, Mathf.Min(1, (float)numberOfGoalScoreWon / (float)challenges.Length)); 
		}
	}

	public int getBonusQuestTotal
	{
		get 
		{ 
			if (_eventContext == null) 
			{
				return 0;
			}
			ProtoQuestTask tmpProtoQuestTaks = _eventContext.CurrentBonusQuestTask;
			if (tmpProtoQuestTaks == null)
			{
				return 0;
			}
			return tmpProtoQuestTaks.amount; 
		}
	}

	public float getBonusQuestProgress
	{
		get 
		{ 
			if (_eventContext == null) 
			{
				return 0;
			}
			ProtoQuestTask tmpProtoQuestTaks = _eventContext.CurrentBonusQuestTask;
			if (tmpProtoQuestTaks == null)
			{
				return 0;
			}
			// Runtime progress over the task's required amount, clamped to 0..1. For example, 3 of
			// 10 gives 0.3.
			return Mathf.Max(0, Mathf.Min(1, (float)tmpProtoQuestTaks.runtimeProgress / (float)tmpProtoQuestTaks.amount)); 
		}
	}

	public string getCoopName
	{
		get 
		{ 
			if (AllianceManager.CurrentAlliance == null) 
			{
				return string.Empty;
			}
			return AllianceManager.CurrentAlliance.Name; 
		}
	}

	public int getNumberOfCoopMembers
	{
		get 
		{ 
			if (AllianceManager.CurrentAlliance == null) 
			{
				return 0;
			}
			return AllianceManager.CurrentAlliance.Members.Count; 
		}
	}
	
	public string getCoopIcon
	{
		get 
		{ 
			if (AllianceManager.CurrentAlliance == null) 
			{
				return string.Empty;
			}
			return AllianceManager.CurrentAlliance.BannerIcon; 
		}
	}

	public bool isBonusQuestCompleted
	{
		get
		{
			if (_eventContext == null) 
			{
				return false;
			}
			return _eventContext.IsBonusQuestComplete;
		}
	}

    #region Coop Chat

    void CoopChatTabSelect()
    {
        if (CommunityDialog.Instance != null && CommunityDialog.Instance.FarmClubTab != null)
        {
            CommunityDialog.Instance.FarmClubTab.Select();
        }

        // Removing the handler inside itself limits the tab selection to once per button click.
        CommunityDialog.OnCommunityDialogStarted -= CoopChatTabSelect;
    }

    public void OnCoopChatButtonClicked()
    {
        // Closes the enclosing dialog before opening the community dialog. The handler is attached
        // only if that dialog opened, and it fires when the dialog reports it has started.
        SVUIManager.Instance.CloseDialog(NGUITools.FindInParents<SVDialog>(this.gameObject).gameObject);

        CommunityDialog dlg = SVUIManager.Instance.OpenCustomDialog<CommunityDialog>();
        if (dlg != null)
        {
            CommunityDialog.OnCommunityDialogStarted += CoopChatTabSelect;
        }
    }
    #endregion

    #region Bonus Quest
    public void OnBonusQuestCollectButtonClicked()
    {
        // Collecting only closes the enclosing dialog here.
        SVUIManager.Instance.CloseDialog(NGUITools.FindInParents<SVDialog>(this.gameObject).gameObject);
    }
    #endregion

}
