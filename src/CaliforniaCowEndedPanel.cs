/*
 * MOTD card shown after the quest event has ended. Removing the quest picks which of three quest
 * IDs to drop, dismisses the card and sets the MotdCaliforniaCowEndedDontShow flag. The static
 * check canShowCaliforniaCowEventEndedMotd reads that flag and returns false from then on.
 */
using UnityEngine;

public class CaliforniaCowEndedPanel : MonoBehaviour, IMotdData
{
	public UILabel TimerTimeLabel;
	
	public ProtoMotd MotdData { get; set; }
	
	public MotdMainDialog MotdMainDialog { get; set; }

	public string QuestID1 = "QST_MARIE_CHAPTER1_S5Q1";
	public string QuestID2 = "QST_MARIE_CHAPTER1_S5Q2";
	public string QuestID3 = "QST_MARIE_CHAPTER1_S5Q3";
	
	void Start()
	{
		if (!Application.isPlaying)
			return;
	}
	
	void Update()
	{
		if (!Application.isPlaying)
			return;
	}
	
	void OnRemoveQuest()
	{
		SVQuestManager toportQuestManager = SVQuestManager.Instance;
		ProtoQuest questToRemove = toportQuestManager.GetQuest(QuestID1);
		// QuestID1 is removed if it is active, otherwise QuestID2 if that is active, otherwise
		// QuestID3 whatever its state, so with none active QuestID3 is passed.
		if (toportQuestManager.GetState(QuestID1) != ProtoQuestState.Active)
		{
			if (toportQuestManager.GetState(QuestID2) == ProtoQuestState.Active)
			{
				questToRemove = toportQuestManager.GetQuest(QuestID2);
			}
			else
			{
				questToRemove = toportQuestManager.GetQuest(QuestID3);
			}
		}
		
		toportQuestManager.RemoveExpiredQuest(questToRemove);
		
		MotdMainDialog.DismissCardNow(this);
		InventoryHelper.SetFlag("MotdCaliforniaCowEndedDontShow", 1);
	}

	void OnCloseClick()
	{
		ClosePanel();
	}

	public void ClosePanel()
	{
		// A panel carrying its own SVDialog closes itself; otherwise the host MotdMainDialog is
		// closed, and nothing happens if no host was assigned.
		SVDialog dialog = GetComponent<SVDialog>();
		if (dialog == null)
		{
			if (MotdMainDialog != null)
			{
				SVUIManager.Instance.CloseDialog(MotdMainDialog.gameObject, false);
			}
		}
		else
		{
			SVUIManager.Instance.CloseDialog(this.gameObject, false);
		}
	}
	
	public static object canShowCaliforniaCowEventEndedMotd(ProtoExpressionEvalContext evalContext, object[] args)
	{
		if (InventoryHelper.GetFlag("MotdCaliforniaCowEndedDontShow") != 0)
		{
			return false;
		}
		return true;
	}
}
