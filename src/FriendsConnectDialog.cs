/*
 * Runs a connect dialog that disperses the HUD and shows an optional message when it starts. While
 * open, it closes itself whenever the network reports going offline. OnDestroy unsubscribes from
 * the network event, resets the HUD and passes the two close flags to OnClose.
 */
using UnityEngine;
using System;

public class FriendsConnectDialog : MonoBehaviour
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

	// Use this for initialization
	void Start()
	{
        BouncyArrow.RemoveArrow();
        HUDTween.RaiseTween(HUDTweenType.disperse, null);
        if (!String.IsNullOrEmpty(this.messageText) && this.Message != null) 
        {
            this.Message.text = this.messageText;
        }
        
        // This subscription is paired with the removal in OnDestroy. Without that removal, the
        // static event would keep calling this handler after the dialog is gone.
        NetStatus.ConnectionEvent += this.NetStatus_ConnectionEvent;
    }
    
    private void NetStatus_ConnectionEvent(bool online)
    {
        //  Close the dialog if the network connection is lost, since we can't connect
        if (!online)
        {
            // Events reporting that the connection is online are ignored. Only a drop in the
            // connection closes the dialog.
            SVUIManager.Instance.CloseDialog(this.gameObject, false);
        }
    }
    
    void OnDestroy()
    {
        NetStatus.ConnectionEvent -= this.NetStatus_ConnectionEvent;
        HUDTween.RaiseReset(HUDTweenType.disperse, null);
        if (OnClose != null) 
        {
            OnClose(connectButtonClicked, incentivizedConnect);
        }
    }
}
