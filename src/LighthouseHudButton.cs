/*
 * Shows the alert badge on the lighthouse HUD button when a lighthouse offer's check passes, and
 * re-evaluates it on every resource change.
 */
using UnityEngine;

public class LighthouseHudButton : MonoBehaviour {
	public GameObject AlertBadge;
	MerchantManager _mm;
	readonly string id = "Lighthouse_01";
	
	void Start () {
		_mm = MerchantManager.Instance;
		// Sets the badge once at start, before any resource event arrives; the arguments are
		// ignored.
		OnResourceChanged(string.Empty,string.Empty,0,0);
		
		TormeVexNotifications.ResourceChanged += OnResourceChanged;
	}
	
	void OnDestroy()
	{
		// Unsubscribes so the static event stops calling into this destroyed button.
		TormeVexNotifications.ResourceChanged -= OnResourceChanged;
	}
	
	void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true) {
		if (AlertBadge)
		{
			AlertBadge.SetActive(ShowBadge());
		}
	}
	
	bool ShowBadge() {
		if((_mm == null))
		{
			return false;
		}

		// No badge before the first merchant FTUE finishes or while a present merchant is closed;
		// with no merchant instance only the FTUE test applies.
		if (!LighthouseMerchantBehavior.isFirstFtueFinished() 
			|| ( null != LighthouseMerchantBehavior.Instance && !LighthouseMerchantBehavior.Instance.IsLighthouseMerchantOpen()))
		{
			return false;
		}
		
		var offers = _mm.GetLighthouseOffers(id);
		
		if(offers != null)
		{
			for(int i = 0; i < offers.Count; i++)
			{
				var offer = offers[i];
				
				if(offer.check())
				{
					return true;
				}
			}
		}
		
		return false;
	}
}
