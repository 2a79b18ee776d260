/*
 * Builds the package lists for the in-game buy page and raises alerts on its tabs. Static methods
 * read settings and experiment variants, then filter ProtoInAppPurchase records by card type,
 * requirements, visibility and whether the store lists their item code. They then swap in
 * repeat-buyer and flash-sale variants and pick a display set through SelectPackages. Theme packs
 * rotate through fixed-length periods counted from a constant timestamp. The MonoBehaviour
 * instance subscribes to game events in Start and unsubscribes in OnDestroy, and it saves its
 * alert bookkeeping through the user blob callbacks. Instance is assigned in the constructor, and
 * GetCurrentThemePack and NumThemePacksRemaining dereference it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

using Wellezo.Core.Util;
using Wellezo.Payments.IAP;

using IAPHelper = IAPExtension.IAPHelper;


/// <summary>
/// Acts both as a static helper for package selection and as a scene component whose four member
/// fields are saved and restored through IUserBlobCallbacks2 after Awake registers it.
/// </summary>
public class IAPManager : MonoBehaviour, IUserBlobCallbacks2 {
	

#region Init
	private const string kLogGroup = "IAPManager";
#endregion

	// this module covers all the logic to fill the buypage


	//===============================================================================
	// ProtoV2 Settings
	//===============================================================================

	public const string RECOMMENDED_PACKAGES_SETTING_ID = "recommended_iap_packages";

	//Following functions are used to check if settings are true or not.

	public static bool UseNewDialog(){
		// Each of these flags evaluates a setting's expression as a bool, with false as the
		// default value passed to EvaluateOrDefault.
		return PelneVexDatabase.GetSetting("BuyPage_NewDialog").expressionValue.EvaluateOrDefault((bool)false);
	}

	public static bool UseNewLayout(){
		return PelneVexDatabase.GetSetting("BuyPage_NewLayout").expressionValue.EvaluateOrDefault((bool)false);
	}

	public static bool ShowThemePack () {
		return PelneVexDatabase.GetSetting ("BuyPage_ShowThemePack").expressionValue.EvaluateOrDefault ((bool)false);
	}

	public static bool AreConsumablesAvailable() {
		return PelneVexDatabase.GetSetting("ConsumablesAvailable").expressionValue.EvaluateOrDefault((bool)false);
	}



	/// <summary>
	/// Returns the lowest unlock level among the special cost currencies that exist as
	/// ProtoInventoryItem records, or 0 when none exists. Zero doubles as "nothing found yet", so a
	/// currency whose levelUnlock is 0 is overwritten by the next one: levels [12, 8] give 8, and
	/// levels [0, 5] give 5.
	/// </summary>
	private static int GetSandDollarUnlockLevel()
	{
		int min_level = 0;
		string[] currency_names = GameProtoDatabase.GetSpecialCostCurrencyNames();
		for(int i = 0; i < currency_names.Length; i++)
		{
			ProtoInventoryItem currency = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(currency_names[i]);
			if (currency != null)
			{
				if(min_level == 0 || currency.levelUnlock < min_level)
				{
					min_level = currency.levelUnlock; 
				}
			} 
		}
		return min_level;
	}

	public static bool AreSandDollarsAvailable()
	{
		// When no special currency record is found the unlock level is 0, so this is true at any
		// non-negative level.
		return SVLevelManager.Instance.Level >= GetSandDollarUnlockLevel();
	}


	//===============================================================================
	// Common
	//===============================================================================

	public IAPManager()
	{
		// Instance is set when Unity constructs the component, before Awake, and it is cleared
		// again in OnDestroy.
		Instance = this;
	}

	/// <summary>
	/// Shorthand for the purchaser held by the package singleton, whose PurchasableItemsById is the
	/// store catalogue that every filter below checks.
	/// </summary>
	private static Wellezo.Payments.IAP.InAppPurchaserBase InAppPurchaser
	{
		get { return InAppPurchasePackage.instance.InAppPurchaser; }
	}

	/// <summary>
	/// Maps a page type to its currency name. Any value not listed returns null, and OpenBuyPage
	/// checks for null before calling SetPage.
	/// </summary>
	public static string IAPPageCurrencyTypeToString(IAPPageCurrencyType type)
	{
		switch(type)
		{
		case IAPPageCurrencyType.SoftCurrency:
			return GameProtoDatabase.GetSoftCostCurrencyName();
		case IAPPageCurrencyType.HardCurrency:
			return GameProtoDatabase.GetHardCostCurrencyName();
		case IAPPageCurrencyType.SpecialCurrency:
			return GameProtoDatabase.GetSpecialCostCurrencyName();
		case IAPPageCurrencyType.Consumables:
			return GameProtoDatabase.GetConsumablesCurrencyName();
		}
		return null;
	}

	/// <summary>
	/// Types not listed fall back to the Coins card type.
	/// </summary>
	public static IAPCardType IAPPageCurrencyTypeToCardType(IAPPageCurrencyType type)
	{
		switch(type)
		{
		case IAPPageCurrencyType.SoftCurrency:
			return IAPCardType.Coins;
		case IAPPageCurrencyType.HardCurrency:
			return IAPCardType.Keys;
		case IAPPageCurrencyType.SpecialCurrency:
			return IAPCardType.SpecialCurrency;
		case IAPPageCurrencyType.Consumables:
			return IAPCardType.Consumables;
		default:
			return IAPCardType.Coins;
		}
	}

	//-------------------------------------------------------------------------------

	public static void LoadBuyPageAtlas()
	{
	}

	public static void UnloadBuyPageAtlas()
	{
	}


	//===============================================================================
	// Data & Runtime data
	//===============================================================================
	

	public static HashSet<string> GetBuypagePackagesToShowFromSettings(IAPPageCurrencyType type)
	{
		// Builds setting keys such as "Buypage_Package_Gems_1" through "_6". Page types other than
		// hard and soft currency return null, which callers treat as "no override".
		string id = "Buypage_Package_";

		if(type == IAPPageCurrencyType.HardCurrency)
		{
			id += "Gems_";
		}
		else if(type == IAPPageCurrencyType.SoftCurrency)
		{
			id += "Coins_";
		}
		else
		{
			return null;
		}

		HashSet<string> packagesToShow = new HashSet<string>();
		// The six slots are all-or-nothing. A missing setting, an empty code or a code the store
		// does not list discards the whole set and returns null, so GetAllPackagesOfType then
		// shows every matching package.
		for(int i = 1; i <= 6; i++)
		{
			string key = id + i.ToString();
			ProtoSetting setting = PelneVexDatabase.GetSetting(key);
			if(setting == null)
			{
				packagesToShow = null;
				break;
			}


			// Variants 0 and 3 read the setting's originalStringValue, and every other variant
			// reads its stringValue.
			int exp = EosManager.Instance.GetExperimentVariantAsInt("tt_buypage_onoff");

			string item_code = 
				(exp == 0 || exp == 3) 
				? setting.originalStringValue 
				: setting.stringValue;

			if(String.IsNullOrEmpty(item_code) 
			   || !InAppPurchaser.PurchasableItemsById.ContainsKey(item_code))
			{
				packagesToShow = null;
				break;
			}

			packagesToShow.Add(item_code);
		}
		return packagesToShow;
	}

	/// <summary>
	/// Records per page type whether the last GetAllPackagesOfType call used the settings-driven
	/// set. Until that call has run for a type, IsUsingOptimizedPackage reports false.
	/// </summary>
	private static Dictionary<IAPPageCurrencyType, bool> useOptimizedPackages = new Dictionary<IAPPageCurrencyType, bool>();


	/// <summary>
	/// Collects visible, purchasable packages of the page's card type whose requirements are met,
	/// optionally narrowed to the six-slot settings set, and then applies repeat-buyer swaps. The
	/// result keeps the database's enumeration order.
	/// </summary>
	public static List<ProtoInAppPurchase> GetAllPackagesOfType(IAPPageCurrencyType type)
	{
		List<ProtoInAppPurchase> packages = new List<ProtoInAppPurchase>(0);

		HashSet<string> packagesToShow = GetBuypagePackagesToShowFromSettings(type);
		useOptimizedPackages[type] = packagesToShow != null ? true : false;

		IAPCardType cardType = IAPPageCurrencyTypeToCardType(type);
		Dictionary<string, ProtoInAppPurchase> iaps = PelneVexDatabase.GetDataByType<ProtoInAppPurchase>(true);
		foreach (ProtoInAppPurchase iap in iaps.Values)
		{
			if (iap.cardType == cardType
				&& InAppPurchaser.PurchasableItemsById.ContainsKey(iap.itemCode)
				&& iap.showToUser
				&& iap.MeetsRequirements())
			{
				// A null set means no narrowing, so every package that passes the filters is kept.
				if(packagesToShow == null || packagesToShow.Contains(iap.itemCode))
				{					
					packages.Add(iap);
				}
			}
		}

		// The swap runs after narrowing, so the settings set is matched against the original item
		// codes and not against the replacements.
		ReplaceRepeatBuyerPackages(packages);

		return packages;
	}

	public static bool IsUsingOptimizedPackage(IAPPageCurrencyType type)
	{
		// Variants 0 and 3 always report false, whatever the cache holds.
		int exp = EosManager.Instance.GetExperimentVariantAsInt("tt_buypage_onoff");
		return 
			(exp == 0 || exp == 3) 
			? false 
			: useOptimizedPackages.ContainsKey(type)
			? useOptimizedPackages[type]
			: false; 
	}

	/// <summary>
	/// Replaces packages in place with their sale versions, whose id is the base id plus
	/// SALE_ID_SUFFIX plus the discount. For example, id "gems_small" with a discount of 20 looks
	/// up "gems_smallSale20". It returns true when at least one entry was swapped, and it returns
	/// false without changes when the sale is expired or the tt_flash_sale variant is 0.
	/// </summary>
	public static bool ReplaceSalePackages(List<ProtoInAppPurchase> packages)
	{
		bool expired = IsFlashSaleTimeExpired();
		
		if(expired || EosManager.Instance.GetExperimentVariantAsInt("tt_flash_sale") == 0)
		{
			return false;
		}


		Wellezo.Payments.IAP.InAppPurchaserBase purchaser = InAppPurchasePackage.instance.InAppPurchaser;

		bool changed = false;
		for (int i = 0; i < packages.Count; i++)
		{
			ProtoInAppPurchase iap = packages[i];
			ProtoInAppPurchase saleIAP = PelneVexDatabase.GetDataByTypeAndId<ProtoInAppPurchase>(iap.id + SALE_ID_SUFFIX + GetFlashSaleDiscount().ToString());
			if (saleIAP != null
			    && purchaser.PurchasableItemsById.ContainsKey(saleIAP.itemCode)
			    && saleIAP.showToUser
			    )
			{
				// A player below the sale item's unlock level ends the whole loop, so this package
				// and every later one keep their regular version.
				if(SVLevelManager.Instance.Level < saleIAP.levelUnlock)
				{
					break;
				}
				
				PurchasableItem purchasableSaleIAP=null;
				// A swap also needs the helper to report the store item as on sale; the proto
				// record alone is not enough.
				if(purchaser.PurchasableItemsById.TryGetValue(saleIAP.itemCode, out purchasableSaleIAP)
				   && IAPHelper.IsOnSale(purchasableSaleIAP))
				{
					packages[i] = saleIAP;
					changed = true;
				}
			}
		}

		return changed;
	}

	/// <summary>
	/// The recommended path delegates sale handling to GetRecommendPackagesOfType, while the full
	/// path swaps in sale versions during a sale and strips sale items after it. Both paths then
	/// drop codes the store does not list and cut the list to its first six entries.
	/// </summary>
	public static List<ProtoInAppPurchase> GetPackages(IAPPageCurrencyType currencyType, bool recommended)
	{
		List<ProtoInAppPurchase> allIAPs;

		bool expired = IsFlashSaleTimeExpired();
		
		if(recommended)
		{
			// Sale swapping is requested only while the flash sale has not expired.
			allIAPs = GetRecommendPackagesOfType(currencyType, 0, false, !expired);
		}
		else 
		{
			allIAPs = GetAllPackagesOfType(currencyType);
			
			if(!expired)
			{
				ReplaceSalePackages(allIAPs);
			}
			else
			{
				// filter out any sale packages
				List<ProtoInAppPurchase> filtered = new List<ProtoInAppPurchase>(0);
				foreach(ProtoInAppPurchase iap in allIAPs)
				{
					if(!iap.isSaleItem)
					{
						filtered.Add(iap);
					}
				}
				allIAPs = filtered;
			}
		}

		ReadOnlyDictionary<string, Wellezo.Payments.IAP.PurchasableItem> purchaseableIaps = InAppPurchasePackage.instance.InAppPurchaser.PurchasableItemsById;
		
		// Checks purchasability again because the swaps above can bring in records that were not
		// part of the earlier filter.
		allIAPs= allIAPs.Where(iap=>purchaseableIaps.ContainsKey(iap.itemCode)).ToList();

		// limit packages up to 6
		allIAPs = allIAPs.Take(6).ToList();

		return allIAPs;
	}

	public static int GetFlashSaleDiscount()
	{
		// Reads the discount through ProtoSetting's int conversion. The value becomes part of the
		// sale id, so it must match the ids in the data.
		return (int)PelneVexDatabase.GetSetting("FlashSaleDiscount");
	}

	/// <summary>
	/// A missing setting or expression counts as not expired, an end time of 0 counts as expired,
	/// and any other value is expired once the current time is past it. With an end of 1000, a time
	/// of 1001 gives 1 and is expired, while a time of 1000 gives 0 and is not.
	/// </summary>
	public static bool IsFlashSaleTimeExpired()
	{
		bool expired = false;
		ProtoSetting endTimeProto = PelneVexDatabase.GetSetting("FlashSaleRuntimeEndtime");
		if(endTimeProto != null)
		{
			ProtoExpression endTimeExpression = endTimeProto.expressionValue;
			if(endTimeExpression != null)
			{
				long endTimeUnix = endTimeExpression.EvaluateOrDefault((long)0);
				if(endTimeUnix == 0)
				{
					return true;
				}
				else
				{
					long currentTimeUnix = SVTime.CurrentUnix();
					// Despite its name, this value is the number of seconds elapsed since the end
					// and is positive only after the end has passed.
					long remainingTimeInSeconds = currentTimeUnix - endTimeUnix;	
					if(remainingTimeInSeconds > 0)
					{
						expired = true;
					}
				}
			}
		}
		return expired;
	}

	//-------------------------------------------------------------------------
	// These functions allow us to swap packages in and out on the fly
	//-------------------------------------------------------------------------
	private static void ReplaceRepeatBuyerPackages(List<ProtoInAppPurchase> packages)
	{
		// Each entry whose repeatBuyerReplacement names an existing, purchasable and visible
		// record is swapped for that record. Only one step is followed: a replacement's own
		// replacement is not applied.
		for (int i = 0; i < packages.Count; i++)
		{
			ProtoInAppPurchase iap = packages[i];
			if (!string.IsNullOrEmpty(iap.repeatBuyerReplacement))
			{
				ProtoInAppPurchase repeatIAP = PelneVexDatabase.GetDataByTypeAndId<ProtoInAppPurchase>(iap.repeatBuyerReplacement);
				if (repeatIAP != null
					&& InAppPurchaser.PurchasableItemsById.ContainsKey(repeatIAP.itemCode)
					&& repeatIAP.showToUser)
				{
					packages[i] = repeatIAP;
				}
			}
		}
	}

	/// <summary>
	/// Returns visible, purchasable sale-only packages of the card type, sorted by their first
	/// currency amount. Packages without amounts sort last through int.MaxValue. For
	/// non-consumables SelectPackages returns three picks around index 0, and for consumables it
	/// returns the whole sorted list.
	/// </summary>
	public static List<ProtoInAppPurchase> GetSalePackagesOfType(IAPPageCurrencyType type)
	{
		List<ProtoInAppPurchase> packages = new List<ProtoInAppPurchase>(0);

		IAPCardType cardType = IAPPageCurrencyTypeToCardType(type);
		Dictionary<string, ProtoInAppPurchase> items = PelneVexDatabase.GetDataByType<ProtoInAppPurchase>(true); 
		if (items == null)
		{
			return packages;
		}
		foreach (ProtoInAppPurchase iap in items.Values)
		{
			if (iap != null 
			    && InAppPurchaser.PurchasableItemsById != null
			    && iap.cardType == cardType
			    && iap.MeetsRequirements()
			    && InAppPurchaser.PurchasableItemsById.ContainsKey(iap.itemCode)
			    && iap.showToUser && iap.isSaleItem)
				packages.Add(iap);
		}

		if (packages.Count == 0)
		{
			return packages;
		}

		// Sorting happens before the repeat-buyer swap, so the order reflects the original
		// records' amounts.
		packages.Sort(delegate(ProtoInAppPurchase a, ProtoInAppPurchase b) {
			int amountA = a.currencyAmounts.Length > 0 ? a.currencyAmounts[0].Value : int.MaxValue;
			int amountB = b.currencyAmounts.Length > 0 ? b.currencyAmounts[0].Value : int.MaxValue;
			return amountA.CompareTo(amountB);
		});

		ReplaceRepeatBuyerPackages(packages);

		List<ProtoInAppPurchase> selectedPackages = SelectPackages(0, packages, (type != IAPPageCurrencyType.Consumables));

		return selectedPackages;
	}

	/// <summary>
	/// Averages the store price of up to numTransactions of the player's recent codes in the
	/// category that the store still lists. For example, found prices 1.99 and 4.99 give 3.49, and
	/// when none is found the result is 0.
	/// </summary>
	public static decimal GetAvgSpentOnLastTransactions(PurchaseCategory cat,int numTransactions=5)
	{
		int numIAPsFound=0;
		decimal spentAmt=0m;
		
		List<string> iapItemCodes=null;

		if(PlayerPurchaseTracker.Instance!=null)
		{
			iapItemCodes=PlayerPurchaseTracker.Instance.getLastTransactionItemCodes(cat);
		}

		if(IAPManager.InAppPurchaser != null
		  && IAPManager.InAppPurchaser.PurchasableItemsById!=null)
		{
			if(iapItemCodes!=null && iapItemCodes.Count>0)
			{
				iapItemCodes.Reverse();//as the last transactions are stored from 0-4 ie 4th being latest transaction
				
				foreach(string iapItemCode in iapItemCodes)
				{
					if(!iapItemCode.IsNullOrEmpty())
					{
						if(IAPManager.InAppPurchaser.PurchasableItemsById.ContainsKey(iapItemCode))
						{
							spentAmt+=IAPManager.InAppPurchaser.PurchasableItemsById[iapItemCode].PriceAmount;
							numIAPsFound++;
						}
						// The count limit applies only to codes the store lists, so codes it no
						// longer offers do not use up the quota.
						if(numIAPsFound>=numTransactions)
							break;
					}
				}
			}
		}
		
		return (numIAPsFound==0) ? 0m : spentAmt/numIAPsFound;
	}

	/// <summary>
	/// Returns the highest-priced recent code that the store lists, or an empty string when there
	/// is no history. Prices are compared against a starting amount of zero, so a code is chosen
	/// only if its price is above zero, and on equal prices the earlier code is kept.
	/// </summary>
	public static string GetMaxOfLastTransactionItemCodes(PurchaseCategory cat)
	{
		List<string> iapItemCodes=PlayerPurchaseTracker.Instance.getLastTransactionItemCodes(cat);
		
		if(iapItemCodes!=null && iapItemCodes.Count>0)
		{
			string maxOfLastItemCodes = string.Empty;
			decimal maxOfLastAmount=0m;
			
			foreach(string iapItemCode in iapItemCodes)
			{
				if(IAPManager.InAppPurchaser.PurchasableItemsById.ContainsKey(iapItemCode))
				{
					if(maxOfLastItemCodes==null)
					{
						maxOfLastItemCodes=iapItemCode;
						maxOfLastAmount=IAPManager.InAppPurchaser.PurchasableItemsById[iapItemCode].PriceAmount;
					}
					else
					{
						decimal currentAmt=IAPManager.InAppPurchaser.PurchasableItemsById[iapItemCode].PriceAmount;
						if(maxOfLastAmount<currentAmt)
						{
							maxOfLastItemCodes=iapItemCode;
							maxOfLastAmount=currentAmt;
						}
					}
				}
			}
			
			return maxOfLastItemCodes;
		}
		
		return string.Empty;
	}

	/// <summary>
	/// Anchors the recommendation on the player's most expensive recent purchase in the category.
	/// It returns null for other page types, with no history, or when that code is not among the
	/// recommended packages. For sorted packages [A, B, C, D] with B as the anchor,
	/// SelectPackages(2) yields [B, D, C]; with D as the anchor the index 4 is clamped to 3 and
	/// gives the same set.
	/// </summary>
	public static List<ProtoInAppPurchase> GetOptimizedRecommendedPackagesOfType(IAPPageCurrencyType type, int numToGet = 3)
	{
		PurchaseCategory cat;
		if(type == IAPPageCurrencyType.HardCurrency)
		{
			cat = PurchaseCategory.HardCurrency;
		}
		else if(type == IAPPageCurrencyType.SoftCurrency)
		{
			cat = PurchaseCategory.SoftCurrency;
		}
		else
		{
			return null;
		}

		string last_purchased = GetMaxOfLastTransactionItemCodes(cat);
		if(string.IsNullOrEmpty(last_purchased))
		{
			return null;
		}

		List<ProtoInAppPurchase> packages = new List<ProtoInAppPurchase>();

		IAPCardType cardType = IAPPageCurrencyTypeToCardType(type);
		foreach (ProtoInAppPurchase iap in PelneVexDatabase.GetDataByType<ProtoInAppPurchase>(true).Values) 
		{
			if (iap.cardType == cardType
				&& iap.MeetsRequirements()
				&& InAppPurchaser.PurchasableItemsById.ContainsKey(iap.itemCode)
				&& iap.showToUser
				&& iap.recommend)
			{
				packages.Add (iap);
			}
		}

		// Indexing [0] requires every recommended package to have at least one currency amount.
		packages.Sort((ProtoInAppPurchase a, ProtoInAppPurchase b) =>
		{
			return a.currencyAmounts[0].Value.CompareTo(b.currencyAmounts[0].Value);
		});

		for(int i = 0; i < packages.Count; i++)
		{
			if(packages[i].itemCode == last_purchased)
			{
				return SelectPackages(i+1, packages);
			}
		}

		return null;
	}

	//-------------------------------------------------------------------------

	public static List<ProtoInAppPurchase> GetRecommendPackagesOfType(IAPPageCurrencyType type, int hardCurrencyCost = 0, bool includeStarterPack = false, bool replaceSalePackages = true)
	{
		int exp = EosManager.Instance.GetExperimentVariantAsInt("tt_buypage_onoff");
		// Variants 1 and 3 try the anchor-based list first and fall back to the logic below when
		// it returns null.
		if(exp == 1 || exp == 3)
		{
			List<ProtoInAppPurchase> optimized = GetOptimizedRecommendedPackagesOfType(type);
			if(optimized != null)
			{
				if(replaceSalePackages) ReplaceSalePackages(optimized);
				return optimized;
			}
		}


		PlayerPurchaseTracker tracker = PlayerPurchaseTracker.Instance;
		
		string iapItemCode = String.Empty;
		if (type == IAPPageCurrencyType.HardCurrency)
		{
			iapItemCode = tracker.getLastTransactionItemCode(PurchaseCategory.HardCurrency);
		}
		else if (type == IAPPageCurrencyType.SoftCurrency)
		{
			iapItemCode = tracker.getLastTransactionItemCode(PurchaseCategory.SoftCurrency);
		}
		
		// When the page's own category has no last transaction, or the page type is neither hard
		// nor soft currency, the general package category is used as the anchor.
		if (iapItemCode == String.Empty)
		{
			iapItemCode = tracker.getLastTransactionItemCode(PurchaseCategory.Package);
		}

		double lastPriceAmount = 0.0;	
		List<ProtoInAppPurchase> packages = new List<ProtoInAppPurchase>(0);

		IAPCardType cardType = IAPPageCurrencyTypeToCardType(type);


		// The setting is a comma-separated list of ids. When it is missing or empty every
		// recommended package is allowed, and entries are not trimmed, so ids must be listed
		// without spaces.
		string ids = (string)PelneVexDatabase.GetSetting(RECOMMENDED_PACKAGES_SETTING_ID);
		string[] recommended_ids = null;
		if(!string.IsNullOrEmpty(ids))
		{
			recommended_ids = ids.Split(new char[] {','});
		}

		Dictionary<string, ProtoInAppPurchase> iaps = PelneVexDatabase.GetDataByType<ProtoInAppPurchase>(true);
		foreach (ProtoInAppPurchase iap in iaps.Values) 
		{
			if (iap.cardType == cardType
				&& iap.MeetsRequirements()
				&& InAppPurchaser.PurchasableItemsById.ContainsKey(iap.itemCode)
				&& iap.showToUser && iap.recommend)
			{

				if(recommended_ids == null
				   || recommended_ids.Length == 0
				   || recommended_ids.Contains(iap.id)
				)
					packages.Add (iap);
			}
		}
		
		if (packages.Count == 0)
		{
			return packages;
		}

		// Ascending order by first currency amount is what makes the index-based choices below
		// work as price tiers.
		packages.Sort((ProtoInAppPurchase a, ProtoInAppPurchase b) =>
		{
			return a.currencyAmounts[0].Value.CompareTo(b.currencyAmounts[0].Value);
		});

		ReplaceRepeatBuyerPackages(packages);

		// The default pick is built around the cheapest tier. SelectPackages also pads the
		// packages list to at least three entries by repeating its first entry.
		List<ProtoInAppPurchase> allIAPs = SelectPackages(0, packages, (type != IAPPageCurrencyType.Consumables));

		// The sale swap edits packages, which only the later SelectPackages calls read. When sale
		// items exist, the list is narrowed to them, so the price and currency steps pick among
		// sale items only.
		if(replaceSalePackages && ReplaceSalePackages(packages))
		{
			// choose only sale items
			List<ProtoInAppPurchase> saleOnlyPackages = packages.Where(x => x.isSaleItem).ToList();
			if(saleOnlyPackages.Count > 0)
			{
				packages = saleOnlyPackages;
			}
		}

		
		// Picks the package with the smallest price increase over the last purchase, or the last
		// package when nothing costs more. For example, a last purchase of 4.99 against prices
		// 1.99, 4.99, 9.99 and 19.99 gives differences -3, 0, 5 and 15, so the index is 2 and the
		// result is [4.99, 19.99, 9.99].
		if (iapItemCode != String.Empty
			&& InAppPurchaser.PurchasableItemsById.ContainsKey(iapItemCode))
		{
			lastPriceAmount = (double)InAppPurchaser.PurchasableItemsById[iapItemCode].PriceAmount;
			
			double minPriceTillNow = double.MaxValue;
			int indexOfMin = packages.Count - 1;
			
			for (int i = 0; i < packages.Count; ++i)
			{
				double currentPriceAmount = (double)InAppPurchaser.PurchasableItemsById[packages[i].itemCode].PriceAmount;
				double diff = currentPriceAmount - lastPriceAmount;
				if (diff > 0.0 && diff < minPriceTillNow)
				{
					minPriceTillNow = diff;
					indexOfMin = i;
				}
			}
			
			allIAPs = SelectPackages(indexOfMin, packages, (type != IAPPageCurrencyType.Consumables));
		}
		
		// When the chosen set cannot cover the hard currency cost, it is rebuilt around the
		// package with the smallest surplus. For example, a cost of 120 against gem amounts 50,
		// 100, 250 and 600 picks 250 at index 2, and the last package is used when none is enough.
		if (hardCurrencyCost > 0)
		{
			int maxGem = 0;
			foreach (ProtoInAppPurchase iap in allIAPs)
				maxGem = Mathf.Max(maxGem, GetHardCurrency(iap));
			
			if (maxGem < hardCurrencyCost)
			{
				int minDiff = int.MaxValue;
				int indexOfMin = packages.Count - 1;
				
				for (int i = 0; i < packages.Count; ++i)
				{
					int diff = GetHardCurrency(packages[i]) - hardCurrencyCost;
					if (diff >= 0 && diff < minDiff)
					{
						minDiff = diff;
						indexOfMin = i;
					}
				}
				
				allIAPs = SelectPackages(indexOfMin, packages, (type != IAPPageCurrencyType.Consumables));
			}
		}
		
		// Only the first starter pack is prepended, so the returned list can hold four entries.
		if (includeStarterPack)
		{
			List<ProtoInAppPurchase> starterIAPs = GetStarterPacks();
			if (starterIAPs != null && starterIAPs.Count > 0)
				allIAPs.Insert(0, starterIAPs[0]);
		}
		
		return allIAPs;
	}
	
	//-------------------------------------------------------------------------

	private static List<ProtoInAppPurchase> SelectPackages(int index, List<ProtoInAppPurchase> packages, bool centerSort=true)
	{
		List<ProtoInAppPurchase> selectedPackages = new List<ProtoInAppPurchase>(0);
		
		if (packages.Count > 0)
		{
			// pad the list to at least 3 packages
			while(packages.Count < 3)
			{
				packages.Add(packages[0]);
			}

			if(centerSort)
			{

				// Clamping keeps out-of-range anchors, such as the i+1 passed by the optimized
				// path, on the last tier.
				index = Mathf.Clamp(index, 0, packages.Count - 1);
				
				if (index == 0)
				{
					selectedPackages.Add(packages[index]);
					selectedPackages.Add(packages[index + 2]);
					selectedPackages.Add(packages[index + 1]);
				}
				else if (index == packages.Count - 1)
				{
					selectedPackages.Add(packages[index - 2]);
					selectedPackages.Add(packages[index]);
					selectedPackages.Add(packages[index - 1]);
				}
				else
				{
					selectedPackages.Add(packages[index - 1]);
					selectedPackages.Add(packages[index + 1]);
					selectedPackages.Add(packages[index]);
				}
			}
			else
			{
				selectedPackages = packages;
				selectedPackages.Sort((ProtoInAppPurchase a, ProtoInAppPurchase b) =>
				{
					return a.currencyAmounts[0].Value.CompareTo(b.currencyAmounts[0].Value);
				});

			}	
		}
				
		return selectedPackages;
	}
	
	/// <summary>
	/// Sums every currency entry whose key equals the HardCostCurrency setting; packages without
	/// that currency count as 0.
	/// </summary>
	public static int GetHardCurrency(ProtoInAppPurchase protoIap)
	{
		string hardCurrency = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
		
		int count = 0;
		foreach (KeyValuePair<string, int> pair in protoIap.currencyAmounts)
		{
			if (pair.Key == hardCurrency)
				count += pair.Value;
		}
		return count;
	}
	
	/// <summary>
	/// Filters on the starter card type, requirements and store listing only.
	/// </summary>
	public static List<ProtoInAppPurchase> GetStarterPacks()
	{
		List<ProtoInAppPurchase> starterIAPs = new List<ProtoInAppPurchase>(0);
		
		Dictionary<string, ProtoInAppPurchase> allIAPs = PelneVexDatabase.GetDataByType<ProtoInAppPurchase>(true);
		foreach (ProtoInAppPurchase iap in allIAPs.Values) 
		{
			if (iap.cardType == IAPCardType.StarterPack
				&& iap.MeetsRequirements()
				&& InAppPurchaser.PurchasableItemsById.ContainsKey(iap.itemCode))
			{
				starterIAPs.Add(iap);
			}
		}
		
		return starterIAPs;
	}

	//-------------------------------------------------------------------------
	// ThemePack functions
	//-------------------------------------------------------------------------

	// we can get the period number from any timestamp, so let's use a known timestamp as the start
	private static long ThemePackStartTime = 1483344000;

	/// <summary>
	/// 604800 seconds is seven days, the length of one theme pack period.
	/// </summary>
	private static int ThemePackCooldown = 604800;

	// returns the period number since the start timestamp, where each period is equal to the cooldown
	public static int GetThemePackPeriodNumber(long timestamp = 0)
	{
		// if no timestamp is passed in, then use the current time
		if(timestamp == 0)
		{
			timestamp = SVTime.CurrentUnix();
		}

		long diff = timestamp - ThemePackStartTime;
		// For example, a timestamp 1,300,000 seconds after the anchor gives 2.15 periods, which
		// floors to period 2.
		int periodNumber = Mathf.FloorToInt((float)diff / (float)ThemePackCooldown);

		// negative periods are clamped to 0
		if(periodNumber < 0) return 0;

		return periodNumber;
	}

	/// <summary>
	/// Unix time at which the current period began.
	/// </summary>
	private static long GetThemePackStartTime()
	{
		int period_num = GetThemePackPeriodNumber();
		return ThemePackStartTime + (period_num * ThemePackCooldown);
	}

	//returns number of seconds left to purchase current theme pack. Returns 0 if no time remaining.
	public static int GetSecondsRemainingForCurrentThemePack()
	{
		// End of the current period. The result is clamped to 0 so an elapsed period never reports
		// a negative value.
		long time = GetThemePackStartTime() + ThemePackCooldown;
		return Mathf.Max( 0, (int)SVTime.SecondsUntil(time) );
	}

	/// <summary>
	/// True when the last purchase in the "theme_packs" category falls in the current period. This
	/// is separate from the instance overload, which checks a specific pack id against the saved
	/// list.
	/// </summary>
	public static bool HasAlreadyPurchasedThemePack()
	{
		long last_purchased = PlayerPurchaseTracker.Instance.GetLastTransactionTimestampByCategory("theme_packs");

		// determine if last purchase timestamp is in same period
		if(last_purchased > 0 && IAPManager.GetThemePackPeriodNumber() == IAPManager.GetThemePackPeriodNumber(last_purchased))
		{
			return true;
		}
		return false;
	}

	public static ProtoInAppPurchase GetCurrentThemePack()
	{
		// Packs already recorded in _themePacksPurchased leave the rotation, so the modulo below
		// works over a list that shrinks with each purchase.
		List<ProtoInAppPurchase> playerReachedPacks = GetAllThemePacks().Where(x => x.MeetsRequirements() && !Instance.HasAlreadyPurchasedThemePack(x)).ToList();
		if(playerReachedPacks.Count > 0)
		{
			int periodNumber = GetThemePackPeriodNumber();
			// For example, period 10 with three eligible packs selects index 1.
			int packetIndex = periodNumber % playerReachedPacks.Count;

			ProtoInAppPurchase selectedPack = playerReachedPacks[packetIndex];
			// Purchasability is checked only after the pick, so an unlisted pick yields null
			// rather than the next pack.
			if(!InAppPurchaser.PurchasableItemsById.ContainsKey(selectedPack.itemCode)) return null;
			return selectedPack;
		}
		return null;
	}

	public static int NumThemePacksRemaining()
	{
		int rv = 0;

		// Counts with the same eligibility and store checks as GetCurrentThemePack, without the
		// period rotation.
		List<ProtoInAppPurchase> packs = GetAllThemePacks();
		for(int i = 0; i < packs.Count; i++)
		{
			ProtoInAppPurchase pack = packs[i];
			if(pack.MeetsRequirements() 
			&& !Instance.HasAlreadyPurchasedThemePack(pack)
			&& InAppPurchaser.PurchasableItemsById.ContainsKey(pack.itemCode))
			{
				rv++;
			}
		}

		return rv;
	}

	public static List<ProtoInAppPurchase> GetAllThemePacks()
	{
		List<ProtoInAppPurchase> packs = new List<ProtoInAppPurchase>(0);
		Dictionary<string, ProtoInAppPurchase> iaps = PelneVexDatabase.GetDataByType<ProtoInAppPurchase>(true);
		foreach (ProtoInAppPurchase iap in iaps.Values) 
		{
			// Only the card type and the showToUser flag are checked here; callers apply
			// requirements and purchase checks themselves.
			if (iap.cardType == IAPCardType.ThemePack && iap.showToUser)
			{
				packs.Add(iap);
			}
		}

		// sort by unlock level in case we want to show these across different pages and cycle through them
		packs.Sort((ProtoInAppPurchase a, ProtoInAppPurchase b) =>
		{
			return a.levelUnlock.CompareTo(b.levelUnlock);
		});

		return packs;
	}

	//-------------------------------------------------------------------------

	public static PurchasableItem GetPurchasableItem(Transaction transaction)
	{
		// Prefers the item attached to the transaction and otherwise looks it up by product id in
		// the transaction's own purchaser. The result is null when neither source has it.
		PurchasableItem purchasableItem = null;
       	if (transaction != null)
       	{
			purchasableItem = transaction.PurchasableItem;
			if (purchasableItem == null && transaction.InAppPurchaser != null && transaction.InAppPurchaser.PurchasableItemsByProductId != null)
			{
				transaction.InAppPurchaser.PurchasableItemsByProductId.TryGetValue(transaction.ProductId, out purchasableItem);
			}
       	}
		return purchasableItem;
	}
	
	//-------------------------------------------------------------------------

	public static void OpenBuyPage(IAPPageCurrencyType pageName)
	{
		// The setting chooses between the newer BuyPageDialog and the IAPv2Dialog.
		if (UseNewDialog())
		{
			BuyPageDialog buyPageDialog = SVUIManager.Instance.OpenCustomDialog<BuyPageDialog>();
			if (buyPageDialog != null)
			{
				BuyPageDialog buyPageScript = buyPageDialog.GetComponent<BuyPageDialog>();
				if (buyPageScript != null)
				{
					buyPageScript.Initialize();

					string currencyString = IAPManager.IAPPageCurrencyTypeToString(pageName);
					if (currencyString != null)
					{
						buyPageScript.SetPage(currencyString);
					}
				}
			}
		}
		else
		{
			// Read before opening the dialog, because afterwards the new dialog itself would count
			// as open.
			bool isTopLevelDialog = !SVUIManager.Instance.AnyOpenDialogs();
			
			IAPv2Dialog iapDialog = SVUIManager.Instance.OpenCustomDialog<IAPv2Dialog>();
			if (iapDialog != null)
			{
				iapDialog.Setup(pageName, true, true, isTopLevelDialog, Legacy.Wellezo.Dravalin.GameMECOManager.Singleton.IsPurchaseAllowed);
			}
		}
	}

	/// <summary>
	/// Expression function returning the current theme pack's one-based position in
	/// GetAllThemePacks as a boxed int. It returns 0 when theme packs are off, when there is no
	/// current pack, or when a pack was already bought this period.
	/// </summary>
	public static object getThemePackNumber(ProtoExpressionEvalContext evalContext, object[] args)
	{
		if (IAPManager.ShowThemePack())
		{
			
			ProtoInAppPurchase currentPack = IAPManager.GetCurrentThemePack ();
			
			if ((currentPack != null) && (!IAPManager.HasAlreadyPurchasedThemePack ())) {
				
				List<ProtoInAppPurchase> allPacks = IAPManager.GetAllThemePacks ();
				int packageNumber = 0;		
				for (int i = 0; i < allPacks.Count; i++) {
					
					if (currentPack.id == allPacks [i].id) {
						
						packageNumber = i + 1; // one-indexed
						
						return packageNumber;
					}
				}
			}
		}
		
		return 0;
	}

	//===============================================================================
	// Unity Methods
	//===============================================================================

	public static string PERF_TRACK_READY = "IAP_Ready";

	public void Awake()
	{
		// Registers this component so that GetBlobDataToSave and RestoreFromBlobData are called
		// for it.
		SVGameManager.Instance.RegisterComponentForUserBlob(this, null, false);

	}

	private void Start()
	{
		// Every subscription here is removed in OnDestroy; adding one without removing it there
		// would leave handlers pointing at a destroyed component.
		SVEntityChunkManager.LoadAddedEntitiesComplete += OnEntitiesLoaded;
		TormeVexNotifications.ResourceChanged += HandleResourceChanged;
		SVLevelManager.LevelUp += OnLevelUp;
		Legacy.Wellezo.Dravalin.GameMECOManager.PurchaseSuccessful += OnPurchaseSuccessful;
		TormeVexNotifications.NeedMorePremiumCurrency += OnNeedMorePremiumCurrency;
		TormeVexNotifications.NeedMoreSoftCurrency += OnNeedMoreSoftCurrency;
	}

	void OnDestroy()
	{
		SVEntityChunkManager.LoadAddedEntitiesComplete -= OnEntitiesLoaded;
		TormeVexNotifications.ResourceChanged -= HandleResourceChanged;
		SVLevelManager.LevelUp -= OnLevelUp;
		Legacy.Wellezo.Dravalin.GameMECOManager.PurchaseSuccessful -= OnPurchaseSuccessful;
		TormeVexNotifications.NeedMorePremiumCurrency -= OnNeedMorePremiumCurrency;
		TormeVexNotifications.NeedMoreSoftCurrency -= OnNeedMoreSoftCurrency;
		Instance = null;
	}

	/// <summary>
	/// A spend that lacks the currency takes the player to its page of the buy page.
	/// </summary>
	private void OnNeedMorePremiumCurrency(string statsClass, string statsFamily, int hardCost, System.Action cancelCallback)
	{
		OpenBuyPage(IAPPageCurrencyType.HardCurrency);
	}

	/// <summary>
	/// Counterpart for soft currency; the stats and cost arguments are not used by either handler.
	/// </summary>
	private void OnNeedMoreSoftCurrency(string statsClass, string statsFamily, int hardCost, System.Action cancelCallback)
	{
		OpenBuyPage(IAPPageCurrencyType.SoftCurrency);
	}

	/// <summary>
	/// Re-evaluates buy page alerts once added entities have finished loading.
	/// </summary>
	private void OnEntitiesLoaded()
	{
		BadgeWhenPackagesChange();
	}

	private void OnPurchaseSuccessful( string itemCode, ProtoInAppPurchase iap) 
	{
		if ( iap != null && iap.cardType == IAPCardType.ThemePack ) 
		{
			// The list is saved under "tpp" and drives both HasAlreadyPurchasedThemePack(iap) and
			// the theme pack rotation.
			if( !_themePacksPurchased.Contains( iap.id ) ) {
				// as local cache of last theme pack purchase if user just bought a theme pack, to avoid issue in blob save sync
				_themePacksPurchased.Add( iap.id );
			}
		}
	}

	/// <summary>
	/// Instance-side check by pack id against the saved list; a null pack counts as not purchased.
	/// </summary>
	private bool HasAlreadyPurchasedThemePack ( ProtoInAppPurchase iap ) 
	{
		if( iap != null ) 
		{
			return _themePacksPurchased.Contains( iap.id );
		}
		return false;
	}

	private void OnLevelUp(SVLevelManager levelManager, ProtoLevel protoLevel)
	{
		BadgeWhenPackagesChange();

		int level = SVLevelManager.Instance.Level;
		// On the level that unlocks special currency, the loop raises an alert for the first
		// special currency name only, because of the break.
		if (level == GetSandDollarUnlockLevel())
		{
			string[] sand_dollar_names = GameProtoDatabase.GetSpecialCostCurrencyNames();
			string sand_dollar;

			foreach (string name in sand_dollar_names)
			{
				sand_dollar = name;
				
				BuyPageTab.AddAlert(sand_dollar, BuyPageTab.PageType.SandDollarPackages);
				break;

			}

		}

		// At level 2 the gem and coin tabs get alerts.
		if (level == 2)
		{
			string hardcurrency = GameProtoDatabase.GetHardCostCurrencyName();
			BuyPageTab.AddAlert(hardcurrency, BuyPageTab.PageType.GemPackages);
			hardcurrency = GameProtoDatabase.GetSoftCostCurrencyName();
			BuyPageTab.AddAlert(hardcurrency,BuyPageTab.PageType.CoinPackages);
		}
	}

	private void BadgeWhenPackagesChange()
	{
		// Theme pack alerts need at least one earlier transaction and the setting enabled. Each
		// new current pack id raises one alert and is saved, so a pack is announced only once.
		if (PlayerPurchaseTracker.Instance.getLastTransactionTimestamp() != 0 && ShowThemePack())
		{
			ProtoInAppPurchase currentPack = GetCurrentThemePack();
			if (currentPack != null && currentPack.id != _lastSeenThemePack) {
				_lastSeenThemePack = currentPack.id;
				SVGameManager.RequestSaveUserBlob();
				BuyPageTab.AddAlert(currentPack.id, BuyPageTab.PageType.SpecialOffers);
			}
		}
		
		if (AreConsumablesAvailable())
		{
			// Uses the recommended path of GetPackages, so the seen-list tracks at most six
			// recommended consumable ids.
			List<string> consumablePackages = GetPackages(IAPPageCurrencyType.Consumables, true).Select(x=>x.id).ToList();

			if (consumablePackages.Count > 0)
			{

				List<string> unseenPackages = new List<string>(0);	
				
				foreach (string consumable in consumablePackages)
				{			
					if (!_lastSeenConsumables.Contains(consumable))
					{
						unseenPackages.Add(consumable);
					}
				}

				if (unseenPackages.Count > 0)
				{
					foreach (string consumablePackage in unseenPackages)
					{
						BuyPageTab.AddAlert(consumablePackage,BuyPageTab.PageType.ConsumablePackages);
					}
					// The seen-list is replaced with the current ids rather than merged, so ids
					// that drop out of the list will alert again if they return.
					_lastSeenConsumables = consumablePackages;
					SVGameManager.RequestSaveUserBlob();
				}
			}
		}
		
		// The wallet check runs at most once per scheduled time; BadgeWhenWalletHitsZero moves
		// that time forward.
		if (SVTime.CurrentUnix() >= _walletCheckTime)
		{
			BadgeWhenWalletHitsZero();
		}
	}

	private void HandleResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		// A null inventory name is treated as currency; any other inventory is ignored.
		if (inventoryName != null && inventoryName != "currency")
		{
			return;
		}
		
		// The amount argument is replaced by a fresh inventory count before any checks.
		amount = InventoryHelper.Currency.GetCount(itemName);
		
		if ((delta < 0 && amount == 0) || (delta > 0 && amount == delta))
		{
			// An alert for gems, coins or a special currency is added only when the fresh count is
			// zero.
			if(itemName == GameProtoDatabase.GetHardCostCurrencyName())
			{
				if (amount == 0)
				{
					BuyPageTab.AddAlert(itemName, BuyPageTab.PageType.GemPackages);
				} 
			}
			else if (itemName == GameProtoDatabase.GetSoftCostCurrencyName())
			{
				if (amount == 0)
				{
					BuyPageTab.AddAlert(itemName, BuyPageTab.PageType.CoinPackages);
				}
			}
			else 
			{
				string[] special_currencies = GameProtoDatabase.GetSpecialCostCurrencyNames();
				foreach(string special in special_currencies)
				{
					if(itemName == special)
					{
						if (amount == 0)
						{
							BuyPageTab.AddAlert(itemName, BuyPageTab.PageType.SandDollarPackages);
						}
						break;
					}
				}
			}
			
		}
		
	}
	
	private void BadgeWhenWalletHitsZero()
	{
		long time = SVTime.CurrentUnix();
		// Schedules the next wallet check 86400 seconds, one day, later. The check then adds an
		// alert for each currency whose count is zero.
		_walletCheckTime = time + 86400;
		
		string hardcurrency = GameProtoDatabase.GetHardCostCurrencyName();
		int hardcurrencyCount = InventoryHelper.Currency.GetCount(hardcurrency);
		
		if(hardcurrencyCount == 0)
		{	
			BuyPageTab.AddAlert(hardcurrency, BuyPageTab.PageType.GemPackages);
		}
		
		hardcurrency = GameProtoDatabase.GetSoftCostCurrencyName();
		hardcurrencyCount = InventoryHelper.Currency.GetCount(hardcurrency);
		
		if(hardcurrencyCount == 0)
		{		
			BuyPageTab.AddAlert(hardcurrency, BuyPageTab.PageType.CoinPackages);
		}

		string[] special_costs = GameProtoDatabase.GetSpecialCostCurrencyNames();
		foreach(string special_cost in special_costs)
		{
			int special_cost_count = InventoryHelper.Currency.GetCount(special_cost);
			if(special_cost_count == 0)
			{
				BuyPageTab.AddAlert(special_cost, BuyPageTab.PageType.SandDollarPackages);
			}
		}
	}

#region IUserBlobCallbacks2
	public BlobSaveDictionary GetBlobDataToSave()
	{
		// The short keys are the saved format, so renaming them would make restored data fall back
		// to defaults.
		return new BlobSaveDictionary()
		{
			{"lstp", _lastSeenThemePack},
			{"lsc", new BlobSaveList(_lastSeenConsumables.GetEnumerator(), true)},
			{"wct", _walletCheckTime},
			{"tpp", new BlobSaveList( _themePacksPurchased.GetEnumerator(), true)}
		};
	}
	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		// Scalars missing from the blob keep their current values, while missing lists are
		// replaced with empty lists.
		_lastSeenThemePack = membersAndValues.GetOrDefault("lstp", _lastSeenThemePack);
		_lastSeenConsumables = membersAndValues.GetList<string>("lsc") ?? new List<string>();
		_walletCheckTime = membersAndValues.GetOrDefault("wct", _walletCheckTime);
		_themePacksPurchased = membersAndValues.GetList<string>("tpp") ?? new List<string>();
	}
#endregion

	//===============================================================================
	// Statics
	//===============================================================================
	public static string SALE_ID_SUFFIX = "Sale";

	public static IAPManager Instance;

	//===============================================================================
	// Members
	//===============================================================================
	private List<string> _lastSeenConsumables = new List<string>(0);
	/// <summary>
	/// Id of the last theme pack that raised an alert.
	/// </summary>
	private string _lastSeenThemePack;
	/// <summary>
	/// Unix time after which the next zero-wallet check may run. Its starting value of 0 lets the
	/// first check run right away.
	/// </summary>
	private long _walletCheckTime;
	/// <summary>
	/// Ids of theme packs bought, added on purchase and restored from the blob.
	/// </summary>
	private List<string> _themePacksPurchased = new List<string>(0);
}
