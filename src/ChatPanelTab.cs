/*
 * Chooses the tab's content from the alliance state. Awake builds a locked, no-club or full chat
 * prefab under targetPrefabParent. Update swaps locked content for real content once alliances are
 * unlocked and social channels exist, provided this tab is active and its content is showing.
 * SetStatus controls when the chat alert badge listens.
 */
using UnityEngine;

///Custom class to swap out guest book for a locked variation if no alliance.
[RequireComponent(typeof(SVTab))]
public class ChatPanelTab : GameSettingsTab
{
    public GameObject targetPrefabNoClub;
    public GameObject targetPrefabLocked;
    public AllianceChatAlertBadge ChatAlertBadge;

    /// <summary>
    /// Stays true only when Awake built the locked prefab or built nothing, and lets Update swap
    /// the content at most once.
    /// </summary>
    bool isLocked = true;

    #region standard methods
    private void Awake()
    {
        allTabs = transform.parent.GetComponentsInChildren<GameSettingsTab>(true);
        tab = GetComponent<SVTab>();

        // Create the target prefab that we want to instantiate
        if (target == null && targetPrefab != null)
        {
            // If alliances are locked but no locked prefab is set, control reaches the else branch
            // and builds the full prefab.
            if(targetPrefabLocked != null && !AllianceManager.IsUnlocked)
            {
                target = NGUITools.AddChild(targetPrefabParent, targetPrefabLocked);
            }
            else if(AllianceManager.IsUnlocked && AllianceManager.CurrentAlliance == null)
            {
                isLocked = false;
                target = NGUITools.AddChild(targetPrefabParent, targetPrefabNoClub);
            }
            else
            {
                isLocked = false;
                target = NGUITools.AddChild(targetPrefabParent, targetPrefab);
            }
        }
    }

    public void Update ()
    {
       if(AllianceManager.IsUnlocked && isLocked && Legacy.Wellezo.Dravalin.WellezoMiSocial.AnyChannels() && target.activeSelf && tab.IsActive)
        {
            isLocked = false;
            // Deactivates the previous content, without destroying it, before adding the
            // replacement.
            NGUITools.SetActiveChildren(targetPrefabParent, false);
            if(AllianceManager.CurrentAlliance != null)
            {
                ChatAlertBadge.ListenForChatChanges(false);
                target = NGUITools.AddChild(targetPrefabParent, targetPrefab);
            }
            else
            {
                target = NGUITools.AddChild(targetPrefabParent, targetPrefabNoClub);
            }
        }
    }

    public override void SetStatus(bool status)
    {
        base.SetStatus(status);
        if (ChatAlertBadge != null && AllianceManager.IsUnlocked)
        {
            // The badge listens while the tab is deselected or while no social channels exist.
            ChatAlertBadge.ListenForChatChanges(!status || !Legacy.Wellezo.Dravalin.WellezoMiSocial.AnyChannels());
        }
    }
    #endregion  // standard methods
}
