using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps two kinds of offer at fixed counts: bundles up to maxBundleItems, everything else up to
/// maxSingleItems.
/// </summary>
public class BundleMerchantComponent : MerchantManagerComponent
{
	public int maxSingleItems = 3;
	public int maxBundleItems = 2;

	public override void RefreshOffers()
	{
		List<MerchantOffer> offerPool = BuildOfferPool(whiteList: true);
		// Both lists are snapshots taken before trimming or filling, so later removals do not
		// change their counts.
		List<MerchantOffer> list = _merchantOffers.FindAll((MerchantOffer n) => n.sourceType == MerchantManager.SourceType.bundle);
		List<MerchantOffer> list2 = _merchantOffers.FindAll((MerchantOffer n) => n.sourceType != MerchantManager.SourceType.bundle);
		if (list.Count >= maxBundleItems)
		{
			// Surplus to drop, e.g. 4 bundles with maxBundleItems 2 removes 2; the pick is random,
			// and may choose an offer already removed.
			int num = list.Count - maxBundleItems;
			for (int i = 0; i < num; i++)
			{
				_merchantOffers.Remove(list.ElementAt(UnityEngine.Random.Range(0, list.Count - 1)));
			}
		}
		else
		{
			int num2 = maxBundleItems - list.Count;
			for (int j = 0; j < num2; j++)
			{
				// Returns the first pool bundle whose id is not already offered; null when the
				// pool has none left, which leaves the shop short.
				MerchantOffer newBundleOffer = GetNewBundleOffer(offerPool);
				if (newBundleOffer != null && ValidateOffer(newBundleOffer))
				{
					_merchantOffers.Add(newBundleOffer);
				}
			}
		}
		if (list2.Count >= maxSingleItems)
		{
			int num3 = list2.Count - maxSingleItems;
			for (int k = 0; k < num3; k++)
			{
				_merchantOffers.Remove(list2.ElementAt(UnityEngine.Random.Range(0, list2.Count - 1)));
			}
		}
		else
		{
			int num4 = maxSingleItems - list2.Count;
			for (int l = 0; l < num4; l++)
			{
				// ValidateOffer rejects a repeated id, so the shop can end up with fewer than
				// maxSingleItems.
				MerchantOffer newOffer = GetNewOffer(-1, onlySchedule: false);
				if (newOffer != null && ValidateOffer(newOffer))
				{
					_merchantOffers.Add(newOffer);
				}
			}
		}
		// Indexes are renumbered after sorting so each offer's index matches its position.
		SortOffers();
		for (int m = 0; m < _merchantOffers.Count; m++)
		{
			_merchantOffers[m].index = m;
		}
	}

	private MerchantOffer GetNewBundleOffer(List<MerchantOffer> offers)
	{
		foreach (MerchantOffer offer in offers)
		{
			if (offer.sourceType == MerchantManager.SourceType.bundle && _merchantOffers.Count((MerchantOffer n) => n.id == offer.id) == 0)
			{
				return offer;
			}
		}
		return null;
	}

	protected override bool ValidateOffer(MerchantOffer offer)
	{
		switch (offer.sourceType)
		{
		default:
			// Single offers whose index is -1 do not count toward the cap.
			if (_merchantOffers.Count((MerchantOffer n) => n.index != -1 && n.sourceType != MerchantManager.SourceType.bundle) >= maxSingleItems)
			{
				return false;
			}
			break;
		case MerchantManager.SourceType.bundle:
			if (_merchantOffers.Count((MerchantOffer n) => n.sourceType == MerchantManager.SourceType.bundle) >= maxBundleItems)
			{
				return false;
			}
			break;
		}
		// An id already on offer is rejected whatever its kind.
		if (_merchantOffers.Count((MerchantOffer n) => n.id == offer.id) > 0)
		{
			return false;
		}
		return true;
	}

	protected override void SortOffers()
	{
		List<MerchantOffer> list = new List<MerchantOffer>(0);
		List<MerchantOffer> list2 = new List<MerchantOffer>(0);
		foreach (MerchantOffer merchantOffer in _merchantOffers)
		{
			// Offers with zero or one item go first, multi-item offers after, each group in its
			// previous order.
			if (merchantOffer.items.Length <= 1)
			{
				list.Add(merchantOffer);
			}
			else
			{
				list2.Add(merchantOffer);
			}
		}
		_merchantOffers = list.Concat(list2).ToList();
	}

	protected override MerchantOffer BuildSingleOffer(ProtoInventoryItem item, ProtoMerchantSource source)
	{
		MerchantOffer merchantOffer = base.BuildSingleOffer(item, source);
		// Single offers from this shop carry no coin or xp bonus.
		merchantOffer.bonus = 0;
		merchantOffer.xpBonus = 0;
		return merchantOffer;
	}
}
