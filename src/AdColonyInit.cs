/*
 * Picks two AdColony zone ids in Awake and configures AdColony with the app id and both zones.
 * Each id comes from the string stored in PlayerPrefs under SLOT1KEY or SLOT2KEY, falling back to
 * the built-in default. The ids are exposed through static getters.
 */
using UnityEngine;

public class AdColonyInit : MonoBehaviour {
	const string AdColonyAppId = "YOUR_ADCOLONY_APP_ID";

	const string DEFAULT_SLOT1_ID = "YOUR_ADCOLONY_ZONE_ID_1";
	private static string slot1Id;
	public const string SLOT1KEY = "androidAdcSlot1Key";
	public static string SLOT1ID
	{
		get { return AdColonyInit.slot1Id; }
	}

	const string DEFAULT_SLOT2_ID = "YOUR_ADCOLONY_ZONE_ID_2";
	private static string slot2Id;
	public const string SLOT2KEY = "androidAdcSlot2Key";
	public static string SLOT2ID
	{
		get { return AdColonyInit.slot2Id; }
	}

	void Awake ()
	 {
		slot1Id = DEFAULT_SLOT1_ID;
		if(PlayerPrefs.HasKey(SLOT1KEY))
		{
			slot1Id = PlayerPrefs.GetString(SLOT1KEY);
		}

		slot2Id = DEFAULT_SLOT2_ID;
		if(PlayerPrefs.HasKey(SLOT2KEY))
		{
			slot2Id = PlayerPrefs.GetString(SLOT2KEY);
		}

		// SLOT1ID and SLOT2ID read null until this Awake has run, and Configure receives the ids
		// in slot order.
		AdColony.Configure("1.0", AdColonyAppId, new string[]{slot1Id, slot2Id});
	}
}
