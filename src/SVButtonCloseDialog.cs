/*
 * Button action that raises its own close event, plays the tap sound, then closes the target
 * dialog through SVUIManager, or dismisses all toasters when the target carries SVToaster.
 */
using UnityEngine;

public class SVButtonCloseDialog : SVButtonAction
{
    public GameObject dialogToClose;
    
    public event System.Action OnCloseButtonPressed;
    public void RaiseCloseButtonPressed ()
    {
        if (OnCloseButtonPressed != null)
            OnCloseButtonPressed();
    }
    
    public enum Trigger
    {
        OnClick,
        OnMouseOver,
        OnMouseOut,
        OnPress,
        OnRelease,
    }

    protected override void PerformAction ()
    {
        base.PerformAction();

        RaiseCloseButtonPressed();
        TormeVexNotifications.RaiseSound("sndTap", null);

        // With no dialogToClose set, only the event and sound happen.
        if (dialogToClose != null)
        {
            // if we are closing a toaster, we need to make sure we clean up all toasters
            if (dialogToClose.GetComponent<SVToaster>() != null)
                SVToaster.DismissAllToasters();
            else
                SVUIManager.Instance.CloseDialog(dialogToClose, false);
        }
    }
}
