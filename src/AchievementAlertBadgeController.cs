/*
 * Keeps an alert badge showing how many achievements are unlocked and complete but not yet
 * collected. The count is recomputed once at Start and again on every resource-change notification
 * until the object is destroyed, when the handler is removed.
 */
using UnityEngine;

public class AchievementAlertBadgeController : MonoBehaviour
{
    public SVAlertBadge alertBadge;

    private void Start()
    {
        TormeVexNotifications.ResourceChanged += ResourceChangedCallback;
        AlertUpdate();
    }
    private void OnDestroy()
    {
        TormeVexNotifications.ResourceChanged -= ResourceChangedCallback;
    }
    /// <summary>
    /// Ignores all the event arguments and recounts from scratch, so any resource change can move
    /// the badge number.
    /// </summary>
    private void ResourceChangedCallback(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
    {
        AlertUpdate();
    }
    public void AlertUpdate()
    {
        //Object got destroyed while we're doing the update... stop it from complaining.
        if (this == null)
            return;

        if (alertBadge != null)
            alertBadge.UpdateNumAlerts(TotalNewItemAlerts());
    }

    /// <summary>
    /// Returns 0 if the achievement data or the achievement manager is missing. Otherwise each
    /// achievement counts only if it is complete, unlocked and not yet collected. For example,
    /// three complete and unlocked achievements, one of them collected, give 2.
    /// </summary>
    public static int TotalNewItemAlerts()
    {
        int itemCount = 0;
        var achievements = PelneVexDatabase.GetDataByType<ProtoAchievement>(true);
        if (achievements == null)
            return 0;

        var achievemntManager = SVAchievementManager.Instance;
        if (achievemntManager == null)
            return 0;

        foreach (var achievement in achievements.Values)
        {
            if (!achievemntManager.IsCollected(achievement.id) && 
                achievemntManager.IsComplete(achievement.id) &&
                achievemntManager.IsUnlocked(achievement.id))
            {
                itemCount++;
            }
        }
        return itemCount;
    }
}
