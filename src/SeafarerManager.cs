using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The seafarer: the player's own trade offers (put up for sale through TradingManager, kept in
/// the user blob), the boat in the world, and the sell dialog. An offer is for sale while its
/// status is available and waits to be collected once sold; trading offers synced, bought,
/// collected or deleted update the player's offers of the same id, and a sold offer collected brings
/// the player its price for each unit in the offer's cost item.
/// </summary>
public class SeafarerManager : MonoBehaviour, IUserBlobCallbacksSimple
{
	private const string OFFERS_KEY = "offers";
	private const string UNLOCK_LEVEL_SETTING = "SeafarerUnlockLevel";
	private const string TRADING_CLOSED_SETTING = "TradingClosed";
	private const string EXTRA_SLOT_FLAG = "given_seafarerFreeSlot";
	private const string EXTRA_SLOT_USED_FLAG = "used_seafarerFreeSlot";
	private static readonly string[] TRADING_FTUE_QUESTS = new string[] { "FTUEv2_05_Trading_1", "FTUE_Trading_1" };

	public static SeafarerManager Instance;

	/// <summary>
	/// The seafarer's boat in the world; it registers itself.
	/// </summary>
	public static GameObject Boat;

	public static event System.Action SeafarerRestoredFromBlob;

	/// <summary>
	/// The unlock level when the game data names none.
	/// </summary>
	public int defaultUnlockLevel = 1;

	public TradeSellDialog sellDialogPrefab;

	private readonly List<SeafarerOffer> _offers = new List<SeafarerOffer>();

	/// <summary>
	/// The free extra slot was given and not yet used: the more-info guide offers it for free.
	/// </summary>
	public static bool ExtraSlotFTUE
	{
		get { return InventoryHelper.GetFlag(EXTRA_SLOT_FLAG) > 0 && InventoryHelper.GetFlag(EXTRA_SLOT_USED_FLAG) < 1; }
	}

	public int UnlockLevel
	{
		get
		{
			ProtoSetting setting = PelneVexDatabase.GetSetting(UNLOCK_LEVEL_SETTING);
			return setting != null ? (int)setting : defaultUnlockLevel;
		}
	}

	public List<SeafarerOffer> Offers
	{
		get { return _offers; }
	}

	public void Awake()
	{
		Instance = this;
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
		TradingNotifications.BuyNotification += OnTradingOfferChanged;
		TradingNotifications.CollectNotification += OnTradingOfferCollected;
		TradingNotifications.DeleteNotification += OnTradingOfferChanged;
	}

	public void OnDestroy()
	{
		TradingNotifications.BuyNotification -= OnTradingOfferChanged;
		TradingNotifications.CollectNotification -= OnTradingOfferCollected;
		TradingNotifications.DeleteNotification -= OnTradingOfferChanged;
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// The trading quest of the first-time flow is under way (started and not complete).
	/// </summary>
	public static bool IsTradingFTUEActive()
	{
		if (SVQuestManager.Instance == null)
		{
			return false;
		}
		foreach (string questId in TRADING_FTUE_QUESTS)
		{
			if (SVQuestManager.Instance.GetState(questId) == ProtoQuestState.Active)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Trading is closed when the game data says so or when there is no trading service.
	/// </summary>
	public bool IsTradingClosed()
	{
		ProtoSetting closed = PelneVexDatabase.GetSetting(TRADING_CLOSED_SETTING);
		if (closed != null && (int)closed != 0)
		{
			return true;
		}
		return TradingManager.Instance == null;
	}

	public bool HasOffersForSale()
	{
		return _offers.Exists(o => o.status == SeafarerOffer.STATUS_AVALIABLE);
	}

	public bool HasSoldOffersToCollect()
	{
		return _offers.Exists(o => o.status == SeafarerOffer.STATUS_SOLD);
	}

	/// <summary>
	/// Puts the item up for sale; the offer is kept as the player's and returned.
	/// </summary>
	public SeafarerOffer CreateOffer(string itemId, int amount, int price, bool allianceOnly)
	{
		TradingOffer tradingOffer = TradingManager.Instance.CreateOffer(itemId, amount, price, (string)PelneVexDatabase.GetSetting("SoftCostCurrency"), allianceOnly, false, false, 0);
		SeafarerOffer offer = new SeafarerOffer();
		offer.LoadTradingOffer(tradingOffer);
		_offers.Add(offer);
		if (ExtraSlotFTUE)
		{
			InventoryHelper.SetFlag(EXTRA_SLOT_USED_FLAG, 1);
		}
		SVGameNotifications.RaiseTradingSellItem(itemId, amount, allianceOnly);
		SVGameManager.RequestSaveUserBlob();
		return offer;
	}

	/// <summary>
	/// Opens the sell dialog; directToMoreInfo opens its more-info page first.
	/// </summary>
	public void PopSellDialog(bool directToMoreInfo = false)
	{
		SVDialog prefab = sellDialogPrefab != null ? sellDialogPrefab.GetComponent<SVDialog>() : SVUIManager.Instance.GetCustomDialogPrefab<TradeSellDialog>();
		if (prefab == null)
		{
			return;
		}
		SVUIManager.Instance.QueueDialog(prefab, (dialog, data) =>
		{
			if (directToMoreInfo && dialog != null)
			{
				TradingSellMoreInfo moreInfo = dialog.GetComponentInChildren<TradingSellMoreInfo>(true);
				if (moreInfo != null)
				{
					moreInfo.gameObject.SetActive(true);
				}
			}
		});
	}

	private void OnTradingOfferChanged(TradingOffer tradingOffer)
	{
		SeafarerOffer offer = _offers.Find(o => o.id == tradingOffer.id);
		if (offer != null)
		{
			offer.LoadTradingOffer(tradingOffer);
			SVGameManager.RequestSaveUserBlob();
		}
	}

	private void OnTradingOfferCollected(TradingOffer tradingOffer)
	{
		if (_offers.Exists(o => o.id == tradingOffer.id))
		{
			InventoryHelper.Currency.Add(tradingOffer.costItem, tradingOffer.price * tradingOffer.amount, "TradeCollect");
		}
		OnTradingOfferChanged(tradingOffer);
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary blob = new BlobSaveDictionary();
		BlobSaveList offers = new BlobSaveList();
		foreach (SeafarerOffer offer in _offers)
		{
			if (offer.status != SeafarerOffer.STATUS_DELETED)
			{
				offers.Add(offer.Save());
			}
		}
		blob.Add(OFFERS_KEY, offers);
		return blob;
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		_offers.Clear();
		List<object> offers = membersAndValues.GetOrDefault<List<object>>(OFFERS_KEY, null);
		if (offers != null)
		{
			foreach (object entry in offers)
			{
				Dictionary<string, object> data = entry as Dictionary<string, object>;
				if (data != null)
				{
					SeafarerOffer offer = SeafarerOffer.Load(data.GetOrDefault("id", string.Empty), data, null);
					if (offer != null)
					{
						_offers.Add(offer);
					}
				}
			}
		}
		if (SeafarerRestoredFromBlob != null)
		{
			SeafarerRestoredFromBlob();
		}
	}
}
