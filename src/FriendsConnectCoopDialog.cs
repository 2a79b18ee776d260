/*
 * Runs a connect dialog with Google Play, Facebook and Game Center buttons. Start disperses the
 * HUD, shows an optional message, hides the Game Center button and shows the Google Play one.
 * Setup gives all three buttons the same callback. OnDestroy resets the HUD and reports the two
 * close flags to OnClose.
 */
using UnityEngine;
using System;

public class FriendsConnectCoopDialog : MonoBehaviour
{
    public delegate void OnCloseDelegate(bool connectButtonClicked, bool incentivizedConnect);

    public UILabel Message;

    [HideInInspector]
    public string messageText;

    [HideInInspector]
    public bool onlyFacebook;

    [HideInInspector]
    public bool connectButtonClicked = false;

    [HideInInspector]
    public bool incentivizedConnect = false;

    public OnCloseDelegate OnClose;

    public ButtonConnectToGooglePlay connectGPlusButton;

    public ButtonConnectToFacebook connectFBButton;

    public ButtonConnectToGameCenter connectGCButton;
    
	void Start()
	{
        BouncyArrow.RemoveArrow();
        HUDTween.RaiseTween(HUDTweenType.disperse, null);
        // messageText has to be set before Start runs. It is applied only when it is non-empty and
        // a label is assigned.
        if (!String.IsNullOrEmpty(this.messageText) && this.Message != null) 
        {
            this.Message.text = this.messageText;
        }

        this.connectGCButton.gameObject.SetActive(false);
        this.connectGPlusButton.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// All three buttons share one callback, including the Game Center button that Start hides.
    /// </summary>
    public void Setup(Action<bool> callback)
    {
        this.connectGPlusButton.callback = callback;
        this.connectFBButton.callback = callback;
        this.connectGCButton.callback = callback;
    }
    
    void OnDestroy()
    {
        HUDTween.RaiseReset(HUDTweenType.disperse, null);
        // Both flags default to false and are reported as they stand when the dialog is destroyed.
        if (OnClose != null) 
        {
            OnClose(connectButtonClicked, incentivizedConnect);
        }
    }
}
