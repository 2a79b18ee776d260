/*
 * Hides the HUD for as long as this dialog lives, by claiming the "UI_HUD" lock at the lowest int
 * priority. The HUD is hidden when the claim is granted and shown again when it is released on
 * dialog close.
 */
using UnityEngine;

public class HideHud : MonoBehaviour
{
	private LockManager.PriorityLock _hudLock;
	
	void Start ()
	{
		SVToaster.DismissAllToasters();
		_hudLock = LockManager.Instance.Claim("UI_HUD", int.MinValue, OnHudClaimed, OnHudReleased);
	}
	
	void OnDialogClosing()
	{
		LockManager.Instance.Release(_hudLock);
	}
	
	private void OnHudClaimed(LockManager.PriorityLock claimedLock)
	{
		GameProtoActions.ToggleHUD(false);
	}
	
	private void OnHudReleased(LockManager.PriorityLock releasedLock, LockManager.PriorityLock newClaimedLock)
	{
		GameProtoActions.ToggleHUD(true);
	}
}
