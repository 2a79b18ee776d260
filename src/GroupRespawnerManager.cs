/*
 * Respawns groups of GroupRespawner objects on a shared timer and stores each group's last respawn
 * time in the user blob. Each registration clears the ready flag. One coroutine waits until
 * registrations have been quiet for a second and all entity chunks are loaded, then runs the first
 * pass. After that, the three-second periodic notification repeats the pass. Each pass despawns
 * every enabled respawner in a group whose interval has elapsed, then respawns a random subset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public sealed class GroupRespawnerManager : MonoBehaviour, IUserBlobCallbacks2
{
	private class RespawnerGroupItem
	{
		/// <summary>
		/// Unix seconds of the group's last respawn. A value of 0 makes the group due on the next
		/// pass.
		/// </summary>
		public long _lastUpdateSeconds;
		public List<GroupRespawner> _respawners;
	}
		
	/// <summary>
	/// Quiet period after the latest registration before the delayed pass may run.
	/// </summary>
	private const long MS_TIL_UPDATE_AFTER_REGISTRATION = 1000;
	private const string ALL_RESPAWNERS_DATA = "ard";

	private static GroupRespawnerManager _instance;
	private Dictionary<string, RespawnerGroupItem> _allRespawners;
	private long _lastRegistrationTimeMs;
	private bool _initialized;
	
	public GroupRespawnerManager()
	{
		// The constructor sets the instance and the dictionary, so both exist as soon as the
		// object is constructed.
		_instance = this;
		
		_allRespawners = new Dictionary<string, RespawnerGroupItem>();
	}

	public static GroupRespawnerManager Instance
	{
		get { return _instance; }
	}

	public void RegisterRespawner(GroupRespawner respawner)
	{
		string groupName = respawner.GroupName;

		if (!_allRespawners.ContainsKey(groupName))
		{
			RespawnerGroupItem item = new RespawnerGroupItem();
			item._respawners = new List<GroupRespawner>();
			
			_allRespawners.Add(groupName, item);
		}
		
		_allRespawners[groupName]._respawners.Add(respawner);

		if (respawner.forceRespawnOnStart)
		{
			_allRespawners[groupName]._lastUpdateSeconds = 0;
		}

		// Periodic passes pause until the delayed pass runs. A time of 0 means no wait coroutine
		// is running. Otherwise only the time moves forward, which stretches the wait already
		// running.
		_initialized = false;
		if (_lastRegistrationTimeMs == 0)
		{
			_lastRegistrationTimeMs = SVTime.CurrentUnixMS();
			StartCoroutine(WaitToUpdateRespawners());
		}
		else
		{
			_lastRegistrationTimeMs = SVTime.CurrentUnixMS();
		}
	}
	
	public void DeregisterRespawner(GroupRespawner respawner)
	{
		if (_allRespawners.ContainsKey(respawner.GroupName))
		{
			_allRespawners[respawner.GroupName]._respawners.Remove(respawner);
		}
	}

	private System.Collections.IEnumerator WaitToUpdateRespawners()
	{
		// Example: a last registration at 10,000 ms keeps this loop polling every 0.1 s until the
		// clock passes 11,000 ms and all entities are loaded.
		while (_lastRegistrationTimeMs + MS_TIL_UPDATE_AFTER_REGISTRATION > SVTime.CurrentUnixMS()
			   || !SVEntityChunkManager.AllEntitiesLoaded)
		{
			yield return new WaitForSeconds(0.1f);
		}

		_lastRegistrationTimeMs = 0;

		UpdateRespawners();
	}

	private void UpdateRespawners()
	{
		foreach (KeyValuePair<string, RespawnerGroupItem> kvp in _allRespawners)
		{
			if (kvp.Value._respawners.Count > 0)
			{
				// The interval and the count come from the first respawner in the list and apply
				// to the whole group.
				int timeBetweenRespawns = kvp.Value._respawners[0].TimeBetweenRespawnsSeconds;
				int numberToRespawn = kvp.Value._respawners[0].NumToRespawn;

				float timeSinceSeconds = SVTime.SecondsUntil(kvp.Value._lastUpdateSeconds + timeBetweenRespawns);

				// A result at or below zero counts as due. A group stamped 0 is always due.
				if (timeSinceSeconds <= 0)
				{
					IEnumerable<GroupRespawner> enabledRespawners = kvp.Value._respawners.Where(x => !x.DisableRespawningBehaviour );
					if (enabledRespawners != null && enabledRespawners.Count() > 0)
					{
						foreach (GroupRespawner respawner in enabledRespawners)
						{
							respawner.Despawn();
						}

						// Take returns fewer than numberToRespawn when the group has fewer enabled
						// members. The time is stamped only when at least one respawns.
						IEnumerable<GroupRespawner> toRespawnerTheseIds = enabledRespawners.OrderBy(x => UnityEngine.Random.value).Take(numberToRespawn);
						if (toRespawnerTheseIds != null && toRespawnerTheseIds.Count() > 0)
						{
							foreach (GroupRespawner respawner in toRespawnerTheseIds)
							{
								respawner.Respawn();
							}
							
							_allRespawners[kvp.Key]._lastUpdateSeconds = SVTime.CurrentUnix();
						}
					}
				}
			}
		}

		_initialized = true;

		// Every pass requests a save, including periodic passes where no group was due.
		SVGameManager.RequestSaveUserBlob();
	}

	public long GetNextRespawnTimeSeconds(GroupRespawner respawner)
	{
		if (null == respawner)
		{
			return 0;
		}

		foreach (KeyValuePair<string, RespawnerGroupItem> kvp in _allRespawners)
		{
			if (kvp.Key.Equals(respawner.GroupName))
			{
				return +kvp.Value._lastUpdateSeconds + respawner.TimeBetweenRespawnsSeconds;
			}
		}

		return 0;
	}
	
	private void PeriodicUpdate()
	{
		if (_initialized)
		{
			UpdateRespawners();
		}
	}

	#region Monobehaviour

	public void Awake()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
		SVGameNotifications.PeriodicUpdate3Sec += PeriodicUpdate;
	}

	public void OnDestroy()
	{
		SVGameNotifications.PeriodicUpdate3Sec -= PeriodicUpdate;
	}

	#endregion Monobehaviour


	#region IUserBlobCallbacks

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary d = new BlobSaveDictionary();

		BlobSaveDictionary r = new BlobSaveDictionary();
		foreach (string key in _allRespawners.Keys)
		{
			RespawnerGroupItem item = _allRespawners[key];
			r.Add(key, item._lastUpdateSeconds);	
		}

		d.Add(ALL_RESPAWNERS_DATA, r);

		return d;
	}

	public void RestoreFromBlobData(Dictionary<string, object> dict)
	{
		var listOfRespawners = dict.GetDictionary(ALL_RESPAWNERS_DATA);
		if (listOfRespawners != null)
		{
			foreach (string name in listOfRespawners.Keys)
			{
				// Groups not yet registered get an empty list, so respawners registered later join
				// them with the saved time.
				if (!_allRespawners.ContainsKey(name))
				{
					RespawnerGroupItem item = new RespawnerGroupItem();
					item._respawners = new List<GroupRespawner>();
					item._lastUpdateSeconds = (long) listOfRespawners[name];
					
					_allRespawners.Add(name, item);
				}
				else
				{
					// Keeps the later time. For example, 0 from forceRespawnOnStart against a
					// saved 1,700 keeps 1,700.
					_allRespawners[name]._lastUpdateSeconds = Math.Max(_allRespawners[name]._lastUpdateSeconds, (long) listOfRespawners[name]);
				}
			}
		}
	}

	#endregion IUserBlobCallbacks
}
