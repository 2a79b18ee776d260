using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's in-app purchases, kept in the user blob: each purchase (item code, price, time),
/// the store transactions already granted (so none is granted twice), the total spent, and the
/// cheater mark. Purchases fall into categories by what they give: hard currency, soft currency,
/// or a package; theme packs also count as "theme_packs".
/// </summary>
public class PlayerPurchaseTracker : MonoBehaviour, IUserBlobCallbacks2
{
	public const string ThemePacksCategory = "theme_packs";

	private const string PurchasesKey = "purchases";
	private const string GrantedKey = "granted";
	private const string CheaterKey = "cheater";
	private const string SocialBuyOfferKey = "socialBuyOffer";
	private const string ItemCodeKey = "item";
	private const string PriceKey = "price";
	private const string TimestampKey = "time";

	public static PlayerPurchaseTracker Instance { get; private set; }

	private class Purchase
	{
		public string ItemCode;
		public float Price;
		public long Timestamp;
	}

	private readonly List<Purchase> _purchases = new List<Purchase>();

	private readonly HashSet<string> _grantedTransactions = new HashSet<string>();

	private bool _markedAsCheater;

	/// <summary>
	/// When the social buy offer last showed in the store.
	/// </summary>
	public long LastSocialBuyOfferTimestamp { get; set; }

	public void Awake()
	{
		Instance = this;
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public static bool IsMarkedAsCheater()
	{
		return Instance != null && Instance._markedAsCheater;
	}

	public static bool IsIAPPurchased(string itemCode)
	{
		return Instance != null && Instance._purchases.Exists(p => p.ItemCode == itemCode);
	}

	public bool HasGrantedTransaction(string transactionId)
	{
		return _grantedTransactions.Contains(transactionId);
	}

	public void SaveGrantedTransaction(string transactionId)
	{
		_grantedTransactions.Add(transactionId);
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// Records count purchases of the item at this price and time.
	/// </summary>
	public void UpdatePurchaseData(string itemCode, float price, long timestamp, int count)
	{
		for (int i = 0; i < count; i++)
		{
			_purchases.Add(new Purchase { ItemCode = itemCode, Price = price, Timestamp = timestamp });
		}
		SVGameManager.RequestSaveUserBlob();
	}

	public float getTotalSpent()
	{
		float total = 0f;
		foreach (Purchase purchase in _purchases)
		{
			total += purchase.Price;
		}
		return total;
	}

	public long getLastTransactionTimestamp()
	{
		return _purchases.Count > 0 ? _purchases[_purchases.Count - 1].Timestamp : 0;
	}

	/// <summary>
	/// The item codes of the purchases of this category, newest first.
	/// </summary>
	public List<string> getLastTransactionItemCodes(PurchaseCategory category)
	{
		List<string> codes = new List<string>();
		for (int i = _purchases.Count - 1; i >= 0; i--)
		{
			if (GetCategory(_purchases[i].ItemCode) == category)
			{
				codes.Add(_purchases[i].ItemCode);
			}
		}
		return codes;
	}

	/// <summary>
	/// The item code of the newest purchase of this category, empty when none.
	/// </summary>
	public string getLastTransactionItemCode(PurchaseCategory category)
	{
		List<string> codes = getLastTransactionItemCodes(category);
		return codes.Count > 0 ? codes[0] : string.Empty;
	}

	/// <summary>
	/// When the newest purchase of this category ("theme_packs") was made, 0 when none.
	/// </summary>
	public long GetLastTransactionTimestampByCategory(string category)
	{
		if (category != ThemePacksCategory)
		{
			return 0;
		}
		HashSet<string> themePacks = new HashSet<string>();
		foreach (ProtoInAppPurchase pack in IAPManager.GetAllThemePacks())
		{
			themePacks.Add(pack.itemCode);
		}
		for (int i = _purchases.Count - 1; i >= 0; i--)
		{
			if (themePacks.Contains(_purchases[i].ItemCode))
			{
				return _purchases[i].Timestamp;
			}
		}
		return 0;
	}

	/// <summary>
	/// Hard or soft currency when the purchase gives only that currency, else a package.
	/// </summary>
	private static PurchaseCategory GetCategory(string itemCode)
	{
		Dictionary<string, ProtoInAppPurchase> all = PelneVexDatabase.GetDataByType<ProtoInAppPurchase>();
		if (all != null)
		{
			foreach (ProtoInAppPurchase iap in all.Values)
			{
				if (iap.itemCode == itemCode && iap.currencyAmounts != null && iap.currencyAmounts.Length == 1)
				{
					string currency = iap.currencyAmounts[0].Key;
					if (string.Equals(currency, GameProtoDatabase.GetHardCostCurrencyName(), StringComparison.InvariantCultureIgnoreCase))
					{
						return PurchaseCategory.HardCurrency;
					}
					if (string.Equals(currency, GameProtoDatabase.GetSoftCostCurrencyName(), StringComparison.InvariantCultureIgnoreCase))
					{
						return PurchaseCategory.SoftCurrency;
					}
				}
			}
		}
		return PurchaseCategory.Package;
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary blob = new BlobSaveDictionary();
		BlobSaveList purchases = new BlobSaveList();
		foreach (Purchase purchase in _purchases)
		{
			BlobSaveDictionary entry = new BlobSaveDictionary();
			entry.Add(ItemCodeKey, purchase.ItemCode);
			entry.Add(PriceKey, purchase.Price);
			entry.Add(TimestampKey, purchase.Timestamp);
			purchases.Add(entry);
		}
		blob.Add(PurchasesKey, purchases);
		blob.Add(GrantedKey, new BlobSaveList(_grantedTransactions.GetEnumerator()));
		blob.Add(CheaterKey, _markedAsCheater);
		blob.Add(SocialBuyOfferKey, LastSocialBuyOfferTimestamp);
		return blob;
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		_purchases.Clear();
		_grantedTransactions.Clear();
		List<object> purchases = membersAndValues.GetList<object>(PurchasesKey);
		if (purchases != null)
		{
			foreach (object item in purchases)
			{
				Dictionary<string, object> entry = item as Dictionary<string, object>;
				if (entry != null)
				{
					_purchases.Add(new Purchase
					{
						ItemCode = entry.GetOrDefault(ItemCodeKey, string.Empty),
						Price = Convert.ToSingle(entry.GetOrDefault(PriceKey, (object)0f)),
						Timestamp = Convert.ToInt64(entry.GetOrDefault(TimestampKey, (object)0L)),
					});
				}
			}
		}
		List<string> granted = membersAndValues.GetList<string>(GrantedKey);
		if (granted != null)
		{
			_grantedTransactions.UnionWith(granted);
		}
		_markedAsCheater = membersAndValues.GetOrDefault(CheaterKey, false);
		LastSocialBuyOfferTimestamp = Convert.ToInt64(membersAndValues.GetOrDefault(SocialBuyOfferKey, (object)0L));
	}
}
