/*
 * Shows one level card: until the level is achieved the lock and the off flag are visible; once it
 * is achieved, the on flag and any child color tween are switched on.
 */
using UnityEngine;

public class LighthouseShippingLevelCard : MonoBehaviour
{

	public UISprite PowerPinIcon;
	public GameObject Locked;
	public GameObject FlagOn;
	public GameObject FlagOff;

	public void Setup(bool achieved, string icon)
	{
		Locked.SetActive(!achieved);
		FlagOn.SetActive(achieved);
		FlagOff.SetActive(!achieved);
		// The pin icon is hidden when the icon name is null or empty.
		bool hasIcon = !string.IsNullOrEmpty(icon);
		this.PowerPinIcon.gameObject.SetActive(hasIcon);
		if (hasIcon)
			UIHelper.SetIcon(icon, this.PowerPinIcon, true);

		if (achieved)
		{
			TweenColor tween = GetComponentInChildren<TweenColor>();
			if (tween != null) tween.enabled = true;
		}
	}

}
