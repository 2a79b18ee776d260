/*
 * Immutable ad configuration that can only be made through Builder, since the constructor and
 * setters are private. Build copies every builder field into a new instance, so later builder
 * edits do not change it. AllPlacementIds is copied as the same reference, though, so later edits
 * to that collection do show through.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Wellezo.Ads.UnityAdsWrapper {
	public class UnityAdsSettings {
		private UnityAdsSettings() {
		}

		public int iOSUnityGameId { get; private set; }
		public int AndroidUnityGameId { get; private set; }
		public bool TestMode { get; private set; }
		public IEnumerable<string/*PlacementId*/> AllPlacementIds { get; private set; }
		public MonoBehaviour MonoBehaviour { get; private set; }
		public GameObject GameObject { get; private set; }
		public TimeSpan IsAdReadyRefreshRate { get; private set; }
		public TimeSpan FillRateUpdate { get; private set; }

		public class Builder {
			public int iOSUnityGameId;
			public int AndroidUnityGameId;
			public bool TestMode = true;
			public IEnumerable<string/*PlacementId*/> AllPlacementIds;
			public MonoBehaviour MonoBehaviour;
			public GameObject GameObject;
			public TimeSpan IsAdReadyRefreshRate;
			public TimeSpan FillRateUpdate;

			public Builder() {
				// Defaults: 100 milliseconds (the fifth TimeSpan argument) between readiness
				// refreshes, and a five-minute fill-rate window. Both game ids start at 0, which
				// UnityAdsService rejects when initializing on Android or iOS.
				IsAdReadyRefreshRate = new TimeSpan(0, 0, 0, 0, 100);
				FillRateUpdate = new TimeSpan(0, 5, 0);
			}

			public UnityAdsSettings Build() {
				UnityAdsSettings settings = new UnityAdsSettings {
					iOSUnityGameId = this.iOSUnityGameId,
					AndroidUnityGameId = this.AndroidUnityGameId,
					TestMode = this.TestMode,
					AllPlacementIds = this.AllPlacementIds,
					MonoBehaviour = this.MonoBehaviour,
					GameObject = this.GameObject,
					IsAdReadyRefreshRate = this.IsAdReadyRefreshRate,
					FillRateUpdate = this.FillRateUpdate
				};
				return settings;
			}
		}
	} // UnityAdsSettings
}
