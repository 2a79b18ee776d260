/*
 * A message-of-the-day card previewing current flash sales. Start refreshes the sale list without
 * forcing a refresh. If there are no sales or no icon groups, it dismisses the card. Otherwise it
 * shows one prefab group chosen by sale count and fills that group's icons in order. The okay
 * button closes the card, then moves to the flash sale in the market when ItemManager exists.
 */
using UnityEngine;
using System.Collections.Generic;

public class MarketSaleMOTD : MonoBehaviour, IMotdData
{
	public GameObject[] StoreItemGroups;

	public ProtoMotd MotdData { get; set; }
	public MotdMainDialog MotdMainDialog { get; set; }

	void Start()
	{
		if (!Application.isPlaying) return;

		ItemManager.Instance.RefreshFlashSales(forceRefresh: false);
		List<IProtoMarketItem> flashItems = ItemManager.Instance.FlashSalesInMarket;
		if (flashItems.Count == 0 || StoreItemGroups == null || StoreItemGroups.Length == 0)
		{
			MotdMainDialog.DismissCardNow(this);
		}
		else
		{
			// Hide all store item groups beforehand, then activate only the group that we need
			foreach (GameObject itemGroup in StoreItemGroups)
			{
				itemGroup.SetActive(false);
			}

			// Picks the group by sale count, clamped to the groups available: with 3 groups, 2
			// sales choose index 1 and 5 sales choose index 2.
			int storeItemGroupIndex = Mathf.Clamp(flashItems.Count, 1, StoreItemGroups.Length) - 1;
			GameObject storeItemGroup = StoreItemGroups[storeItemGroupIndex];
			storeItemGroup.SetActive(true);

			List<UISprite> icons = new List<UISprite>();
			UISprite[] components = storeItemGroup.GetComponentsInChildren<UISprite>();
			foreach (UISprite component in components)
			{
				// Only sprites named ItemIcon are filled; other sprites in the group are left as
				// they are.
				if (component.name == "ItemIcon")
					icons.Add(component);
			}

			if (icons.Count > 0)
			{
				// Fill in each icon with our flash sale items
				int index = 0;
				foreach (UISprite iconSprite in icons)
				{
					// Sales are matched to icons in order. Spare icons are hidden, and sales
					// beyond the icon count are not shown.
					if (index < flashItems.Count)
					{
						IProtoMarketItem protoItem = flashItems[index++];
						UIHelper.SetIcon(protoItem.marketIcon, iconSprite, true);

						// Also scaledown hero animations
						if (protoItem is ProtoHero)
						{
							// Halves the icon's current scale, applied once per Start.
							iconSprite.transform.localScale = iconSprite.transform.localScale * 0.5f;
						}
					}
					else
					{
						iconSprite.gameObject.SetActive(false);
					}
				}
			}
		}
	}

	void Update()
	{
		if (!Application.isPlaying) return;
	}

	void OnOkayClicked()
	{
		ClosePanel();
		if (ItemManager.Instance != null)
		{
			ItemManager.Instance.GotoFlashSaleInMarket();
		}
	}

	void OnCloseClick()
	{
		ClosePanel();
	}

	public void ClosePanel()
	{
		// Same closing rule as the other cards: close this object if it is an SVDialog, else the
		// hosting MotdMainDialog if one is set.
		SVDialog svDialog = this.GetComponent<SVDialog>();
		if (svDialog == null)
		{
			if (this.MotdMainDialog != null)
				SVUIManager.Instance.CloseDialog(this.MotdMainDialog.gameObject);
		}
		else
		{
			SVUIManager.Instance.CloseDialog(this.gameObject);
		}
	}
}
