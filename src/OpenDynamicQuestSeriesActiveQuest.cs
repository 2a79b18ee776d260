/*
 * Shows the status dialog for the active or idle quest of a dynamic quest series, and can hide
 * that dialog's back button. Start shows the quest through SVQuestManager, queued or immediately
 * as param2 says, and remembers its id. DisableBackButton then looks for a QuestStatusDialog
 * showing that quest, first among open dialogs and then among queued ones.
 */
using System.Linq;
using System.Collections.Generic;

[PreserveAttribute(AllMembers = true)]
public class OpenDynamicQuestSeriesActiveQuest : PelneVexActionController
{
    public string seriesId;
    public bool isQueued;
    public bool hideBackButton;
    
    /// <summary>
    /// Set only when a quest was shown. While it is null, the back-button step is skipped.
    /// </summary>
    string questId;
	
	public OpenDynamicQuestSeriesActiveQuest(PelneVexAction data) : base(data)
	{
        seriesId = data.param1;  // which quest series to start.
        isQueued = GetBool(data.param2); // if true, wait for the death of all other dialogs.  False, take our place at the head of the line. 
        hideBackButton = GetBool(data.param5);
    }

	public override void Start()
	{
        bool backButtonFound = false;

        DynamicQuestSeries qs = DynamicQuestSeriesManager.Instance.GetQuestSeriesWithId(seriesId);
        if(qs != null)
        {
            ProtoQuest q = qs.GetActiveOrIdleQuestFromSeries();
            if(q != null)
            {
                SVQuestManager.Instance.ShowDialog(q, null, isQueued);
                questId = q.id;
            }
        }

        if (hideBackButton && questId != null)
        {
             bool backButtonDisabled = DisableBackButton(SVUIManager.Instance.GetOpenDialogs());

                if (!backButtonDisabled)
                {
                    // Runs only if no open dialog matched. It repeats the search over the prefabs
                    // held by the queued dialogs.
                    DisableBackButton(SVUIManager.Instance.GetQueuedDialogs().Select(x => x.Prefab));
                }
        }
        
        _isComplete = true;
	}

	private bool DisableBackButton(IEnumerable<SVDialog> dialogs)
	{
	    foreach (var dialog in dialogs)
	    {
	        QuestStatusDialog statusDialog = dialog.GetComponentInChildren<QuestStatusDialog>();
	        if (statusDialog == null)
	        {
	            continue;
	        }

	        ProtoQuest quest = statusDialog.Quest;
	        if (quest == null || quest.id != questId)
	        {
	            continue;
	        }
            
            UIButton[] buttons = statusDialog.gameObject.GetComponentsInChildren<UIButton>(true);

	        foreach (UIButton button in buttons)
	        {
	            // The back button is found as a UIButton whose parent is named "BackButtonAnchor".
	            // The search includes inactive children, and only the first match is deactivated.
	            if (button != null && button.transform.parent != null &&
	                button.transform.parent.name == "BackButtonAnchor")
	            {
	                button.gameObject.SetActive(false);
	                return true;
	            }
	        }
	    }
	    return false;
	}
}
