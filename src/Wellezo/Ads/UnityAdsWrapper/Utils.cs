/*
 * Shared helpers for normalising placement ids and for the current UTC time, which the services
 * use as their default clock.
 */
using System;
using UnityEngine.Advertisements;
using Wellezo.Ads.UnityAdsWrapper.Adapters;

namespace Wellezo.Ads.UnityAdsWrapper {
	internal static class Utils {
		// Expected placementId: "placement_id" | "of#events" | null | string.Empty
		internal static string SanitizePlacementId(string placementId) {
			if (string.IsNullOrEmpty(placementId)) {
				return null;
			}

			string newPlacementId = placementId;

			// Everything from the first '#' on is dropped, so "rewarded#3" becomes "rewarded", and
			// "#3" becomes null just like an empty or null id.
			int firstNumberSignIndex = newPlacementId.IndexOf('#');
			if (firstNumberSignIndex >= 0) {
				newPlacementId = newPlacementId.Remove(firstNumberSignIndex);

				if (newPlacementId == string.Empty) {
					newPlacementId = null;
				}
			}

			return newPlacementId;
		}

		internal static DateTime GetUtcNow() {
			return DateTime.UtcNow;
		}
	}
}
