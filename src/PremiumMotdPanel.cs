/*
 * Fills a premium item MOTD panel from the card's market item id with the item's title, visual,
 * hero-specific label text, special item icons and hard-currency price. A direct purchase click
 * checks the hard-currency balance. If the balance is too low it raises the need-more-currency
 * notification. Otherwise, after the player confirms, it removes the price, grants the item and
 * opens the market dialog. Other buttons open the market, open a legal link taken from runtime
 * config, or close the panel.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class PremiumMotdPanel : MonoBehaviour, IMotdData
{
	public UILabel TitleLabel;
	public SVLocLabel[] CustomLabels;
	public GameObject Visual;
	public UISprite[] SpecialItems; // these are expected in the same order as the item's data proto's special items field
	/// <summary>
	/// Stays null when the card has no marketItemId, and every lookup below then uses null.
	/// </summary>
	private string _itemId;
	public string[] scaleItemId;
	public float[] scaleValue;
	public UILabel PriceLabel;
	public string LegalZRuntimeKey;

	public ProtoMotd MotdData { get; set; }		// required for IMotdData
	public MotdMainDialog MotdMainDialog { get; set; }
	
	void Start()
	{
		// Start is skipped when the app is not playing, so the editor does no database lookups.
		if (!Application.isPlaying)
			return;

		if(MotdData != null && !string.IsNullOrEmpty(MotdData.marketItemId))
		{
			_itemId = MotdData.marketItemId;
		}

		if (TitleLabel != null)
		{
			ProtoData item = PelneVexDatabase.GetDataByTypeAndId<ProtoData>(_itemId); 
			if(item != null)
			{
				TitleLabel.text = item.GetItemName();
			}
		}
		
		if (Visual != null)
		{
			UIHelper.RemoveAllChildren(Visual);
			UIHelper.AttachVisual(Visual, _itemId);
			// The two arrays are read in parallel up to the shorter length, and the first match
			// wins. For example, with ids {"a","b"} and scales {1.2}, only "a" can be matched.
			if(scaleItemId != null && scaleValue != null)
			{
				for (int i = 0; i < scaleItemId.Length && i < scaleValue.Length; i++)
				{
					if (scaleItemId[i] == _itemId)
					{
						Visual.transform.localScale = Vector3.one * scaleValue[i];
						break;
					}
				}
			}
		}
		
		ProtoHero hero = PelneVexDatabase.GetDataByTypeAndId<ProtoHero>(_itemId);
		if (hero != null)
		{
			if (CustomLabels != null && hero.heroType == HeroType.Cat)
			{
				foreach (SVLocLabel label in CustomLabels)
				{
					if(label == null)
					{
						continue;
					}

					// The cat and masc passes stack: a key "x" can become "x-cats" and then
					// "x-cats-masc", each step only if that key exists.
					string key = label.LocKey + "-cats";
					if (ZLoc.Exists(label.LocPackage, key))
					{
						label.LocKey = key;
						label.Localize();
					}
				}
			}
			
			if (CustomLabels != null && hero.gender == "masc")
			{
				foreach (SVLocLabel label in CustomLabels)
				{
					if(label == null)
					{
						continue;
					}

					string key = label.LocKey + "-masc";
					if (ZLoc.Exists(label.LocPackage, key))
					{
						label.LocKey = key;
						label.Localize();
					}
				}
			}
			
			// CustomLabels[1] is the label that gets the day count, and only temporary heroes with
			// a duration set reach it.
			if (CustomLabels != null && CustomLabels.Length > 1 && CustomLabels[1] != null && hero.isTemp && !hero.limitedTimeDuration.IsNullOrEmpty())
			{
				long duration = hero.limitedTimeDuration.EvaluateOrDefault(0);
				// Integer division truncates: 172800 seconds gives 2 days, and 129600 seconds (36
				// hours) gives 1.
				int dayCount = (int)duration / 24 / 3600;	// duration is in seconds
				CustomLabels[1].Localize("daysCount", dayCount.ToString());
			}
			
			// Icons pair with the hero's special items by index, up to the shorter of the two
			// lists.
			for (int i = 0, imax = Mathf.Min(SpecialItems.Length, hero.specialItems.Length); i < imax; i++)
			{
				ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(hero.specialItems[i]);
				if(item!= null)
				{
					SpecialItems[i].SetSprite(item.Icon);
				}
			}
		}
	
		if (PriceLabel != null)
		{
			IProtoMarketItem marketItem = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(_itemId);
			// Only the first purchase cost is checked, and a price is shown only when that cost is
			// in hard currency.
			if (marketItem != null && marketItem.purchaseCosts[0].Key == GameProtoDatabase.GetHardCostCurrencyName())
			{
				SVLocLabel label = PriceLabel.GetComponent<SVLocLabel>();
				label.Localize("price", marketItem.purchaseCosts[0].Value);	// this shows the price in barn coins
			}
		}
	}

	void OnPurchaseClick()
	{
		if (this.MotdMainDialog != null) SVUIManager.Instance.CloseDialog(this.MotdMainDialog.gameObject);

		string purchaseContext = string.Empty;

		StatManager.Instance.TrackCount("hud_clicks", "motd", "premium_farmhand", "okay", _itemId, purchaseContext);
		Market.OpenDialog(_itemId);
	}

	void OnDirectPurchaseClick()
	{
		if (this.MotdMainDialog != null) SVUIManager.Instance.CloseDialog(this.MotdMainDialog.gameObject);

		string hardCurrency = GameProtoDatabase.GetHardCostCurrencyName();
		IProtoMarketItem marketItem = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(_itemId);
		SVInventory inventory = InventoryHelper.Currency;

		if (marketItem != null && marketItem.purchaseCosts[0].Key == GameProtoDatabase.GetHardCostCurrencyName())
		{
			int price = marketItem.purchaseCosts[0].Value;
			// Too little currency raises the need-more notification; otherwise the confirmation
			// callback removes the price, grants the item and opens the market.
			if (inventory.GetCount(hardCurrency) < price)
			{
				TormeVexNotifications.RaiseNeedMorePremiumCurrency("premium_farmhand", _itemId, price);
			} else
			{
				InventoryHelper.ConfirmCurrencyDeduction(hardCurrency, price, inventory, "Premium_Farmhand_MOTD_Purchase", delegate() 
				{
					inventory.Remove(hardCurrency, price, "Premium_Farmhand_MOTD_Purchase", _itemId);
					InventoryHelper.GrantedMarketItems.Add(_itemId, 1, "Premium_Farmhand_MOTD_Purchase");
					Market.OpenDialog(_itemId);
				});
			}
		}
	}

	void OnLinkClick()
	{
		// The stat is tracked before the connectivity check, so offline clicks are counted too.
		StatManager.Instance.TrackCount("hud_clicks", "motd", "PremiumMOTDPanel", "legal_link");
		if (!SocialManager.FastConnectivityCheck())
        {
            ToasterHelper.ShowMDSToaster(5f); // fail: 1827513
            return;
        }

		string redirectUrl = SVZRuntime.GetOrDefault(LegalZRuntimeKey, string.Empty);
		if (!string.IsNullOrEmpty(redirectUrl))
		{
			GameSettingsDialog.VisitUrl(redirectUrl);
		}
	}

	void OnCloseClick()
	{
		ClosePanel();
	}

	/// <summary>
	/// Closes MOTD panel
	/// </summary>
	public void ClosePanel()
	{
		SVDialog svd = GetComponent<SVDialog>();
		if (svd == null)
		{
			if (this.MotdMainDialog != null) SVUIManager.Instance.CloseDialog(this.MotdMainDialog.gameObject);
		}
		else
		{
			SVUIManager.Instance.CloseDialog(gameObject);
		}
	}
}
