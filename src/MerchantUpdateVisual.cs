/*
 * Shows "can sell" flag objects for a merchant's offers, one flag per offer index. Flags are
 * refreshed on start, every five seconds and whenever a resource-change notification fires. Each
 * refresh hides all flags, then shows each offer's flag if the player can fill it and meets the
 * merchant's unlock level.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MerchantUpdateVisual : MonoBehaviour {

	public List<GameObject> canSellFlags = new List<GameObject>(0);

	public bool IsEnabled = true;
	protected MerchantManagerComponent _merchantManager;

  private DateTime nextCheck = new DateTime();

  protected virtual void Start() {
		_merchantManager = GetComponent<MerchantManagerComponent>();
    TormeVexNotifications.ResourceChanged += OnResourceChanged;
    // The first refresh runs at once; the timer then delays the next refresh by five seconds.
    CheckAndUpdateVisual();
    nextCheck = SVDateTime.Now.AddSeconds(5);
  }

  void OnDestroy() {
    TormeVexNotifications.ResourceChanged -= OnResourceChanged;
  }

  void Update() {
    if (SVDateTime.Now >= nextCheck) {
      nextCheck = SVDateTime.Now.AddSeconds(5);
      CheckAndUpdateVisual();
    }
  }

  void OnResourceChanged(string inventoryName, string itemName, int amount,
                         int delta, bool updateHud=true) {
    CheckAndUpdateVisual();
  }

  public virtual void CheckAndUpdateVisual() {
		if (IsEnabled) {
			if (_merchantManager == null) {
				return;
			}

			// Always flip off the "can sell" flags to start
			foreach (GameObject canSellFlag in canSellFlags) {
				if (canSellFlag != null) {
					canSellFlag.SetActive(false);
				}
			}

			List<MerchantOffer> offers = _merchantManager.GetOffers();
			if (offers != null) {
				// Make sure all of the offers have their "can sell" flag on if applicable
				for (int i = 0; i < offers.Count; i++) {
					MerchantOffer offer = offers[i];

					// Without a merchant prototype the unlock level stays at int.MaxValue, so no
					// flag can turn on.
					int merchantLevelUnlock = int.MaxValue;
					ProtoMerchant merchant = _merchantManager.GetMerchant(_merchantManager.merchantId);
					if (merchant != null) {
						merchantLevelUnlock = merchant.levelUnlock;
					}

					// If we have enough materials for the order and its level has been reached
					if (offer.check() && SVLevelManager.Instance.Level >= merchantLevelUnlock) {
						ChangeFlagState(i, true);
					}
				}
			}
		}
	}

	protected void ChangeFlagState(int index, bool state) {
		// Offers beyond the number of flags are ignored rather than indexed out of range.
		if (canSellFlags.Count > index) {
			canSellFlags[index].SetActive(state);
		}
	}

}
