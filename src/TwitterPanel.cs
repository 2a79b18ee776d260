/*
 * Shows one of three states on a community panel: no event, level locked, or the content variant
 * that matches the active package. Awake hides every group, the spinner and all variants,
 * including inactive children. Start then activates the one that applies and tracks the view. The
 * click handlers disable the sender's button while TwitterManager handles the request.
 */
using UnityEngine;

public class TwitterPanel : MonoBehaviour
{
	public GameObject LevelLockedGroup;
	public GameObject NoEventsGroup;
	public GameObject Spinner;
	private const string kSource = "community_panel";

	private void Awake()
	{
		LevelLockedGroup.SetActive(false);

		NoEventsGroup.SetActive(false);

		if (Spinner != null && Spinner.activeSelf)
		{
			Spinner.SetActive(false);
		}

		TwitterPanelVariant[] variants = GetComponentsInChildren<TwitterPanelVariant>(true);
		foreach(TwitterPanelVariant variant in variants)
		{
			variant.gameObject.SetActive(false);
		}
	}

	public void Start()
	{
		TwitterManager.Instance.ResetTwitterTime();

		if (!TwitterManager.Instance.IsTwitterActive())
		{
			TwitterManager.Instance.TrackCount("view_dialog", "no_event", kSource);
			NoEventsGroup.SetActive(true);
		}
		else if (!TwitterManager.Instance.IsTwitterUnlocked())
		{
			TwitterManager.Instance.TrackCount("view_dialog", "level_locked", kSource);
			LevelLockedGroup.SetActive(true);
		}
		else
		{
			TwitterManager.Instance.TrackCount("view_dialog", "active_event", kSource);
			ProtoTwitterPackage package = TwitterManager.Instance.GetActivePackage();
			if (package != null)
			{
				TwitterPanelVariant[] variants = GetComponentsInChildren<TwitterPanelVariant>(true);
				foreach (TwitterPanelVariant variant in variants)
				{
					// Only the first variant whose experimentVariant equals the package's is
					// shown; with no match, nothing is shown.
					if(variant.experimentVariant == package.experimentVariant)
					{
						variant.gameObject.SetActive(true);
						break;
					}
				}
			}
		}
	}

	private void OnTweetClicked(GameObject sender)
	{
		UIButton button = sender.GetComponent<UIButton>();
		if (button != null)
		{
			button.isEnabled = false;
		}

		if (Spinner != null && !Spinner.activeSelf)
		{
			Spinner.SetActive(true);
		}

		TwitterManager.Instance.OnTweetClicked(kSource, (bool sent) =>
		{
			// Unity's overloaded null check skips the UI updates if this panel was destroyed
			// before the callback ran.
			if (this != null)
			{
				if (button != null)
				{
					button.isEnabled = true;
				}

				if (Spinner != null && Spinner.gameObject.activeSelf)
				{
					Spinner.SetActive(false);
				}
			}
		});
	}

	private void OnFollowUsClicked(GameObject sender)
	{
		UIButton button = sender.GetComponent<UIButton>();
		if (button != null)
		{
			button.isEnabled = false;
		}

		TwitterManager.Instance.FollowUs(kSource);

		// Re-enabled as soon as FollowUs returns.
		if (button != null)
		{
			button.isEnabled = true;
		}
	}
}
