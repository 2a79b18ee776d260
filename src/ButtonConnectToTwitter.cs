/*
 * A settings button that connects to or disconnects from Twitter. Awake hides it while Twitter is
 * locked, and Start sets the label from whether an access token is cached. PerformAction either
 * deletes the token or starts a connect, keeping _isConnected and the label in step.
 */
using UnityEngine;


public class ButtonConnectToTwitter : SVButtonAction
{
    public SVDialog parentDialog;
    public UILabel buttonLabel;
    public UIButton button;

    private bool _isConnected;

    private void Awake()
    {
        if(!TwitterManager.Instance.IsTwitterUnlocked())
        {
            gameObject.SetActive(false);
        }
    }

    private void Start()
    {
        SetButtonState(TwitterManager.Instance.HasCachedAccessToken());
    }

    private void SetButtonState(bool isConnected)
    {
        _isConnected = isConnected;

        // The flag is stored first; the this == null test covers a component destroyed before a
        // late connect callback arrives.
        if(this == null || buttonLabel == null || buttonLabel == null)
            return;

        if(_isConnected){
            buttonLabel.text = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2("Dialogs", "TwitterConnect_Logout_Button");
        } else {
            buttonLabel.text = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2("Dialogs", "TwitterConnect_Button");
        }
    }

    protected override void PerformAction()
    {
        base.PerformAction();

        if(_isConnected)
        {
            TwitterManager.Instance.DeleteCachedAccessToken();
            SetButtonState(false);
        }
        else if(!NetStatus.IsOnline())
        {
            ToasterHelper.ShowMDSToaster(5f);
        }
        else
        {
            // Stays disabled while the connect runs so another tap can't start a second attempt,
            // and is re-enabled in the callback whether it succeeds or fails.
            if(button != null)
                button.isEnabled = false;

            TwitterManager.Instance.ConnectToTwitter(delegate(bool success)
            {
                if(success)
                    SetButtonState(true);

                if(button != null)
                    button.isEnabled = true;

            }, "settings_dialog");
        }
    }
}
