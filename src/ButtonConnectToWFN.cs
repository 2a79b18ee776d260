using UnityEngine;

public class ButtonConnectToWFN : SVButtonAction
{
	public SVDialog parentDialog;

	protected override void PerformAction()
	{
		// Connects with a null callback, so the caller gets no result notification.
		base.PerformAction();
		
		if(parentDialog != null)
		{
			//Noone should be using this dialog at this point, so dont need to go through the queue
			SVUIManager.Instance.CloseDialog(parentDialog.gameObject);
		}

		// Unlike the other connect buttons, there is no online check here.
		SocialManager sm = SocialManager.Instance;

		if(sm != null)
		{
			sm.Connect(Legacy.Wellezo.Dravalin.ZDKSNID.WellezoWithFriends, null); 
		}
	}
}
