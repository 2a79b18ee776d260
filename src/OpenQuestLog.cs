public class OpenQuestLog : PelneVexActionController
{
    private string questId;
    private bool showArrow;
    private UnityEngine.GameObject questLogDialog;

	public OpenQuestLog(PelneVexAction data) : base(data) 
	{
        questId = data.param1;  
        showArrow = GetBool(data.param2);
    }

    public override void Start()
    {
        // Set which quest is to be selected when the Quest Log dialog is opened
        ProtoQuest quest = SVQuestManager.Instance.GetQuest(questId);
        if(quest != null)
        {
            QuestLog.SetLastSelectedQuest(quest);
        }

        // Handler for when the Quest Log dialog opens.
        QuestLog.OnQuestLogOpen += QuestLogOpenHandler;

        // open the quest log
        questLogDialog = SVUIManager.Instance.OpenDialogByName("QuestLog");

        // Mark the action complete
        _isComplete = true;
    }

    private void QuestLogOpenHandler(string defaultQuestId)
    {
        if(showArrow && questLogDialog != null)
        {
            // Find the cell displaying the specified quest and put an arrow over it
            foreach(QuestLogCell cell in questLogDialog.GetComponentsInChildren<QuestLogCell>())
            {
                // Every cell for this quest gets an arrow.
                if(cell.Quest.id == questId)
                {
                    ShowUIArrowAction.ShowUIArrow(cell.gameObject.name, BouncyArrow.ArrowDirection.Down);
                }
            }
        }

        // Un-set the handler since we're done with it
        QuestLog.OnQuestLogOpen -= QuestLogOpenHandler;
    }
}
