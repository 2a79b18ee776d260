/*
 * Builds the silo help grid with one card per inventory item that meets three conditions. The item
 * must be marked for the silo, its event, if it has one, must be active for all, and its unlock
 * level must not be above the player's level.
 */
using System.Collections.Generic;
using UnityEngine;

public class SiloHelpDialog : MonoBehaviour
{
	public UIGrid ItemGrid;

	public GameObject ItemGridHitZone;

	public SiloHelpDialogCard CardPrefab;

	private void Start()
	{
		Dictionary<string, ProtoInventoryItem> dataByType = PelneVexDatabase.GetDataByType<ProtoInventoryItem>(true);
		List<ProtoInventoryItem> list = new List<ProtoInventoryItem>(0);
		foreach (KeyValuePair<string, ProtoInventoryItem> item in dataByType)
		{
			ProtoInventoryItem value = item.Value;
			if (value == null || !value.showInSilo)
			{
				continue;
			}
			if (!string.IsNullOrEmpty(value.forEventId))
			{
				bool eventActive = false;
				EventTypeV2Manager eventManagerStatic = EventV2Manager.GetEventManagerStatic(value.forEventId);
				if (eventManagerStatic != null && eventManagerStatic.IsActiveForAll())
				{
					eventActive = true;
				}
				if (!eventActive)
				{
					continue;
				}
			}
			if (value.levelUnlock > SVLevelManager.Instance.Level)
			{
				continue;
			}
			// Inserting at index 0 puts the cards in the reverse of the dictionary's enumeration
			// order.
			list.Insert(0, value);
		}
		foreach (ProtoInventoryItem siloItem in list)
		{
			GameObject gameObject = NGUITools.AddChild(ItemGrid.gameObject, CardPrefab.gameObject);
			// Each card forwards drag, press, click and scroll to ItemGridHitZone, so input on a
			// card reaches that zone as if the zone had been touched.
			UIForwardEvents uIForwardEvents = gameObject.gameObject.AddComponent<UIForwardEvents>();
			uIForwardEvents.onDrag = true;
			uIForwardEvents.onPress = true;
			uIForwardEvents.onClick = true;
			uIForwardEvents.onScroll = true;
			uIForwardEvents.target = ItemGridHitZone;
			gameObject.GetComponent<SiloHelpDialogCard>().Setup(siloItem);
		}
		// Reposition lays out the children after all the cards have been added.
		ItemGrid.Reposition();
	}
}
