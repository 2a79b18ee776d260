/*
 * Activates or deactivates its GameObject once in Awake by the flag that matches
 * GameHelper.PlatformId; the "Android" id uses AndroidExceptAmazon and any unlisted id uses Other.
 */
using UnityEngine;

//PURPOSE: Centralize control for platform-specific UI elements

public class VisibleOnPlatform : MonoBehaviour
{
	public bool AndroidExceptAmazon;
	public bool Amazon;
	public bool IOS;
	public bool Other;
	public bool WP8;
	public bool Metro;

	void Awake()
	{
		bool visible;
		switch (GameHelper.PlatformId)
		{
			case "Android"	:	visible =	AndroidExceptAmazon;	break;
			case "Amazon"	:	visible =	Amazon;					break;
			case "iOS"		:	visible =	IOS;					break;
			case "WP8"		:	visible =	WP8;					break;
			case "Metro"	:	visible =	Metro;					break;
			default			:	visible =	Other;					break;
		}

		gameObject.SetActive(visible);
	}
}
