/*
 * On tap, opens the quest log dialog, except that with exactly one visible quest it goes straight
 * to that quest's dialog. Zero or several visible quests both open dialogPrefab.
 */
using System.Collections.Generic;


public class TapOpenQuestLog : SVTouchBehavior
{
    public SVDialog dialogPrefab;

    public override bool OnTouch(SVGestureEvent gesture)
    {
        if (gesture is SVTapEvent)
        {
            OpenDialog();
            return true;
        }
        return false;
    }

    private void OpenDialog()
    {
        SVQuestManager questManager = SVQuestManager.Instance;
        List<ProtoQuest> visibleQuests = questManager.GetVisibleQuests();
        if (visibleQuests.Count == 1)
        {
            questManager.ShowDialog(visibleQuests[0]);
        }
        else
        {
            SVUIManager.Instance.OpenDialog(dialogPrefab);
        }
    }
}
