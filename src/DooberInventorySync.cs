/*
 * On the first GameDidLoad notification, moves every Doobers item count into Currency, removes
 * those keys from the Doobers list, and destroys this component. It unsubscribes first, so it runs
 * only once.
 */
using System.Collections.Generic;
using UnityEngine;

public class DooberInventorySync : MonoBehaviour
{
	private void Start()
	{
		TormeVexNotifications.GameDidLoad += OnGameDidLoad;
	}

	private void OnGameDidLoad()
	{
		TormeVexNotifications.GameDidLoad -= OnGameDidLoad;
		if (InventoryHelper.Doobers != null)
		{
			List<string> keys = new List<string>();
			foreach (KeyValuePair<string, int> item in InventoryHelper.Doobers.Items)
			{
				InventoryHelper.Currency.Add(item.Key, item.Value, "dooberInventorySync", false, null, true);
				keys.Add(item.Key);
			}
			// Keys are removed in a second loop so nothing is removed while Items is being
			// enumerated.
			foreach (string key in keys)
			{
				InventoryHelper.Doobers.GetInventoryList().Remove(key);
			}
		}
		Object.Destroy(this);
	}
}
