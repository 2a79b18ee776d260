/*
 * Gives static shortcuts that spawn a toaster prefab through SVToaster.SpawnToaster, find the
 * type-specific component on the spawned object and fill in its display fields. Every static
 * method reaches its prefabs through _instance, which Awake sets. So until a ToasterHelper has
 * woken, or while the relevant prefab field is unassigned, a Show method returns null and spawns
 * nothing. Awake also hooks toaster dismissal, to drop buyout callbacks, and the maintenance
 * notification, which shows an info toaster. OnDestroy removes both hooks. Storage, barn and water
 * toasters are suppressed while FTUE is active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;

// Component to make accessing toasters a little more convenient
public class ToasterHelper : MonoBehaviour 
{
	public SVToaster genericActionToasterPrefab;
	public SVToaster storageToasterPrefab;
	public SVToaster barnToasterPrefab;
	public SVToaster waterToasterPrefab;
	public SVToaster twoIconToasterPrefab;
	public SVToaster eventToasterPrefab;
	public SVToaster infoToasterPrefab;
	public SVToaster infoToasterWithBuyoutPrefab;
	public SVToaster buyoutToasterPrefab;
	public SVToaster buyoutToasterTopPrefab;
	public SVToaster requirementsToasterPrefab;
	public SVToaster mdsToasterPrefab;
	public SVToaster orderboardBonusToasterPrefab;
	public SVToaster xpToasterPrefab;
	public SVToaster animalTimerToasterPrefab;
	
	/// <summary>
	/// Each Awake overwrites this, so the most recently awakened helper supplies the prefabs for
	/// every static call.
	/// </summary>
	private static ToasterHelper _instance = null;

	void Awake()
	{
		_instance = this;
		SVToaster.GlobalDismissBegin += OnToasterHide;
		TormeVexNotifications.MaintenanceModeActive += OnShowingMaintenanceToaster;
	}
	
	void OnDestroy()
	{
		SVToaster.GlobalDismissBegin -= OnToasterHide;
		TormeVexNotifications.MaintenanceModeActive -= OnShowingMaintenanceToaster;
	}
	
	private static void OnShowingMaintenanceToaster(string serviceName, string locKey)
	{
		// The notification's key is looked up in the "Dialogs" table and shown through the
		// one-argument overload, which uses a 1-second timeout.
		ShowInfoToaster(ZLoc.T2("Dialogs", locKey));
	}
    
    private static void OnToasterHide(SVToaster toaster)
    {
		// Make sure the callback associated with BuyNowToasters
		// will not outlive the Toaster.  Nulling the callback here 
		// allows caller instances of Toasters with buyNow hooks to
		// be release properly.
		BuyoutToaster buyoutToaster = toaster.GetComponent<BuyoutToaster>();
		if (buyoutToaster != null)
			buyoutToaster.callback = null;
    }


	/// <summary>
	/// The toaster spawns at spawnLocation (Top by default) using the prefab's own spawnType. If
	/// the prefab lacks a GenericActionToaster, the spawned toaster is still returned, just
	/// unconfigured.
	/// </summary>
	public static SVToaster ShowGenericActionToaster(string description, string buttonText, System.Action callback, float timeoutSeconds = 3.0f, 
													 bool allowOnTopOfDialog = false, UIScreenAnchor spawnLocation = UIScreenAnchor.Top)
	{
		if (_instance != null && _instance.genericActionToasterPrefab != null)
		{
			SVToaster newToaster = SVToaster.SpawnToaster(_instance.genericActionToasterPrefab, spawnLocation, _instance.genericActionToasterPrefab.spawnType);

			GenericActionToaster actionToaster = newToaster.GetComponent<GenericActionToaster>();
			if (actionToaster != null)
			{
				actionToaster.allowOnTopOfDialog = allowOnTopOfDialog;
				
				actionToaster.Description = description;
				actionToaster.ActionText = buttonText;
				actionToaster.callback = callback;
				actionToaster.dismissTimeout = timeoutSeconds;
			}
			
			return newToaster;
		}
		
		return null;
	}

	public static SVToaster ShowAnimalTimerToaster(ILocalizerToken animalNameToken, long expirationTime, float timeoutSeconds = 3.0f, 
													 bool allowOnTopOfDialog = false, UIScreenAnchor spawnLocation = UIScreenAnchor.Bottom)
	{
		// The time text is built before the prefab check, so it is computed even when nothing is
		// spawned. The animal name token and the formatted time fill the "name" and "time"
		// placeholders of Toaster_AnimalTimer.
		int secondsRemaining = (int)SVTime.SecondsUntil(expirationTime);
		string time = SVTime.SecondsAsFormattedString(secondsRemaining, 2, "dhm%");
		string desc = ZLoc.T2("Dialogs", "Toaster_AnimalTimer", "name", animalNameToken, "time", time);

		if (_instance != null && _instance.animalTimerToasterPrefab != null)
		{
			SVToaster newToaster = SVToaster.SpawnToaster(_instance.animalTimerToasterPrefab, spawnLocation, _instance.animalTimerToasterPrefab.spawnType);

			// This reuses the GenericActionToaster component but sets only the description and
			// timeout, with no button text or callback.
			GenericActionToaster actionToaster = newToaster.GetComponent<GenericActionToaster>();
			if (actionToaster != null)
			{
				actionToaster.allowOnTopOfDialog = allowOnTopOfDialog;
				
				actionToaster.Description = desc;
				actionToaster.dismissTimeout = timeoutSeconds;
			}
			
			return newToaster;
		}
		
		return null;
	}
	
	public static SVToaster ShowStorageToaster(FarmStorageType type, int start, int target)
	{
		// The FTUE check comes first, so during FTUE this returns null even when the helper and
		// prefab exist.
		if (FTUEManager.IsFTUEActive())
			return null;
		
		if (_instance != null && _instance.storageToasterPrefab != null)
		{
			// This uses the SpawnToaster overload without an anchor or spawn type, as do the
			// remaining Show methods.
			SVToaster newToaster = SVToaster.SpawnToaster(_instance.storageToasterPrefab);
			
			CombinedStorageToaster storageToaster = newToaster.GetComponent<CombinedStorageToaster>();
			if (storageToaster != null)
			{
				storageToaster.Setup(type, start, target);
			}
			
			return newToaster;
		}
		
		return null;
	}
	
	public static SVToaster ShowBarnToaster(int startValue, int targetValue)
	{
		// This returns null during FTUE. Otherwise the barn prefab is spawned and start/target go
		// to BarnToaster.Setup.
		if (FTUEManager.IsFTUEActive())
			return null;
		
		if (_instance != null && _instance.storageToasterPrefab != null)
		{
			SVToaster newToaster = SVToaster.SpawnToaster(_instance.barnToasterPrefab);
			
			BarnToaster barnToaster = newToaster.GetComponent<BarnToaster>();
			if (barnToaster != null)
			{
				barnToaster.Setup(startValue, targetValue);
			}
			
			return newToaster;
		}
		
		return null;
	}

	public static SVToaster ShowWaterToaster(int startValue, int targetValue)
	{
		if (FTUEManager.IsFTUEActive())
			return null;
		
		if (_instance != null && _instance.waterToasterPrefab != null)
		{
			SVToaster newToaster = SVToaster.SpawnToaster(_instance.waterToasterPrefab);

			WaterToaster waterToaster = newToaster.GetComponent<WaterToaster>();
			if (waterToaster != null)
			{
				// The water values are assigned as plain fields rather than through a Setup call.
				waterToaster.startValue = startValue;
				waterToaster.targetValue = targetValue;
			}

			return newToaster;
		}

		return null;
	}

	public static SVToaster ShowXpToaster(Dictionary<string, object> tokens, float timeoutSeconds, List<KeyValuePair<string,int>> levelRewards, List<KeyValuePair<string,int>> midLevelRewards)
	{
		if (_instance != null && _instance.xpToasterPrefab != null)
		{
			SVToaster newToaster = SVToaster.SpawnToaster(_instance.xpToasterPrefab);

			XpToaster xpBonusToaster = newToaster.GetComponent<XpToaster>();
			if (xpBonusToaster != null)
			{
				// Setup takes the timeout last, after the two reward lists, unlike this method's
				// own parameter order.
				xpBonusToaster.Setup(tokens, levelRewards, midLevelRewards ,timeoutSeconds);
			}

			return newToaster;
		}
		
		return null;
	}

	//description - Description of what user can unlock. ex - 'Fix the silo to increase your storage capacity'
	//leftIconName - Resource icon name ex - 'wheat_30'
	//rightIconName - Resource icon name ex - 'fertilizer_30'
	//leftIconText - Whatever text to display with icon ex - '+20'
	//rightIconText - Whatever text to display with icon
	//dismissSeconds - Time to wait before hiding the toast
	public static SVToaster ShowTwoIconToaster(string description, string leftIconName, string rightIconName, string leftIconText, string rightIconText, float dismissSeconds = 1f)
	{
		if (_instance != null && _instance.twoIconToasterPrefab != null)
		{
			SVToaster newToaster = SVToaster.SpawnToaster(_instance.twoIconToasterPrefab);

			TwoIconToasterViewModel twoIconToaster = newToaster.GetComponent<TwoIconToasterViewModel>();
			// The view model receives this model with a null parent. Its Initialize schedules
			// Dismiss after dismissSeconds converted to milliseconds, so the default 1 s becomes a
			// 1000 ms callback.
			TwoIconToasterModel twoIconToastModel = new TwoIconToasterModel(description, leftIconName, rightIconName, leftIconText, rightIconText, dismissSeconds);
			twoIconToaster.Initialize(null, twoIconToastModel);
			return newToaster;
		}
		return null;
	}
	
	/// <summary>
	/// This is the same as ShowTwoIconToaster except for the prefab. The event prefab must also
	/// carry a TwoIconToasterViewModel.
	/// </summary>
	public static SVToaster ShowEventToaster(string description, string leftIconName, string rightIconName, string leftIconText, string rightIconText, float dismissSeconds = 1f)
	{
		if (_instance != null && _instance.eventToasterPrefab != null)
		{
			SVToaster newToaster = SVToaster.SpawnToaster(_instance.eventToasterPrefab);
			
			TwoIconToasterViewModel twoIconToaster = newToaster.GetComponent<TwoIconToasterViewModel>();
			TwoIconToasterModel twoIconToastModel = new TwoIconToasterModel(description, leftIconName, rightIconName, leftIconText, rightIconText, dismissSeconds);
			twoIconToaster.Initialize(null, twoIconToastModel);
			return newToaster;
		}
		return null;
	}

	
	public static SVToaster ShowInfoToaster(string description)
	{
		// The default timeout is 1 second.
		return ShowInfoToaster(description, 1.0f);
	}
	
	public static SVToaster ShowInfoToaster(string description, float timeoutSeconds)
	{
		// This shows text only: no icon, not a hero, and no custom text or icon.
		return ShowInfoToaster(description, timeoutSeconds, null, false, null, null);
	}
	
	public static SVToaster ShowInfoToaster(string description, float timeoutSeconds, string iconName, bool isHero = false,
	                                        string customText = null, string customIcon = null)
	{
		if (_instance != null && _instance.infoToasterPrefab != null)
		{
			SVToaster newToaster = SVToaster.SpawnToaster(_instance.infoToasterPrefab);
			
			InfoToaster infoToaster = newToaster.GetComponent<InfoToaster>();
			if (infoToaster != null)
			{
				infoToaster.Description = description;
				infoToaster.IsHero = isHero;
				infoToaster.IconName = iconName;
				infoToaster.dismissTimeout = timeoutSeconds;
				infoToaster.CustomText = customText;
				// SetCustomIcon is called even when customIcon is null.
				infoToaster.SetCustomIcon(customIcon);
			}
			
			return newToaster;
		}

		return null;
	}

	/// <summary>
	/// The fields the full info overload exposes are forced to plain values here (no hero, no
	/// custom text or icon), and a buy label and callback are added.
	/// </summary>
	public static SVToaster ShowInfoToasterWithBuyout(string description, float timeoutSeconds, string iconName,
	                                                  string buyText = null, System.Action callback = null)
	{
		if (_instance != null && _instance.infoToasterWithBuyoutPrefab != null)
		{
			SVToaster newToaster = SVToaster.SpawnToaster(_instance.infoToasterWithBuyoutPrefab);
			
			InfoToaster infoToaster = newToaster.GetComponent<InfoToaster>();
			if (infoToaster != null)
			{
				infoToaster.Description = description;
				infoToaster.IsHero = false;
				infoToaster.IconName = iconName;
				infoToaster.dismissTimeout = timeoutSeconds;
				infoToaster.CustomText = null;
				infoToaster.SetCustomIcon(null);
				infoToaster.BuyText = buyText;
				infoToaster.Callback = callback;
			}
			
			return newToaster;
		}
		
		return null;
	}
	
	/// <summary>
	/// Needs both buyout prefabs assigned even though only one is spawned; extraLowVersion picks
	/// the regular one, otherwise the top one. With checkInventory, nothing is shown (null) when the
	/// price, the cost of what the inventory lacks, is 0 or less: the inventory already holds it all.
	/// </summary>
	public static SVToaster ShowBuyoutToaster(string topLine, string bottomLine, int price, System.Action callback, bool extraLowVersion = true, bool checkInventory = false)
	{
		// This check runs before any prefab lookup. For example, price 0 with checkInventory true
		// returns null. With checkInventory false, a price of 0 still shows a toaster.
		if (checkInventory && price <= 0)
		{
			return null;
		}
		if (_instance != null && _instance.buyoutToasterPrefab != null && _instance.buyoutToasterTopPrefab != null)
		{
			SVToaster newToaster = null;
			if (extraLowVersion)
			{
				newToaster = SVToaster.SpawnToaster(_instance.buyoutToasterPrefab);
			}
			else
			{
				newToaster = SVToaster.SpawnToaster(_instance.buyoutToasterTopPrefab);
			}
			
			BuyoutToaster buyoutToaster = newToaster.GetComponent<BuyoutToaster>();
			if (buyoutToaster != null)
			{
				// An empty bottom line puts topLine alone in the centered slot. Otherwise both
				// lines are filled and the centered slot is left as the prefab has it.
				if (bottomLine.Length == 0)
				{
					buyoutToaster.CenterLine = topLine;
				}
				else
				{
					buyoutToaster.TopLine = topLine;
					buyoutToaster.BottomLine = bottomLine;
				}
				
				// The formatted price becomes the buy button text.
				buyoutToaster.BuyText = Legacy.Wellezo.Dravalin.ZLocalization.LocaleFormatter.formatNumber(price, "number", false);
				// OnToasterHide clears this when dismissal begins, so the callback does not
				// outlive the toaster.
				buyoutToaster.callback = callback;
			}
			
			return newToaster;
		}
		
		return null;
	}

	public static SVToaster ShowRequirementsToaster(string itemId, int requirement, string top, string right, System.Action callback)
	{
		if (_instance != null && _instance.requirementsToasterPrefab != null)
		{
			SVToaster newToaster = SVToaster.SpawnToaster(_instance.requirementsToasterPrefab);
			
			RequirementsToaster requirementsToaster = newToaster.GetComponent<RequirementsToaster>();
			if (requirementsToaster != null)
			{
				requirementsToaster.Setup(itemId, requirement, top, right, callback);
			}
			
			return newToaster;
		}
		
		return null;
	}
	
	/// <summary>
	/// This does nothing without an instance, and nothing is queued to run later. By default the
	/// toaster appears after 0.25 s and stays for 5 s.
	/// </summary>
	public static void WaitAndShowMDSToaster(float waitTime = 0.25f, float timeoutSeconds = 5f)
	{
		if (_instance != null)
		{
			_instance.StartCoroutine(_instance.IEShowMDSToaster(waitTime, timeoutSeconds));
		}
	}
	
	/// <summary>
	/// As a coroutine on the helper, this stops if the helper's GameObject is deactivated or
	/// destroyed during the wait.
	/// </summary>
	private System.Collections.IEnumerator IEShowMDSToaster(float waitTime, float timeoutSeconds)
	{
		yield return new WaitForSeconds(waitTime);
		ShowMDSToaster(timeoutSeconds);
	}

	public static SVToaster ShowMDSToaster(float timeoutSeconds = 5f, string overrideLocKey = null)
	{
		if (_instance != null && _instance.infoToasterPrefab != null)
		{
			SVToaster newToaster = SVToaster.SpawnToaster(_instance.mdsToasterPrefab);
			
			InfoToaster infoToaster = newToaster.GetComponent<InfoToaster>();
			if (infoToaster != null)
			{
				infoToaster.dismissTimeout = timeoutSeconds;
				// An auth mismatch takes precedence over overrideLocKey. When neither applies, the
				// prefab's own description text stays.
				if(SVWellezoAuthInitializer.errorCode == SVWellezoAuthInitializer.ErrorCode.Mismatch)
				{
					infoToaster.Description = ZLoc.T2("Dialogs", "MDSToaster_MismatchDescription");
				}
				else if (overrideLocKey != null)
				{
					infoToaster.Description = ZLoc.T2("Dialogs", overrideLocKey);
				}
			}
			
			return newToaster;
		}
		
		return null;
	}

	public static SVToaster ShowTwitterToaster(float timeoutSeconds)
	{
		if (_instance != null && _instance.infoToasterPrefab != null)
		{
			// This reuses the MDS prefab and replaces its text with the Twitter offline message.
			SVToaster newToaster = SVToaster.SpawnToaster(_instance.mdsToasterPrefab);
			
			InfoToaster infoToaster = newToaster.GetComponent<InfoToaster>();
			if (infoToaster != null)
			{
				infoToaster.dismissTimeout = timeoutSeconds;
				infoToaster.Description = ZLoc.T2("Dialogs", "TWITTER_Offline");
			}
			
			return newToaster;
		}
		
		return null;
	}
}
