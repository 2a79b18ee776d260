/*
 * Runs a timed offer. ActivateOffer opens an offer window and a cooldown from settings, and Update
 * closes the window and later clears the active flag. Changes raise TwiceIsNiceStateChange. State
 * lives in static fields that the HUD reads and that the user blob saves under "at" and "ct". It
 * also maps variant package ids back to their source package, and uses that map to find reference
 * packages and to compute bonus currency.
 */
using System;
using System.Collections.Generic;
using Wellezo.Payments.IAP;
using UnityEngine;
using Wellezo.Core.Util;

public class TwiceIsNiceManager : MonoBehaviour, IUserBlobCallbacks2, IUserBlobCallbacksBase, IUserBlobCallbacksSimple
{
	/// <summary>
	/// This is true from activation until the cooldown passes. The offer window may close earlier.
	/// </summary>
	private static bool _isActive;
	/// <summary>
	/// This is a Unix time in seconds; 0 means no window is open.
	/// </summary>
	private static long _offerAvailableUntilTime;
	private static long _cooldownUntilTime;
	// Associations
	private static Dictionary<string, string> reverseLookup = new Dictionary<string, string>();
	private static TwiceIsNiceManager _instance = null;
	public static event Action TwiceIsNiceStateChange;

	static void RaiseTwiceIsNiceStateChange()
	{
		if(TwiceIsNiceStateChange != null) TwiceIsNiceStateChange();
	}

	public TwiceIsNiceManager()
	{
		// Only an instance of exactly this type becomes _instance.
		if(GetType() == typeof(TwiceIsNiceManager))
		{
			_instance = this;
		}
	}

	public static TwiceIsNiceManager Instance
	{
		get
		{
			return _instance;
		}
	}

	private static InAppPurchaserBase InAppPurchaser
	{
		get
		{
			return InAppPurchasePackage.instance.InAppPurchaser;
		}
	}

	public void Awake()
	{
		ProtoExpressionInit();
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}

	public void Start()
	{
		TormeVexNotifications.GameDidLoad  += OnGameDidLoad;
	}

	public void OnDestroy()
	{
		TormeVexNotifications.GameDidLoad  -= OnGameDidLoad;
	}

	/// <summary>
	/// Rebuilds reverseLookup so that each variant package id maps to the id of the package listing
	/// it. Variant 3 maps to its reference id when one is set. When two packages list the same
	/// variant, the later one enumerated wins.
	/// </summary>
	private void OnGameDidLoad()
	{
		reverseLookup.Clear();
		Dictionary<string, ProtoInAppPurchase> dict = PelneVexDatabase.GetDataByType<ProtoInAppPurchase>(true);
		foreach(var data in dict)
		{
			if(!string.IsNullOrEmpty(data.Value.twiceIsNiceVariant1)) reverseLookup[data.Value.twiceIsNiceVariant1] = data.Key;
			if(!string.IsNullOrEmpty(data.Value.twiceIsNiceVariant2)) reverseLookup[data.Value.twiceIsNiceVariant2] = data.Key;
			if(!string.IsNullOrEmpty(data.Value.twiceIsNiceVariant3))
			{
				if(!string.IsNullOrEmpty(data.Value.twiceIsNiceVariant3Reference)) reverseLookup[data.Value.twiceIsNiceVariant3] = data.Value.twiceIsNiceVariant3Reference;
				else reverseLookup[data.Value.twiceIsNiceVariant3] = data.Key;
			}
		}
	}

	public static bool IsTwiceIsNiceActive()
	{
		// Falls back to false, so the offer is off unless the setting evaluates to true.
		bool expectedValue = true;
		return PelneVexDatabase.GetSetting("TwiceIsNiceActive").expressionValue.EvaluateOrDefault(false) == expectedValue;
	}

	/// <summary>
	/// With the window ending at 1000, a current time of 940 gives 60, 1000 gives 0 and 1001 gives
	/// 0.
	/// </summary>
	public static long GetOfferTimeLeft()
	{
		long currentTime = SVTime.CurrentUnix();
		if (!_isActive || _offerAvailableUntilTime <= 0 || currentTime > _offerAvailableUntilTime)
		{
			return 0;
		}
		return _offerAvailableUntilTime - currentTime;
	}

	public static bool CanPurchaseActiveOffer()
	{
		// Strictly less than, so at the exact end time this is already false.
		return _isActive && SVTime.CurrentUnix() < _offerAvailableUntilTime;
	}

	public static bool CanActivateOffer()
	{
		return !_isActive;
	}

	/// <summary>
	/// With duration 3600 and cooldown 86400 at time T, the window ends at T+3600 and the flag
	/// stays set until T+86400. With both settings at 0, Update clears everything once the clock
	/// passes T.
	/// </summary>
	public static void ActivateOffer(ProtoInAppPurchase offer)
	{
		if(!IsTwiceIsNiceActive()) return;
		if (CanActivateOffer())
		{
			int customPackageActiveDuration = PelneVexDatabase.GetSetting("TwiceIsNiceOfferDuration").expressionValue.EvaluateOrDefault(0);
			int customPackageCoolDownTime = PelneVexDatabase.GetSetting("TwiceIsNiceCooldown").expressionValue.EvaluateOrDefault(0);
			long currentTime = SVTime.CurrentUnix();
			SetActive(true);
			SetCooldownUntilTime(currentTime + customPackageCoolDownTime);
			SetActiveUntilTime(currentTime + customPackageActiveDuration);
		}
	}

	/// <summary>
	/// Closes the window but leaves _isActive set, so no new activation happens until the cooldown
	/// ends.
	/// </summary>
	public static void AcceptOffer()
	{
		if(!IsTwiceIsNiceActive()) return;
		if(_isActive)
		{
			SetActiveUntilTime(0);
		}
	}

	/// <summary>
	/// If the cooldown passes before the window, SetActive(false) zeroes both times together.
	/// </summary>
	private void Update()
	{
		if (_isActive)
		{
			long currentTime = SVTime.CurrentUnix();
			if (_offerAvailableUntilTime > 0 && currentTime > _offerAvailableUntilTime)
			{
				SetActiveUntilTime(0);
			}
			if (currentTime > _cooldownUntilTime)
			{
				SetActive(false);
			}
		}
	}

	private static void SetActive(bool active)
	{
		// Repeating the same value raises no event and requests no save.
		if (active == _isActive) return;
		_isActive = active;
		if (!_isActive)
		{
			_offerAvailableUntilTime = 0;
			_cooldownUntilTime = 0;
		}
		RaiseTwiceIsNiceStateChange();
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// This raises the event but requests no save.
	/// </summary>
	private static void SetActiveUntilTime(long time)
	{
		if (time == _offerAvailableUntilTime) return;
		_offerAvailableUntilTime = time;
		RaiseTwiceIsNiceStateChange();
	}

	private static void SetCooldownUntilTime(long time)
	{
		// This raises no event and requests no save.
		_cooldownUntilTime = time;
	}

	public static void ResetCooldownUntilTime()
	{
		_cooldownUntilTime = 0;
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		return new BlobSaveDictionary() {
			{"at", _offerAvailableUntilTime},
			{"ct", _cooldownUntilTime}
		};
	}

	/// <summary>
	/// The active flag is rebuilt from the saved cooldown alone and is true only while the cooldown
	/// lies in the future. A null dictionary leaves the state untouched.
	/// </summary>
	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		if (membersAndValues != null)
		{
			_offerAvailableUntilTime = membersAndValues.GetOrDefault("at", 0L);
			_cooldownUntilTime = membersAndValues.GetOrDefault("ct", 0L);
			// If _isActive already matches, SetActive returns early and the loaded times stay as
			// read.
			SetActive(_cooldownUntilTime > SVTime.CurrentUnix());
		}
	}

	[ProtoExpressionMethodTableSetup]
	private static void ProtoExpressionInit()
	{
		ProtoExpression.RegisterFunction("isTwiceIsNiceOfferActive", null, isOfferActive);
		ProtoExpression.RegisterFunction("TwiceIsNiceCanShowOffer", null, canShowOffer);
	}

	public static object isOfferActive(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isTwiceIsNiceOfferActive", args, new string[0]);
		return CanPurchaseActiveOffer();
	}

	/// <summary>
	/// This is true whenever no cooldown is running, the same test as CanActivateOffer.
	/// </summary>
	public static object canShowOffer(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("TwiceIsNiceCanShowOffer", args, new string[0]);
		return !_isActive;
	}

	public static bool OfferHasTwiceIsNice(ProtoInAppPurchase offer)
	{
		return GetTwiceIsNice(offer) != null;
	}

	/// <summary>
	/// This is true when the offer is itself a variant with a reference package the player can buy.
	/// </summary>
	public static bool OfferIsTwiceIsNice(ProtoInAppPurchase offer)
	{
		ProtoInAppPurchase reference = GetReferencePackage(offer);
		return reference != null;
	}

	public static int TwiceIsNiceExchangeVariant()
	{
		// Values below 1 become 1. Values above 3 reach the default branch in GetTwiceIsNice and
		// use variant 1.
		return Mathf.Max(1, PelneVexDatabase.GetSetting("TwiceIsNiceExchangeVariant").expressionValue.EvaluateOrDefault(0));
	}

	public static ProtoInAppPurchase GetTwiceIsNice(ProtoInAppPurchase offer)
	{
		int variant = TwiceIsNiceExchangeVariant();
		string twiceIsNiceId = null;
		switch(variant)
		{
			default:
			case 1:
				twiceIsNiceId = offer.twiceIsNiceVariant1;
				break;
			case 2:
				twiceIsNiceId = offer.twiceIsNiceVariant2;
				break;
			case 3:
				twiceIsNiceId = offer.twiceIsNiceVariant3;
				break;
		}

		ReadOnlyDictionary<string, PurchasableItem> items = InAppPurchaser.PurchasableItemsById;
		ProtoInAppPurchase twiceIsNicePackage = PelneVexDatabase.GetDataByTypeAndId<ProtoInAppPurchase>(twiceIsNiceId);
		// A package counts only when it exists, its itemCode is in the purchaser's catalog,
		// showToUser is set and the player's level has reached levelUnlock.
		if (twiceIsNicePackage != null)
		{
			if(items.ContainsKey(twiceIsNicePackage.itemCode) && twiceIsNicePackage.showToUser)
			{
				if(SVLevelManager.Instance.Level < twiceIsNicePackage.levelUnlock)
				{
					return null;
				}
				PurchasableItem item = null;
				if(items.TryGetValue(twiceIsNicePackage.itemCode, out item))
				{
					return twiceIsNicePackage;
				}
			}
		}
		return null;
	}

	public static ProtoInAppPurchase GetReferencePackage(ProtoInAppPurchase salePackage)
	{
		if (salePackage == null)
		{
			return null;
		}
		string referenceId = null;
		// reverseLookup is filled in OnGameDidLoad, so it is empty before the game loads and this
		// returns null then.
		reverseLookup.TryGetValue(salePackage.id, out referenceId);
		if(string.IsNullOrEmpty(referenceId))
		{
			return null;
		}
		ProtoInAppPurchase referencePackage = PelneVexDatabase.GetDataByTypeAndId<ProtoInAppPurchase>(referenceId);
		if (referencePackage != null)
		{
			if(InAppPurchaser.PurchasableItemsById.ContainsKey(referencePackage.itemCode) && referencePackage.showToUser)
			{
				if(SVLevelManager.Instance.Level < referencePackage.levelUnlock)
				{
					return null;
				}
				PurchasableItem item = null;
				if(InAppPurchaser.PurchasableItemsById.TryGetValue(referencePackage.itemCode, out item))
				{
					return referencePackage;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// The bonus is the currency amount beyond what the reference package gives at the same price
	/// rate. At equal prices, 200 against 100 gives 100. With the reference at 100 for a price of 1
	/// and the variant at 250 for a price of 2, it is 250 - 100 / 1 * 2 = 50, truncated to an int.
	/// </summary>
	public static int GetBonusAmount(ProtoInAppPurchase protoPurchase)
	{
		ProtoInAppPurchase referencePackage = GetReferencePackage(protoPurchase);
		if(referencePackage == null)
		{
			return 0;
		}
		PurchasableItem purchasableItem = null;
		InAppPurchaser.PurchasableItemsById.TryGetValue(protoPurchase.itemCode, out purchasableItem);
		PurchasableItem referenceItem = null;
		InAppPurchaser.PurchasableItemsById.TryGetValue(referencePackage.itemCode, out referenceItem);
		if(purchasableItem == null || referenceItem == null) return 0;
		
		string currencyType = (string) PelneVexDatabase.GetSetting("HardCostCurrency");
		
		long referenceAmount = referenceItem.Adjustments[currencyType];
		long purchasableAmount = purchasableItem.Adjustments[currencyType];
		if(referenceItem.PriceAmount == purchasableItem.PriceAmount)
		{
			return (int)(purchasableAmount - referenceAmount);
		}
		else
		{
			return (int)((decimal)purchasableAmount - (decimal)referenceAmount / referenceItem.PriceAmount * purchasableItem.PriceAmount);
		}
	}
	
	/// <summary>
	/// Returns a fraction of the amount without the bonus. For example, an amount of 250 with a
	/// bonus of 50 gives 50 / 200 = 0.25.
	/// </summary>
	public static float GetBonusPercent(ProtoInAppPurchase protoPurchase)
	{
		PurchasableItem purchasableItem = null;
		InAppPurchaser.PurchasableItemsById.TryGetValue(protoPurchase.itemCode, out purchasableItem);
		string currencyType = (string) PelneVexDatabase.GetSetting("HardCostCurrency");
		
		int baseAmount = (int)purchasableItem.Adjustments[currencyType];
		int bonusAmount = GetBonusAmount(protoPurchase);
		return (float)bonusAmount / (float)(baseAmount - bonusAmount);
	}
}
