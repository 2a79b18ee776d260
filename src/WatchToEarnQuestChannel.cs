/*
 * Closes its own dialog as soon as it starts and, when the reward wheel feature is on, records a
 * view-surfacing stat and opens the quest wheel instead.
 */
using UnityEngine;

[RequireComponent(typeof(SVDialog))]
public class WatchToEarnQuestChannel : MonoBehaviour
{
  void Start()
  {
    // prevent WatchToEarnQuestDialog from ever showing up
    SVUIManager.Instance.CloseDialog (this.gameObject, false);

    // display quest wheel
    if (RewardWheelManager.FEATURE_ON)
    {
      StatManager.Instance.TrackCount ("game_actions", "w2e", AdsPlatformManager.Instance.GetTypeForSlotID("quest"), "view_surfacing", null, "watch_dialog"); 
      RewardWheelManager.Instance.OpenQuestWheelDialog ();
    }
  }
}
