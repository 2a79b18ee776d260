/*
 * Handles the close button of a message-of-the-day dialog. It raises OnCloseButtonPressed and
 * plays a tap sound. It then closes the main dialog of each IMotdData component on dialogToClose,
 * without showing the next dialog.
 */
using System;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;
public class CloseMOTDButtonAction : SVButtonAction
{
    public GameObject dialogToClose;
    public enum Trigger
    {
        OnClick,
        OnMouseOver,
        OnMouseOut,
        OnPress,
        OnRelease
    }
    
    public event Action OnCloseButtonPressed;

    public void RaiseCloseButtonPressed()
    {
        // With no subscribers the event is null, so the check skips the call.
        if (OnCloseButtonPressed != null)
        {
            OnCloseButtonPressed();
        }
    }

    protected override void PerformAction()
    {
        base.PerformAction();

        // Listeners hear the event before any dialog has closed.
        RaiseCloseButtonPressed();
        
        TormeVexNotifications.RaiseSound("sndTap");
        
        var mbsInClosingDialog = dialogToClose.GetComponents<MonoBehaviour>();
        // Several IMotdData components would each close their own main dialog.
        foreach (var motdComponent in mbsInClosingDialog)
        {
            if (motdComponent is IMotdData)
            {
                var motdDataComponent = motdComponent as IMotdData;
                var motdDialog = motdDataComponent.MotdMainDialog;
                SVUIManager.Instance.CloseDialog(motdDialog.gameObject, showNextDialog: false);
            }
        }
    }
}
