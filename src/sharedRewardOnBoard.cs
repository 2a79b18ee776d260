/*
 * Shows one of three panels. Eligible players who are not Facebook-authenticated see a Facebook
 * connect prompt, eligible authenticated players see the active panel, and authenticated players
 * who are not eligible see a coming-soon panel.
 */
using UnityEngine;

public class SharedRewardOnBoard : MonoBehaviour
{
	public GameObject FBGroup;

	public GameObject ComingSoonGroup;

	public GameObject ActiveGroup;

	/// <summary>
	/// Set only when the connect prompt is shown; it decides whether the close and click stats are
	/// sent.
	/// </summary>
	private bool _isAnonymous;

	private void Start()
	{
		FBGroup.SetActive(value: false);
		ComingSoonGroup.SetActive(value: false);
		ActiveGroup.SetActive(value: false);
		if (!SocialManager.IsFacebookAuthenticated)
		{
			// An anonymous player who is not eligible sees no panel at all.
			if (VilleRewardManager.Instance.isEligible())
			{
				_isAnonymous = true;
				FBGroup.SetActive(value: true);
				StatManager.Instance.TrackCount("game_actions", "social_dailybonus", "FBConnectDialog", "view_dialog", 1);
			}
		}
		else if (VilleRewardManager.Instance.isEligible())
		{
			ActiveGroup.SetActive(value: true);
		}
		else
		{
			ComingSoonGroup.SetActive(value: true);
		}
	}

	private void OnDestroy()
	{
		if (_isAnonymous)
		{
			StatManager.Instance.TrackCount("game_actions", "social_dailybonus", "FBConnectDialog", "close_dialog", 1);
		}
	}

	private void OnFBConnect()
	{
		if (_isAnonymous)
		{
			StatManager.Instance.TrackCount("game_actions", "social_dailybonus", "FBConnectDialog", "click", 1);
		}
	}
}
