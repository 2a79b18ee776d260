using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Item mastery: an item's mastery (ProtoMastery) has tiers; the highest completed tier is the
/// player's mastery of the item, and a tier whose boost is BonusSellCoins adds that percentage
/// of the coins when the item is sold.
/// </summary>
public class MasteryManager : MonoBehaviour
{
	public static MasteryManager Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// The item's mastery, or null when it has none.
	/// </summary>
	private static ProtoMastery GetMasteryForItem(string itemId)
	{
		if (string.IsNullOrEmpty(itemId))
		{
			return null;
		}
		Dictionary<string, ProtoMastery> all = PelneVexDatabase.GetDataByType<ProtoMastery>();
		if (all == null)
		{
			return null;
		}
		foreach (ProtoMastery mastery in all.Values)
		{
			if (mastery.itemId == itemId)
			{
				return mastery;
			}
		}
		return null;
	}

	/// <summary>
	/// The highest completed tier of the item's mastery, or null.
	/// </summary>
	private static ProtoMasteryTier GetCompletedTier(string itemId, out int tierNumber)
	{
		tierNumber = -1;
		ProtoMastery mastery = GetMasteryForItem(itemId);
		if (mastery == null || mastery.tiers == null)
		{
			return null;
		}
		ProtoMasteryTier completed = null;
		for (int i = 0; i < mastery.tiers.Length; i++)
		{
			if (!mastery.tiers[i].complete)
			{
				break;
			}
			completed = mastery.tiers[i];
			tierNumber = i;
		}
		return completed;
	}

	/// <summary>
	/// The number (from 0) of the highest completed mastery tier of the item; -1 when none.
	/// </summary>
	public int GetMasteryTierNumberForItem(string itemId)
	{
		int tierNumber;
		GetCompletedTier(itemId, out tierNumber);
		return tierNumber;
	}

	/// <summary>
	/// The bonus coins that mastery of the item adds to a sale of the given coins.
	/// </summary>
	public static int CalculateBonusCoins(string itemId, int coins)
	{
		int tierNumber;
		ProtoMasteryTier tier = GetCompletedTier(itemId, out tierNumber);
		if (tier == null || tier.boostType != BoostModifierType.BonusSellCoins || string.IsNullOrEmpty(tier.boostId))
		{
			return 0;
		}
		ProtoBoost boost = PelneVexDatabase.GetDataByTypeAndId<ProtoBoost>(tier.boostId);
		if (boost == null || boost.mods == null || boost.mods.Length == 0)
		{
			return 0;
		}
		return coins * boost.mods[0].amount / 100;
	}

	/// <summary>
	/// The bonus coins that mastery of the offer's item adds to its coin price.
	/// </summary>
	public static int CalculateBonusCoins(MerchantOffer offer)
	{
		return CalculateBonusCoins(offer.itemId, offer.coinPrice);
	}
}
