/*
 * Shows a check mark when the sign is eligible for coins and a dollar sign when it is not; either
 * object may be left unassigned.
 */
using UnityEngine;

public class ForSaleSignPost : MonoBehaviour
{
	public GameObject dollarSign;
	public GameObject checkMark;

	public void SetCoinEligibleStatus(bool isEligible)
	{
		if(dollarSign != null)
		{
			dollarSign.SetActive(!isEligible);
		}

		if(checkMark != null)
		{
			checkMark.SetActive(isEligible);
		}
	}
}
