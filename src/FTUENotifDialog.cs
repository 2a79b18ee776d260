/*
 * Shows the tutorial notification dialog through one shared Instance. The static Show methods open
 * a dialog prefab only when none is open and otherwise reuse the open one, then fill in its
 * localized text and hero display. HideDialog closes it and clears Instance, so the next Show
 * opens a fresh one. SetText adds the player's farm name as a replacement, and while the tutorial
 * is active the hardware back button is blocked with a toaster.
 */
using UnityEngine;

using Legacy.Wellezo.Dravalin.ZLocalization;

public class FTUENotifDialog : MonoBehaviour, IHardwareBackButtonHandler
{
	public UILabel BodyText = null;
	public AttachHero Hero = null;
	public UISprite HeroIcon = null;
	
	public Transform[] offsetTargets;
	public float DogScale = 3.0f;
	public float CatScale = 4.5f;
	public float LimitedTimeScale = 3.0f;
	public float DuckSacle = 4.5f;

	public static FTUENotifDialog Instance
	{
		get;
		private set;
	}

	public static void ShowDialog ( string locPackage,
	                                string locKey,
	                                string heroName = "magnus",
                                    bool useFlex = false,
                                    string animName = null)
	{
		// open new if we aren't already openned
		if ( Instance == null )
		{
            // A failed open, or a prefab without this component, leaves Instance null and returns
            // before any text is set.
            string dialogName = (!useFlex ? "FTUE-Dialog-a" : "FTUE-Dialog-flex-right");
			var dialogGo = SVUIManager.Instance.OpenDialogByName ( dialogName );

            if(dialogGo==null)
            {
                return;
            }

			Instance = dialogGo.GetComponent<FTUENotifDialog>();

			if(Instance==null)
			{
				return;
			}

			var dialog = Instance.GetComponent<SVDialog>();

			if ( dialog != null )
			{
				dialog.IgnoreOpen = true;
			}
		}

		// set text
		Instance.SetText ( locPackage, locKey );
		
		// bail w/o hero ptr
		if(string.IsNullOrEmpty(heroName))
		{
			return;
		}
		
		// An unknown hero name stops here after the text is set, so the dialog shows with no hero,
		// icon or day count.
		var proto = HeroManager.Instance.GetProtoHero(heroName);
		if(proto==null)
		{
			return;
		}
		
		if ( Instance.Hero != null )
		{
            if (!string.IsNullOrEmpty(animName))
            {
                Instance.Hero.HeroAnim = animName;
            }

			Instance.Hero.ChangeHero ( heroName );

            // Only cat and dog heroes are rescaled and placed: CatScale for cats and DogScale for
            // dogs, then fixed local y, z and y-rotation values.
            if (proto.heroType == HeroType.Cat || proto.heroType == HeroType.Dog)
            {
                float dogScale = Instance.DogScale;

                if (proto.heroType == HeroType.Cat)
                {
                    dogScale = Instance.CatScale;
                }
                else if (proto.heroType == HeroType.LimitedTime)
                {
                    dogScale = Instance.LimitedTimeScale;
                }
				else if (proto.heroType == HeroType.Collectible)
				{
					dogScale = Instance.DuckSacle;
				}
                
                Instance.Hero.transform.localScale = Vector3.one * dogScale;
                
                Vector3 pos = Instance.Hero.transform.localPosition;
                pos.y = -125.0f;
                pos.z = -200.0f;                
                Instance.Hero.transform.localPosition = pos;

                pos = Instance.Hero.transform.localEulerAngles;
                pos.y = 145.0f;
                Instance.Hero.transform.localEulerAngles = pos;
            }
		}
		
		if ( Instance.HeroIcon != null )
		{
			UIHelper.SetIcon ( proto.icon, Instance.HeroIcon );
		}

		// Temporary heroes set the text again with a daysCount replacement, which overwrites the
		// earlier text; a duration of two days' worth of seconds gives "2".
		if (proto.isTemp && !proto.limitedTimeDuration.IsNullOrEmpty())
		{
			var durationInSec = proto.limitedTimeDuration.EvaluateOrDefault(0);
			var days = durationInSec / SVTime.SECONDS_PER_DAY;
			Instance.SetText(locPackage, locKey, "daysCount", days.ToString());
		}
	}

	public static void ShowCustomDialog(string locPackage,
	                                    string locKey,
	                                    string heroName = "magnus",
	                                    bool useFlex = false,
	                                    string customDialogName = "",
	                                    string customIcon = "",
                                        string animName = null)
    {
		// A custom prefab is opened only when no dialog is open; an already open one is reused
		// whatever its prefab.
		if(!string.IsNullOrEmpty(customDialogName))
		{
			if(Instance == null)
			{
				var dialogGo = SVUIManager.Instance.OpenDialogByName(customDialogName);
				
				if(dialogGo == null)
				{
					return;
				}
				
				Instance = dialogGo.GetComponent<FTUENotifDialog>();
				
				if(Instance == null)
				{
					return;
				}
				
				var dialog = Instance.GetComponent<SVDialog>();
				
				if (dialog != null)
				{
					dialog.IgnoreOpen = true;
				}
			}
		}
		
		// With a hero name, ShowDialog does the rest and reuses the Instance opened above; with
		// none, only the text and the custom icon are set.
		if(!string.IsNullOrEmpty(heroName))
		{
            ShowDialog(locPackage, locKey, heroName, useFlex, animName);
		}
		else
		{
			// set text
			Instance.SetText ( locPackage, locKey );
			// The icon is reassigned only when it differs from the current sprite.
			if(Instance.HeroIcon != null && !string.IsNullOrEmpty(customIcon) && Instance.HeroIcon.spriteName != customIcon)
			{
				UIHelper.SetIcon ( customIcon, Instance.HeroIcon );
			}
		}
	}

	public static void HideDialog()
	{
		if ( Instance )
		{
			SVUIManager.Instance.CloseDialog ( Instance.gameObject, false );
			Instance = null;
		}
	}
	
	public void SetText ( string locPackage,
	                      string locKey,
	                      params object[] replacements )
	{
		// The caller's pairs come first and farmName is always appended last, so every key gets
		// the farm name as a replacement (a new farm's default name until the player names it).
		var args = new object[replacements.Length + 2];
		replacements.CopyTo(args,0);
		args[args.Length-2] = "farmName";
		args[args.Length-1] = ZLoc.TN(SocialManager.Instance.PlayerAsFriend.FarmName, SocialManager.Instance.Gender);
		BodyText.text = ZLoc.T2 ( locPackage, locKey, args );
	}

	public void AddOffset( Vector3 offset )
	{
		// Shifts each offset target by the same amount, so repeated calls add up.
		foreach ( var t in offsetTargets )
		{
			t.localPosition += offset;
		}
	}
	
	public void OnHardwareBackButtonPressed(ref BackButtonFlags flags)
	{
		// Outside the tutorial the flags are left as the caller set them.
		if (FTUEManager.IsFTUEActive() == true)
		{
			ToasterHelper.ShowInfoToaster ( ZLoc.T2("Dialogs", "Toaster_BackButtonDisabled"));
			flags.BackButtonEnabled = false;
			flags.CloseDialogInEngine = false;
		}
	}
}
