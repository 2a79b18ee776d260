/*
 * Keeps a merchant's offers at two quotas, maxBundleItems bundle-sourced offers and maxSingleItems
 * others. A surplus is trimmed by random removal, and a shortfall is filled with new offers that
 * ValidateOffer accepts: bundles come from the whitelisted pool and others from GetNewOffer.
 * SortOffers then puts offers of at most one item first, and each offer's index is set to its
 * position. Single offers built here carry no bonus or xpBonus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BundleMerchantComponent : MerchantManagerComponent
{
	public int maxSingleItems = 3;
	public int maxBundleItems = 2;

	public override void RefreshOffers()
	{
		List<MerchantOffer> offerPool = BuildOfferPool(whiteList: true);
		// Both lists are taken before any change, so the trim loops below pick from these
		// snapshots, not from _merchantOffers as it shrinks.
		List<MerchantOffer> bundleOffers = _merchantOffers.FindAll((MerchantOffer n) => n.sourceType == MerchantManager.SourceType.bundle);
		List<MerchantOffer> singleOffers = _merchantOffers.FindAll((MerchantOffer n) => n.sourceType != MerchantManager.SourceType.bundle);
		if (bundleOffers.Count >= maxBundleItems)
		{
			// A count equal to the quota gives zero passes; with maxBundleItems 2, three bundles
			// give one removal pass, and none gives two filling passes in the else branch.
			int bundleSurplus = bundleOffers.Count - maxBundleItems;
			for (int i = 0; i < bundleSurplus; i++)
			{
				_merchantOffers.Remove(bundleOffers.ElementAt(UnityEngine.Random.Range(0, bundleOffers.Count - 1)));
			}
		}
		else
		{
			int bundlesMissing = maxBundleItems - bundleOffers.Count;
			for (int j = 0; j < bundlesMissing; j++)
			{
				MerchantOffer newBundleOffer = GetNewBundleOffer(offerPool);
				if (newBundleOffer != null && ValidateOffer(newBundleOffer))
				{
					_merchantOffers.Add(newBundleOffer);
				}
			}
		}
		if (singleOffers.Count >= maxSingleItems)
		{
			int singleSurplus = singleOffers.Count - maxSingleItems;
			for (int k = 0; k < singleSurplus; k++)
			{
				_merchantOffers.Remove(singleOffers.ElementAt(UnityEngine.Random.Range(0, singleOffers.Count - 1)));
			}
		}
		else
		{
			int singlesMissing = maxSingleItems - singleOffers.Count;
			for (int l = 0; l < singlesMissing; l++)
			{
				MerchantOffer newOffer = GetNewOffer(-1, onlySchedule: false);
				if (newOffer != null && ValidateOffer(newOffer))
				{
					_merchantOffers.Add(newOffer);
				}
			}
		}
		SortOffers();
		// Indexes follow the sorted order, so each matches the offer's position in the list.
		for (int m = 0; m < _merchantOffers.Count; m++)
		{
			_merchantOffers[m].index = m;
		}
	}

	private MerchantOffer GetNewBundleOffer(List<MerchantOffer> offers)
	{
		foreach (MerchantOffer offer in offers)
		{
			// Returns the first bundle in pool order whose id is not yet on offer, or null when
			// none qualifies.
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
			// Singles whose index is -1 don't count toward maxSingleItems, while bundles count
			// whatever their index.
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
		if (_merchantOffers.Count((MerchantOffer n) => n.id == offer.id) > 0)
		{
			return false;
		}
		return true;
	}

	protected override void SortOffers()
	{
		List<MerchantOffer> singleItemOffers = new List<MerchantOffer>(0);
		List<MerchantOffer> multiItemOffers = new List<MerchantOffer>(0);
		foreach (MerchantOffer merchantOffer in _merchantOffers)
		{
			// An offer with zero or one item counts as single, and both groups keep their relative
			// order in the rebuilt list.
			if (merchantOffer.items.Length <= 1)
			{
				singleItemOffers.Add(merchantOffer);
			}
			else
			{
				multiItemOffers.Add(merchantOffer);
			}
		}
		_merchantOffers = singleItemOffers.Concat(multiItemOffers).ToList();
	}

	protected override MerchantOffer BuildSingleOffer(ProtoInventoryItem item, ProtoMerchantSource source)
	{
		MerchantOffer merchantOffer = base.BuildSingleOffer(item, source);
		merchantOffer.bonus = 0;
		merchantOffer.xpBonus = 0;
		return merchantOffer;
	}
}
