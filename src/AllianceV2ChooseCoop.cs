using System;
using UnityEngine;

/// <summary>
/// Asks the player to choose one of two alliances (to stay or to move): a card for each; the
/// choice calls back.
/// </summary>
public class AllianceV2ChooseCoop : MonoBehaviour
{
	public AllianceV2AllianceCard[] Cards;

	public void Setup(AllianceInfo[] alliances, Action<AllianceV2AllianceCard> chosen)
	{
		for (int i = 0; i < Cards.Length; i++)
		{
			bool shown = alliances != null && i < alliances.Length && alliances[i] != null;
			Cards[i].gameObject.SetActive(shown);
			if (shown)
			{
				Cards[i].Setup(alliances[i], chosen);
			}
		}
	}
}
