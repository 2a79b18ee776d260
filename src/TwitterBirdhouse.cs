/*
 * Shows a tappable pick icon over the birdhouse whenever TwitterManager says it is time. A tap on
 * the birdhouse or the pick opens the Twitter intro card or the community dialog. Awake hides the
 * object and hands it to TwitterManager, which turns it on and off later. Update decides about the
 * pick every frame, and disabling or destroying the object removes it.
 */
using System.Collections.Generic;
using UnityEngine;

public class TwitterBirdhouse : SVTouchBehavior
{
	public string pickIconName = "icn-twitter-pick";
	public AnimationClip pickIconAnim;

	public float pickIconYOffset;

	private SVGuitarPick _pick;

	private void Awake()
	{
		// TwitterManager.Instance must already exist here, because this hands the object over.
		gameObject.SetActive(false);
		TwitterManager.Instance.BirdhouseObject = gameObject;
	}

	private void OnDestroy()
	{
		ShowPick(false);
	}

	private void OnDisable()
	{
		ShowPick(false);
	}

	private void Update()
	{
		bool showPick = false;

		// No pick is shown while a bouncy arrow is attached to the birdhouse.
		if (gameObject.activeSelf && !BouncyArrow.IsAttachedTo(gameObject) && TwitterManager.Instance.IsTwitterTime())
		{
			showPick = true;
		}

		ShowPick(showPick);
	}

	private void ShowPick(bool visible)
	{
		if (visible)
		{
			// At most one pick exists. If SpawnPick returns null, _pick stays null and the spawn
			// is tried again next frame.
			if (_pick == null)
			{
				_pick = SVGuitarPickManager.Instance.SpawnPick(transform, pickIconYOffset, pickIconName);
				if (_pick != null)
				{
					_pick.IconAnimationClip = pickIconAnim;
					_pick.HidePick = false;
					_pick.ClickHandler += delegate 
					{
						PopUI();
					};
				}
			}
		}
		else if (_pick != null)
		{
			_pick.Remove();
			_pick = null;
		}
	}

	private void PopUI()
	{
		TwitterManager.Instance.TrackCount("click", "birdhouse", "birdhouse");
		BouncyArrow.DetachArrow(gameObject);

		// With no connectivity it only shows a five-second toaster.
		if (!SocialManager.FastConnectivityCheck())
		{
			ToasterHelper.ShowMDSToaster(5f, null);
		}
		else
		{
			string introFlag = TwitterManager.Instance.GetIntroFlag();
			bool found = false;
			foreach (ProtoMotd motd in MotdManager.Instance.ActiveCards)
			{
				if (motd.cardType == MotdCardType.TwitterIntro)
				{
					found = true;
					break;
				}
			}
			// The intro card opens once. It needs an active TwitterIntro card, a package flag and
			// a flag value of 0. The flag is set first, so later taps open the community dialog on
			// its Twitter tab.
			if (found && introFlag != null && InventoryHelper.GetFlag(introFlag) == 0)
			{
				InventoryHelper.SetFlag(introFlag, 1);
				MotdMainDialog.OpenCustomMotd(MotdCardType.TwitterIntro, true, true);
			}
			else
			{
				CommunityDialog dialog = SVUIManager.Instance.OpenCustomDialog<CommunityDialog>();
				if (dialog != null)
				{
					dialog.SetDefaultTab(dialog.TwitterTab);
				}
			}
		}
	}

	public override bool OnTouch(SVGestureEvent gesture)
	{
		// Only taps are handled. Returning true reports the touch as consumed.
		if (gesture is SVTapEvent)
		{
			PopUI();
			return true;
		}
		return false;
	}
}
