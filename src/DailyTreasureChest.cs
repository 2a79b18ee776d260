/*
 * Spawns a daily treasure chest once waitTime seconds have passed since the last chest was opened.
 * The opening time is kept in the user blob, and a local notification is kept in step with it.
 * State is static and shared by all instances. Update only polls after a blob restore, outside
 * FTUE, and once a timestamp exists. Opening a chest stamps the current time, clears the spawned
 * flag and requests a save, which starts the next wait.
 */
using UnityEngine;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class DailyTreasureChest : MonoBehaviour, IUserBlobCallbacksSimple
{
	private const string FTUE_TREASURE_CHEST = "FTUE_Marie_Phase_01";

	/// <summary>
	/// Static, so the spawned flag, FTUE flag and open time outlive any single instance.
	/// </summary>
	private static bool _spawned = false;
	private static bool _isFTUE = false;
	private static long _timestamp = 0;

	public Transform SpawnPosition;

	private bool restoredFromBlob = false;

	/// <summary>
	/// 86400 seconds is one day.
	/// </summary>
	public int waitTime = 86400;

	private const string LOCAL_NOTIF_UNIQUE_ID = "chest_ready";

	public void Awake()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this, null);
	}

	/// <summary>
	/// With _timestamp 1000 and waitTime 86400, a chest spawns on the first frame at or after
	/// 87400. A timestamp of 0 never triggers a spawn.
	/// </summary>
	private void Update()
	{
		// As this should be an object that persists between scenes we should ignore it in FTUE
		if (restoredFromBlob && !_spawned &&
			!FTUEManager.IsFTUEActive() &&
			_timestamp != 0 && SVTime.CurrentUnix() - _timestamp >= waitTime)
		{
			SpawnTreasureChest(false);
		}
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary dictionary = new BlobSaveDictionary()
		{
			{ "timestamp", _timestamp }
		};
		return dictionary;
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		// In visit mode nothing is restored, restoredFromBlob stays false, and Update never
		// spawns.
		if (SVGameManager.VisitMode)
		{
			return;
		}

		// If the key is missing, the current timestamp is kept.
		_timestamp = membersAndValues.GetOrDefault<string, long>("timestamp", _timestamp);

		restoredFromBlob = true;

		UpdateLocalNotification();
	}

	public void SpawnTreasureChest(bool ftue)
	{
		_spawned = true;
		_isFTUE = ftue;

		// Make sure timestamp changes save.
		SVGameManager.RequestSaveUserBlob();
		Vector3 spawnPosition = SpawnPosition == null ? this.transform.position : SpawnPosition.position;

		// set up loot
		string lootTable = ftue ? FTUE_TREASURE_CHEST : "DailyTreasureChest_loot";
		TreasureChestController chest = LootTableManager.Instance.SpawnTreasureChestAt(lootTable, spawnPosition, transform.position);
		if (chest == null)
		{
			return;
		}

		if (lootTable == FTUE_TREASURE_CHEST)
		{
			SVInventory inventory = SVPlayer.Instance.GetInventory("currency");
			string currency = GameProtoDatabase.GetHardCostCurrencyName();
			int installAmount = InventoryHelper.GetFlag("PNIncentiveOnInstallAmount");
			for (int i = 0; i < chest.currencyIds.Count; i++)
			{
				if (chest.currencyIds[i] == currency && installAmount > 0)
				{
					// The player's current balance is subtracted and the result is clamped at 0.
					// With 10 in the chest, an install amount of 50 and 20 held, the chest holds
					// 40; a non-bonus currency with 10 in the chest and 20 held becomes 0.
					chest.currencyAmounts[i] = chest.currencyAmounts[i] + installAmount - inventory.GetCount(chest.currencyIds[i]);
				}
				else
				{
					chest.currencyAmounts[i] = chest.currencyAmounts[i] - inventory.GetCount(chest.currencyIds[i]);
				}
				if (chest.currencyAmounts[i] < 0)
				{
					chest.currencyAmounts[i] = 0;
				}
			}
		}

		chest.TreasureChestOpened += TreasureChestOpenCallback;

		chest.WaitTime = -1f;

		UpdateLocalNotification();
	}

	private void TreasureChestOpenCallback()
	{
		_timestamp = SVTime.CurrentUnix();
		_spawned = false;

		if (_isFTUE)
		{
			InventoryHelper.SetFlag("PNIncentiveOnInstallAmount", 0);
		}

		UpdateLocalNotification();

		// Make sure timestamp changes save.
		SVGameManager.RequestSaveUserBlob();
	}

	private void UpdateLocalNotification()
	{
		long timestamp = SVTime.CurrentUnix();
		long readyTimestamp = _timestamp + waitTime;
		// Spawning leaves _timestamp unchanged, so once the wait has passed this removes the
		// notification; otherwise one is scheduled for _timestamp + waitTime.
		bool opened = timestamp >= readyTimestamp;
		if (opened)
		{
			LocalNotificationManager.Instance.RemoveLocalNotification(LOCAL_NOTIF_UNIQUE_ID);
		}
		else
		{
			string notificationText = ZLoc.T("App", "daily_treasure_ready", null);
			var notification = new LocalNotif(LOCAL_NOTIF_UNIQUE_ID, 4, notificationText, _timestamp + waitTime, "timer_reward", "treasure_chest");
			LocalNotificationManager.Instance.SetLocalNotification(notification);
		}
	}
}
