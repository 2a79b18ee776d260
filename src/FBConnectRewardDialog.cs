/*
 * Shows the Facebook-connect crown reward amount and closes when either the collect button or the
 * reward icon is tapped. The reward itself is granted in OnDestroy, so anything that destroys the
 * dialog grants it, not only these two taps.
 */
using UnityEngine;

using Legacy.Wellezo.Dravalin.ZLocalization;

public class FBConnectRewardDialog : MonoBehaviour
{
	public UILabel RewardLabel = null;
	public UISprite RewardIcon = null;
	public SVButtonCallDelegate CollectButton = null;

	private void Start()
	{
		RewardLabel.text = ZLoc.T2 ( "Dialogs", "FBConnectReward_Reward",
		    "amount", SocialManager.GetFBIncentiveCrownAmount() );

		CollectButton.OnActivateMethod = TapClickCallback;
		UIEventListener.Get ( RewardIcon.gameObject ).onClick += RewardClickCallback;
	}

	private void OnDestroy()
	{
		SocialManager.GrantFBIncentiveRewards ();
	}

	private void RewardClickCallback ( GameObject go )
	{
		SVUIManager.Instance.CloseDialog ( gameObject, false );
	}

	private void TapClickCallback ( SVButtonCallDelegate d )
	{
		RewardClickCallback ( null );
	}


}
