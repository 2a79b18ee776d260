using UnityEngine;

/// <summary>
/// Button that connects the player to Game Center. The sign-in never succeeds here: the
/// callback hears false.
/// </summary>
public class ButtonConnectToGameCenter : SVButtonAction
{
	public System.Action<bool> callback;

	protected override void PerformAction()
	{
		base.PerformAction();
		if (this.callback != null)
		{
			this.callback(false);
		}
	}
}
