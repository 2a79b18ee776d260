/*
 * Opens the silo storage dialog on tap and plays the door open animation. It also listens for
 * dialog-close notifications, so the door closes again when the dialog with id "Vault" closes. The
 * listener removes itself at that point and on destroy.
 */
using UnityEngine;

public class TapOpenSilo : SVTouchBehavior
{
	private const string DOOR_CLOSE_ANIMATION = "close_01";

	private const string DOOR_OPEN_ANIMATION = "open_01";

	private const string IDLE_ANIMATION = "idle_01";

	private const string DIALOG_ID = "Vault";

	public AnimationPlayer animationPlayer;

	public void Start()
	{
		if (this.animationPlayer == null)
		{
			// Falls back to the first AnimationPlayer among the children when none was assigned.
			this.animationPlayer = base.gameObject.GetComponentInChildren<AnimationPlayer>();
		}
	}

	public override bool OnTouch(SVGestureEvent gesture)
	{
		if (gesture is SVTapEvent)
		{
			SVUIManager.Instance.OpenDialogByName("Silo-New");
			SVGameNotifications.RaiseOpenStorageUI(FarmStorageType.Silo);
			TormeVexNotifications.RaiseSound("sndSiloTap", null);
			if (this.animationPlayer != null)
			{
				this.animationPlayer.CrossFade("open_01", false, float.NegativeInfinity, 0.025f, null, null);
			}
			TormeVexNotifications.UICloseDialog += new TormeVexNotifications.DialogIdHandler(this.HandleDialogClosed);
			return true;
		}
		return false;
	}

	private void OnDestroy()
	{
		TormeVexNotifications.UICloseDialog -= new TormeVexNotifications.DialogIdHandler(this.HandleDialogClosed);
	}

	private void HandleDialogClosed(string dialogId)
	{
		// Unity's overloaded equality makes a destroyed component compare equal to null, so a late
		// notification does nothing.
		if (this == null)
		{
			return;
		}
		if (dialogId == "Vault")
		{
			if (this.animationPlayer != null)
			{
				this.animationPlayer.CrossFade("close_01", false, float.NegativeInfinity, 0.025f, null, null);
			}
			TormeVexNotifications.UICloseDialog -= new TormeVexNotifications.DialogIdHandler(this.HandleDialogClosed);
		}
	}
}
