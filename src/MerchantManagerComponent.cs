using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One merchant in the world (on the merchant's object, beside MerchantBehavior): its game data
/// and its current offers. The plain merchant keeps its offers in MerchantManager's list for its
/// id, so they are saved with MerchantManager; subclasses (event and bundle merchants) build and
/// order their own offers through the virtual steps below.
/// </summary>
public class MerchantManagerComponent : MonoBehaviour
{
	public const string WAIT_STATE = MerchantOffer.STATE_WAIT;

	private const string OFFERS_KEY = "offers";
	private const string POINTS_KEY = "points";
	private const string MERCHANT_KEY = "merchantId";

	/// <summary>
	/// Any merchant's offers changed.
	/// </summary>
	public static event System.Action OnOffersChanged;

	public string merchantId;

	protected ProtoMerchant _merchantData;

	protected List<MerchantOffer> _merchantOffers = new List<MerchantOffer>();

	private bool _isInitialized;

	public virtual void Awake()
	{
	}

	protected virtual void Start()
	{
		Init();
	}

	/// <summary>
	/// Loads the merchant's data and takes its saved offers (the initial ones the first time).
	/// </summary>
	protected virtual void Init()
	{
		_isInitialized = true;
		GetMerchant(string.Empty);
		MerchantManager manager = MerchantManager.Instance;
		if (manager != null && !string.IsNullOrEmpty(merchantId) && _merchantData != null)
		{
			List<MerchantOffer> offers = manager.IsOffersGenerated(merchantId) ? manager.GetOffers(merchantId) : manager.GetInitialOffers(merchantId);
			if (offers != null)
			{
				_merchantOffers = offers;
			}
		}
	}

	/// <summary>
	/// The game data of the merchant with the id, this merchant's own for an empty id (cached).
	/// </summary>
	public ProtoMerchant GetMerchant(string id)
	{
		if (!string.IsNullOrEmpty(id) && id != merchantId)
		{
			return PelneVexDatabase.GetDataByTypeAndId<ProtoMerchant>(id);
		}
		if (_merchantData == null && !string.IsNullOrEmpty(merchantId))
		{
			_merchantData = PelneVexDatabase.GetDataByTypeAndId<ProtoMerchant>(merchantId);
		}
		return _merchantData;
	}

	public List<MerchantOffer> GetOffers()
	{
		return _merchantOffers;
	}

	/// <summary>
	/// The offers after a refresh, as the dialog shows them.
	/// </summary>
	public List<MerchantOffer> GetRefreshedOffers()
	{
		if (!_isInitialized)
		{
			Init();
		}
		RefreshOffers();
		return _merchantOffers;
	}

	/// <summary>
	/// Seconds a dismissed slot waits before its offer shows.
	/// </summary>
	public int GetWaitSeconds()
	{
		ProtoMerchant data = GetMerchant(string.Empty);
		return data != null ? data.offerWaitSeconds : 0;
	}

	/// <summary>
	/// Waiting offers whose wait is over become open; the list is topped up to the merchant's
	/// minimum number of offers.
	/// </summary>
	public virtual void RefreshOffers()
	{
		if (_merchantData == null || _merchantOffers == null)
		{
			return;
		}
		bool changed = false;
		long now = SVTime.CurrentUnix();
		foreach (MerchantOffer offer in _merchantOffers)
		{
			if (offer.state == WAIT_STATE && offer.dismissTime + GetWaitSeconds() <= now)
			{
				offer.state = string.Empty;
				changed = true;
			}
		}
		while (_merchantOffers.Count < _merchantData.minOffers)
		{
			MerchantOffer offer = GetNewOffer();
			if (offer == null || !ValidateOffer(offer))
			{
				break;
			}
			offer.index = _merchantOffers.Count;
			_merchantOffers.Add(offer);
			changed = true;
		}
		if (changed)
		{
			UpdateOfferData();
		}
	}

	/// <summary>
	/// Replaces the offer at the index (sold) with a new one.
	/// </summary>
	public MerchantOffer NewOffer(int index)
	{
		MerchantOffer offer = GetNewOffer(index);
		if (offer == null)
		{
			return null;
		}
		offer.index = index;
		offer.state = string.Empty;
		ReplaceOffer(index, offer);
		return offer;
	}

	/// <summary>
	/// Replaces the offer at the index with a new one that first waits, timed from now.
	/// </summary>
	public MerchantOffer DismissOffer(int index)
	{
		MerchantOffer offer = GetNewOffer(index, true);
		if (offer == null)
		{
			return null;
		}
		offer.index = index;
		offer.state = WAIT_STATE;
		offer.dismissTime = SVTime.CurrentUnix();
		ReplaceOffer(index, offer);
		return offer;
	}

	private void ReplaceOffer(int index, MerchantOffer offer)
	{
		if (index >= 0 && index < _merchantOffers.Count)
		{
			_merchantOffers[index] = offer;
		}
		UpdateOfferData();
	}

	/// <summary>
	/// The player filled the offer: the sale is tracked. Its one caller, the event merchant's Sell
	/// ("Tracking Analytic"), takes the items, pays the rewards and replaces the offer itself.
	/// </summary>
	public virtual MerchantOffer Sell(MerchantOffer offer, Vector3 dooberStartPosition, bool isPayToComplete)
	{
		StatManager.Instance.TrackCount("game_actions", merchantId, isPayToComplete ? "PayToComplete" : "Sell", offer.itemId, WellezoConvert.ToStringInvariant(offer.amount), WellezoConvert.ToStringInvariant(offer.points), 1);
		return offer;
	}

	/// <summary>
	/// A merchant whose offers MerchantManager keeps gets its new offer from MerchantManager
	/// (onlySchedule passed on as its dismiss flag). Otherwise: the first offer of the pool that
	/// differs from the replaced one and passes ValidateOffer; null when none does.
	/// </summary>
	public virtual MerchantOffer GetNewOffer(int oldOfferIndex = -1, bool onlySchedule = false)
	{
		MerchantManager manager = MerchantManager.Instance;
		List<MerchantOffer> managerOffers;
		if (manager != null && !string.IsNullOrEmpty(merchantId) && manager.MerchantOffers.TryGetValue(merchantId, out managerOffers) && managerOffers == _merchantOffers)
		{
			return manager.GetNewOffer(merchantId, oldOfferIndex, onlySchedule);
		}
		MerchantOffer oldOffer = (oldOfferIndex >= 0 && oldOfferIndex < _merchantOffers.Count) ? _merchantOffers[oldOfferIndex] : null;
		foreach (MerchantOffer offer in BuildOfferPool())
		{
			if (oldOffer != null && offer.itemId == oldOffer.itemId)
			{
				continue;
			}
			if (ValidateOffer(offer))
			{
				return offer;
			}
		}
		return null;
	}

	/// <summary>
	/// An offer of an item already on offer is refused.
	/// </summary>
	protected virtual bool ValidateOffer(MerchantOffer offer)
	{
		return !_merchantOffers.Any(o => o.itemId == offer.itemId);
	}

	/// <summary>
	/// One offer for each source the player may sell (its requirement holds, its item is known and
	/// unlocked), in a weighted random order unless whiteList is off.
	/// </summary>
	protected virtual List<MerchantOffer> BuildOfferPool(bool whiteList = true)
	{
		List<MerchantOffer> offerPool = new List<MerchantOffer>();
		ProtoMerchant data = GetMerchant(string.Empty);
		if (data == null || data.sources == null)
		{
			return offerPool;
		}
		int level = SVLevelManager.Instance != null ? SVLevelManager.Instance.Level : 0;
		foreach (ProtoMerchantSource source in data.sources)
		{
			if (!source.customRequirement.EvaluateOrDefault(true))
			{
				continue;
			}
			ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(source.itemId);
			if (item == null || item.levelUnlock > level)
			{
				continue;
			}
			offerPool.Add(BuildSingleOffer(item, source));
		}
		if (whiteList)
		{
			offerPool = SortOfferPool(offerPool);
		}
		return offerPool;
	}

	/// <summary>
	/// Highest chance first, each chance scaled by a random factor.
	/// </summary>
	protected virtual List<MerchantOffer> SortOfferPool(List<MerchantOffer> offerPool)
	{
		foreach (MerchantOffer offer in offerPool)
		{
			offer.chances *= Random.Range(0f, 1f);
		}
		return offerPool.OrderByDescending(o => o.chances).ToList();
	}

	/// <summary>
	/// Keeps the offers in slot order.
	/// </summary>
	protected virtual void SortOffers()
	{
		_merchantOffers = _merchantOffers.OrderBy(o => o.index).ToList();
	}

	/// <summary>
	/// An offer of the source's item: an amount in the item's stack range, its value in coins,
	/// the merchant's gold and xp bonus.
	/// </summary>
	protected virtual MerchantOffer BuildSingleOffer(ProtoInventoryItem item, ProtoMerchantSource source)
	{
		MerchantOffer offer = new MerchantOffer();
		int low;
		int high;
		MerchantManager.CalculateOfferRange(item, out low, out high);
		int amount = Mathf.Max(1, high > low ? Random.Range(low, high + 1) : low);
		offer.items = new MerchantOfferItem[] { new MerchantOfferItem(item.id, amount) };
		offer.id = item.id;
		offer.protoItem = item;
		offer.chances = source.chance;
		offer.maxSlots = source.maxSlots;
		offer.sourceId = source.itemId;
		offer.merchantId = merchantId;
		offer.coinPrice = item.value() * amount;
		offer.basePrice = offer.coinPrice;
		offer.xp = item.offerXp;
		ProtoMerchant data = GetMerchant(string.Empty);
		if (data != null)
		{
			offer.bonus = Mathf.RoundToInt((data.goldBonusMultiplier - 1f) * offer.coinPrice);
			offer.xpBonus = Mathf.RoundToInt((data.xpBonusMultiplier - 1f) * offer.xp);
		}
		return offer;
	}

	/// <summary>
	/// The offers changed: saved, and listeners told.
	/// </summary>
	protected void UpdateOfferData()
	{
		SVGameManager.RequestSaveUserBlob();
		if (OnOffersChanged != null)
		{
			OnOffersChanged();
		}
	}

	public virtual BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary blob = new BlobSaveDictionary();
		blob.Add(OFFERS_KEY, new BlobSaveList((from offer in _merchantOffers select MerchantManager.Instance.GetSaveDataForProtoOffer(offer)).GetEnumerator(), true));
		blob.Add(POINTS_KEY, new BlobSaveList((from offer in _merchantOffers select offer.points).GetEnumerator(), true));
		blob.Add(MERCHANT_KEY, merchantId);
		return blob;
	}

	public virtual void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		_merchantOffers = new List<MerchantOffer>();
		merchantId = membersAndValues.GetOrDefault(MERCHANT_KEY, merchantId);
		_merchantData = null;
		GetMerchant(string.Empty);
		List<object> offers = membersAndValues.GetOrDefault<List<object>>(OFFERS_KEY, null);
		List<object> points = membersAndValues.GetOrDefault<List<object>>(POINTS_KEY, null);
		if (offers == null)
		{
			return;
		}
		for (int i = 0; i < offers.Count; i++)
		{
			MerchantOffer offer = new MerchantOffer();
			MerchantManager.Instance.RestoreProtoOffer(offer, offers[i] as Dictionary<string, object>);
			offer.index = i;
			offer.points = points != null && i < points.Count ? System.Convert.ToInt32(points[i]) : 0;
			_merchantOffers.Add(offer);
		}
	}
}
