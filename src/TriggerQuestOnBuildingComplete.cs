/*
 * Starts a quest when the building on this object finishes construction. It listens to the global
 * construction-complete notification, ignores other proto instance names, and starts questId only
 * when the MultiStageBuilding here reports Complete and the quest is still Idle.
 */
using UnityEngine;

public class TriggerQuestOnBuildingComplete : MonoBehaviour
{
  private MultiStageBuilding msb;
  public string questId;

  private void Awake()
  {
    SVGameNotifications.BuildingConstructionComplete += HandleBuildingConstructionComplete;
  }

  private void OnDestroy()
  {
    SVGameNotifications.BuildingConstructionComplete -= HandleBuildingConstructionComplete;
  }

  private void HandleBuildingConstructionComplete(string itemId)
  {
    // Every instance hears every completion, so the id check ties each quest to its own building.
    string ourItemId = this.gameObject.GetComponent<SVDataScript>().ProtoInstanceName;
    if (itemId != ourItemId)
    {
      return;
    }

    this.msb = this.GetComponent<MultiStageBuilding>();
    if((this.msb!= null) && (this.questId != null))
    {
      if (this.msb.Complete)
      {
        SVQuestManager questManager = SVQuestManager.Instance;
        if(questManager.GetState(questId) == ProtoQuestState.Idle)
        {
          ProtoQuest proto = questManager.GetQuest(this.questId);
          if (proto != null)
          {
            FTUEManager.objectThatSpawned = this.gameObject.name;
            questManager.StartQuest(proto, false);
          }
        }
      }
    }
  }
}
