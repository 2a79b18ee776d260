/*
 * Starts a Google Games connection through the social manager when tapped, passing the stored
 * callback, or shows a five-second connectivity toaster when offline.
 */
using UnityEngine;

public class ButtonConnectToGooglePlay : SVButtonAction
{
    public SVDialog parentDialog;
    public System.Action<bool> callback;

    protected override void PerformAction()
    {
        base.PerformAction();

        SocialManager sm = SocialManager.Instance;

        if(!NetStatus.IsOnline())
        {
            ToasterHelper.ShowMDSToaster(5f);
        }
        else if(sm != null)
        {
            sm.Connect(Legacy.Wellezo.Dravalin.ZDKSNID.GoogleGames, this.callback); 
        }
    }
}
