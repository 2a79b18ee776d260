/*
 * Opens the castle keep dialog on its achievements tab. The opening is deferred: a delegate is
 * added to the dialog manager, and then every open dialog is closed.
 */
using UnityEngine;

public class ButtonOpenAchievements : SVButtonOpenDialog
{
    protected override void OpenDialog()
    {
        System.Action closeDialogAction = delegate
        {
            GameObject dialog = SVUIManager.Instance.OpenDialog(dialogPrefab, -1);
            CastleKeepDialog castleDialog = dialog.GetComponent<CastleKeepDialog>();
            if (castleDialog != null)
            {
                castleDialog.Setup();
                // The tab is selected and also stored as the dialog's default tab only while
                // achievements are enabled.
                if (CastleKeepDialog.AchievementsEnabled)
                {
                    GameSettingsTab achievementTab = castleDialog.achievementsTab;
                    if (achievementTab != null)
                    {
                        achievementTab.Select();
                        castleDialog.defaultTab = achievementTab;
                    }

                }
            }
        };
        DialogManager.Instance.Add(closeDialogAction);


        TormeVexNotifications.RaiseSound("sndTap");
        SVUIManager.Instance.CloseAllDialogs();
    }
}
