/*
 * Keeps the player's leaderboard results in memory, keyed by leaderboard name, and persists them
 * as one compressed blob in mobile storage. Public queries go through CheckLoad, which runs them
 * at once when the blob is loaded or queues them and starts a reload. The CheckForRewardsBlob
 * coroutine keeps requesting the blob until one load succeeds or failures pass a configured
 * cutoff. The GetBlob callbacks then fill the dictionary and answer every queued caller. Changes
 * go through SaveRewardBlob, which writes every entry and lets only one save run at a time,
 * folding further requests into one pending save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class LeaderboardResultManager : MonoBehaviour
{
	public static LeaderboardResultManager Instance;

	const string kLogGroup = "LeaderboardResultManager";

	/// <summary>
	/// 7776000 seconds is 90 days; on load, entries claimed longer ago than this are dropped, and
	/// the same value is passed as a literal to SaveBlob.
	/// </summary>
	const long BLOB_TTL = 7776000; // in seconds
	const string BLOB_NAME = "leaderboardResults";

	/// <summary>
	/// Set true only by GetBlobSuccessCallback and cleared by Refresh; CheckLoad answers
	/// immediately only while it is true.
	/// </summary>
	bool _isResultBlobLoaded;

	Dictionary<string, LeaderboardResult> _results;

	/// <summary>
	/// Callers waiting for a load; every entry is invoked and the list cleared when a GetBlob
	/// request succeeds or fails.
	/// </summary>
	List<Action<bool>> _loadCallbacks;

	bool _isLoadInProgress;
	/// <summary>
	/// Together with _savePending, this keeps at most one SaveBlob request outstanding; a save
	/// asked for meanwhile only sets the pending flag, and either save callback then runs one more
	/// save, which picks up the latest _results.
	/// </summary>
	bool _saveInProgress;
	bool _savePending;

	/// <summary>
	/// Counts GetBlob errors and responses that could not be parsed; once it passes the cutoff, the
	/// retry coroutine stops.
	/// </summary>
	int _failureToGetBlobCounter;

	public LeaderboardResultManager()
	{
		// Only an instance of exactly this type registers itself as Instance; a subclass instance
		// does not.
		if (GetType() == typeof(LeaderboardResultManager))
		{
			Instance = this;
		}
		_results = new Dictionary<string, LeaderboardResult>();
		_loadCallbacks = new List<Action<bool>>(0);
	}

	public bool isLoaded
	{
		get { return _isResultBlobLoaded; }
	}

	public void Awake()
	{
		// OnGameDidLoad unsubscribes itself, so the first event starts the load coroutine once.
		SVEntityChunkManager.LoadAddedEntitiesComplete += OnGameDidLoad;
	}

	public void OnDestroy()
	{
		SVEntityChunkManager.LoadAddedEntitiesComplete -= OnGameDidLoad;
		_results = null;
		Instance = null;
	}

	/// <summary>
	/// Adds a record only for a leaderboard not already stored, taking start, end and period from
	/// the server's metadata. The callback gets true only when a new record was added, which needs
	/// nonzero start_time and end_time. The new record's Score stays -1, so IsValid is false until
	/// a loaded blob supplies a score.
	/// </summary>
	public void InitializeLeaderboardResultBlob(string leaderboardName, Action<bool> callback)
	{
		CheckLoad(delegate (bool success)
		{
			if (success)
			{
				if (!_results.ContainsKey(leaderboardName))
				{
					Legacy.Wellezo.Dravalin.LeaderboardsV2.GetLeaderboardData(leaderboardName, null, null, null, null, false, false, null, true, delegate (Legacy.Wellezo.Dravalin.LeaderboardsV2.CallbackArgs<Legacy.Wellezo.Dravalin.LeaderboardsV2Model.LeaderboardData> args)
					{
						if (args.Result != Legacy.Wellezo.Dravalin.LeaderboardsV2.Result.Ok)
						{
							callback(false);
						}
						else
						{
							bool foundRecord = false;

							if (args.ResponseContainer != null)
							{
								Legacy.Wellezo.Dravalin.LeaderboardsV2Model.LeaderboardData data = args.ResponseContainer.Data;
								if (data != null)
								{
									if (data.MetaData != null && data.MetaData.ContainsKey(leaderboardName))
									{
										Dictionary<string, object> meta = data.MetaData.GetDictionary(leaderboardName);

										if (meta != null)
										{
											long startTime = meta.GetOrDefault<long>("start_time", 0);
											long endTime = meta.GetOrDefault<long>("end_time", 0);

											// The request is asynchronous, so the key is checked
											// again; without this check, Dictionary.Add would
											// throw if another call had added the same name in the
											// meantime.
											if (startTime != 0 && endTime != 0 && !_results.ContainsKey(leaderboardName))
											{
												var res = new LeaderboardResult();
												res.RolloverTime = endTime;
												res.StartTime = startTime;
												res.Period = meta.GetOrDefault<int>("period_number", 0);
												_results.Add(leaderboardName, res);
												SaveRewardBlob();
												foundRecord = true;
											}
										}
									}
								}
							}

							callback(foundRecord);
						}
					}
					);
				}
				else
				{
					callback(false);
				}
			}
			else
			{
				callback(false);
			}
		}
		);
	}

	/// <summary>
	/// ClaimTime 0 means unclaimed, so only the first claim succeeds; a repeat claim or an unknown
	/// name gives false.
	/// </summary>
	public void MarkLeaderboardRewardAsClaimed(string leaderboardName, Action<bool> callback)
	{
		CheckLoad(delegate (bool success)
		{
			if (success)
			{
				if (_results.ContainsKey(leaderboardName) && _results[leaderboardName].ClaimTime == 0)
				{
					_results[leaderboardName].ClaimTime = SVTime.CurrentUnix();
					SaveRewardBlob();
					callback(true);
				}
				else
				{
					callback(false);
				}
			}
			else
			{
				callback(false);
			}
		}
		);
	}

	/// <summary>
	/// Both an unknown leaderboard and a failed load report true, so callers treat such cases as
	/// already claimed.
	/// </summary>
	public void IsLeaderboardRewardClaimed(string leaderboardName, Action<bool> callback)
	{
		CheckLoad(delegate (bool success)
		{
			if (success)
			{
				if (_results.ContainsKey(leaderboardName))
				{
					callback(_results[leaderboardName].ClaimTime > 0);
				}
				else
				{
					callback(true);
				}
			}
			else
			{
				// report true by default
				callback(true);
			}
		}
		);
	}

	/// <summary>
	/// The stored object itself is returned, so changes a caller makes show up in _results and in
	/// any later save.
	/// </summary>
	public void GetLeaderboardResult(string leaderboardName, Action<bool, LeaderboardResult> callback)
	{
		CheckLoad(delegate (bool success)
		{
			if (success)
			{
				if (_results.ContainsKey(leaderboardName))
				{
					callback(true, _results[leaderboardName]);
				}
				else
				{
					callback(false, null);
				}
			}
			else
			{
				callback(false, null);
			}
		}
		);
	}

	/// <summary>
	/// While not loaded, the callback waits in _loadCallbacks until a GetBlob request finishes.
	/// </summary>
	void CheckLoad(Action<bool> callback)
	{
		if (_isResultBlobLoaded)
		{
			callback(true);
		}
		else
		{
			_loadCallbacks.Add(callback);
			Refresh();
		}
	}

	public void Refresh()
	{
		// A load already in flight is left alone; otherwise the current dictionary is discarded
		// and a fresh load coroutine begins.
		if (!_isLoadInProgress)
		{
			_results = new Dictionary<string, LeaderboardResult>();
			_isResultBlobLoaded = false;
			StartCoroutine(CheckForRewardsBlob());
		}
	}

	void OnGameDidLoad()
	{
		SVEntityChunkManager.LoadAddedEntitiesComplete -= OnGameDidLoad;
		StartCoroutine(CheckForRewardsBlob());
	}

	IEnumerator CheckForRewardsBlob()
	{
		while (true)
		{
			if (_isResultBlobLoaded)
			{
				yield break;
			}

			// The cutoff comes from runtime config, default 15; the loop stops only when the
			// counter exceeds it, so with 15 it stops after the 16th failure.
			int neverSucceededCutoff = SVZRuntime.GetOrDefault("LeaderboardFailureToGetBlobCounter", 15);
			if (_failureToGetBlobCounter > neverSucceededCutoff)
			{
				yield break;
			}

			// LoadRewardBlob does nothing until storage is initialized, so the loop keeps polling
			// until a request can actually be sent.
			if (!_isLoadInProgress)
			{
				LoadRewardBlob();
			}

			int checkRewardsBlobRetry = SVZRuntime.GetOrDefault("LeaderboardCheckRewardsBlobRetry", 15);
			// A setting of 0 or -1 means wait one frame between tries; otherwise wait that many
			// seconds (15 by default).
			if (checkRewardsBlobRetry != 0 && checkRewardsBlobRetry != -1)
			{
				float retry = (float)checkRewardsBlobRetry;
				yield return new WaitForSeconds(retry);
			}
			else
			{
				yield return null;
			}
		}
	}

	void SaveRewardBlob()
	{
		if (_saveInProgress)
		{
			_savePending = true;
			return;
		}

		// Written shape is {"lb": {name: {score, rank, expire, start, claimed, count, period}}};
		// GetBlobSuccessCallback reads the same keys.
		Dictionary<string, object> metadata = new Dictionary<string, object>();

		foreach (var res in _results)
		{
			Dictionary<string, object> result = new Dictionary<string, object>();
			result.Add("score", res.Value.Score);
			result.Add("rank", res.Value.Rank);
			result.Add("expire", res.Value.RolloverTime);
			result.Add("start", res.Value.StartTime);
			result.Add("claimed", res.Value.ClaimTime);
			result.Add("count", res.Value.BucketUserCount);
			result.Add("period", res.Value.Period);

			metadata.Add(res.Key, result);
		}

		var data = new Dictionary<string, object>() { { "lb", metadata } };

		string properties = Legacy.Wellezo.Dravalin.ZMiniJSON.Json.Serialize(data);
		// The JSON is zlib-compressed and base64-encoded to be stored as a string; loading
		// reverses these steps.
		var compressedBytes = SVZip.ConvertBytesZlib(Encoding.UTF8.GetBytes(properties), Ionic.Zlib.CompressionMode.Compress);
		string compressedString = Convert.ToBase64String(compressedBytes);

		// The flags are set before the request so that any save asked for during it is marked
		// pending instead of starting a second request.
		_saveInProgress = true;
		_savePending = false;

		MobileStorageManager.Instance.SaveBlob(BLOB_NAME, compressedString, SVGameManager.PlayerID.ToStringInvariant(),
			new MobileStorageOpSuccessHandler(SaveBlobSuccessCallback), new MobileStorageOpErrorHandler(SaveBlobErrorCallback), null, 7776000);
	}

	void LoadRewardBlob()
	{
		// If storage is not ready, _isLoadInProgress stays false and the coroutine will call again
		// on its next pass.
		if (MobileStorageManager.Instance.IsInitialized)
		{
			_isLoadInProgress = true;
			MobileStorageManager.Instance.GetBlob(BLOB_NAME, SVGameManager.PlayerID.ToStringInvariant(), new MobileStorageOpSuccessHandler(GetBlobSuccessCallback), new MobileStorageOpErrorHandler(GetBlobErrorCallback));
		}
	}

	/// <summary>
	/// Whatever the response contains, the in-progress flag is cleared and any pending save is
	/// started.
	/// </summary>
	void SaveBlobSuccessCallback(List<string> targetZids, Dictionary<string, object> blobDataResponse)
	{
		bool error = false;
		string reason = "Unknown";
		if (blobDataResponse.ContainsKey(BLOB_NAME))
		{
			Dictionary<string, object> blob = blobDataResponse.GetDictionary(BLOB_NAME);
			if (blob != null && blob.ContainsKey(SVGameManager.PlayerID.ToStringInvariant()))
			{
				Dictionary<string, object> blobResult = blob.GetDictionary(SVGameManager.PlayerID.ToStringInvariant());
				if (blobResult != null)
				{
					if (blobResult.ContainsKey("status_code") && blobResult["status_code"].ToStringInvariant() != "0.0")
					{
						error = true;
					}
					else if (blobResult.ContainsKey("error_data"))
					{
						Dictionary<string, object> error_data = blobResult.GetDictionary("error_data");
						if (error_data != null && error_data.ContainsKey("reason"))
						{
							reason = error_data.GetOrDefault<string>("reason", reason);
						}
					}
				}
			}
		}

		// Cleared before the pending check so that the follow-up SaveRewardBlob actually sends a
		// request instead of marking itself pending again.
		_saveInProgress = false;

		if (_savePending)
		{
			SaveRewardBlob();
		}
	}

	void SaveBlobErrorCallback(string statusCode, string statusDetail)
	{
		_saveInProgress = false;

		if (_savePending)
		{
			SaveRewardBlob();
		}
	}

	/// <summary>
	/// Marks the blob loaded even when the response holds no usable entry, so queued callers then
	/// get true and see an empty dictionary.
	/// </summary>
	void GetBlobSuccessCallback(List<string> targetZids, Dictionary<string, object> blobDataResponse)
	{
		_isLoadInProgress = false;
		_isResultBlobLoaded = true;

		Dictionary<string, object> blob = (Dictionary<string, object>)blobDataResponse[BLOB_NAME];

		string zid = SVGameManager.PlayerID.ToStringInvariant();

		if (blob != null && blob.ContainsKey(zid))
		{
			Dictionary<string, object> blobResult = (Dictionary<string, object>)blob[zid];

			if (blobResult.ContainsKey("status_code") && blobResult["status_code"].ToStringInvariant() != "0.0" && blobResult.ContainsKey("data"))
			{
				Dictionary<string, object> data = (Dictionary<string, object>)blobResult["data"];

				if (data.ContainsKey("blob"))
				{
					// inflate
					var blobBytes = Convert.FromBase64String((string)data["blob"]);
					var blobBytesUnzipped = SVZip.ConvertBytesZlib(blobBytes, Ionic.Zlib.CompressionMode.Decompress);
					string blobString = Encoding.UTF8.GetString(blobBytesUnzipped, 0, blobBytesUnzipped.Length);
					Dictionary<string, object> results = (Dictionary<string, object>)Legacy.Wellezo.Dravalin.ZMiniJSON.Json.Deserialize(blobString);

					// A "modified" key in the stored JSON forces a rewrite after loading.
					bool saveBlob = results.ContainsKey("modified");

					if (results.ContainsKey("lb"))
					{
						Dictionary<string, object> metadata = results.GetDictionary("lb");

						foreach (var pair in metadata)
						{
							Dictionary<string, object> leaderboardResult = (Dictionary<string, object>)pair.Value;

							string name = pair.Key;
							long claimTime = leaderboardResult.GetOrDefault<long>("claimed", 0);

							// Example: an entry claimed 91 days ago is 7862400 seconds old, more
							// than 7776000, so it is skipped and a save is forced to remove it
							// from storage.
							if (claimTime != 0 && SVTime.CurrentUnix() - claimTime > BLOB_TTL)
							{
								saveBlob = true;
								continue;
							}

							// A stored entry without a score gets 0, so IsValid is true for every
							// loaded entry; a missing rank stays -1.
							int score = leaderboardResult.GetOrDefault<int>("score", 0);
							int rank = leaderboardResult.GetOrDefault<int>("rank", -1);
							int bucketUserCount = leaderboardResult.GetOrDefault<int>("count", 0);
							long rolloverTime = leaderboardResult.GetOrDefault<long>("expire", 0);
							long startTime = leaderboardResult.GetOrDefault<long>("start", 0);
							int period = leaderboardResult.GetOrDefault<int>("period", 0);

							var res = new LeaderboardResult();
							res.Score = score;
							res.Rank = rank;
							res.BucketUserCount = bucketUserCount;
							res.ClaimTime = claimTime;
							res.RolloverTime = rolloverTime;
							res.StartTime = startTime;
							res.Period = period;

							_results.Add(name, res);
						}
					}

					if (saveBlob)
					{
						SaveRewardBlob();
					}
				}
			}
			else
			{
				// The loaded flag is still set above, so callers proceed; only the retry budget is
				// used up.
				_failureToGetBlobCounter++;
			}
		}
		// The list is copied before the callbacks run, so a callback that changes _loadCallbacks
		// does not break the enumeration.
		List<Action<bool>> callbacksToCall = _loadCallbacks.ToList();
		foreach (Action<bool> callback in callbacksToCall)
		{
			callback(true);
		}
		_loadCallbacks.Clear();
	}

	/// <summary>
	/// The loaded flag stays false, so queued callers get false and the coroutine retries after its
	/// delay.
	/// </summary>
	void GetBlobErrorCallback(string statusCode, string statusDetail)
	{
		_isLoadInProgress = false;

		List<Action<bool>> callbacksToCall = _loadCallbacks.ToList();
		foreach (Action<bool> callback in callbacksToCall)
		{
			callback(false);
		}
		_loadCallbacks.Clear();

		_failureToGetBlobCounter++;
	}
}
