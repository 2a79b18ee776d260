/*
 * Keeps one ordered queue of CraftingJob objects per workshop key and drives them from Update,
 * which calls UpdateJobs every frame. In each queue, finished jobs are skipped and only the first
 * unfinished job is running or gets started, so jobs run one after another. StartWork queues a job
 * and deducts its recipe, Finish removes a collected Done job, and Cancel or CancelAll drop jobs.
 * Static events report each stage of a job's life, and local notifications are rescheduled
 * whenever a job changes state. The queues and an id counter are saved and restored through the
 * user blob callbacks registered in Awake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A scene component. Instance is set in the constructor and cleared in OnDestroy, and Start and
/// OnDestroy subscribe and unsubscribe the same two boost handlers as a pair.
/// </summary>
public sealed class CraftingManager : MonoBehaviour, IUserBlobCallbacks2
{
	public const string WORKING_LOCAL_NOTIF_ID_PREFIX = "";
	public const string ALL_DONE_LOCAL_NOTIF_ID_PREFIX = "all_";
	public const int WORKING_NOTIF_TIER = 6;
	public const int ALL_DONE_NOTIF_TIER = 7;

	public static CraftingManager Instance;

	private SVRtsCameraController _gameCam;
	/// <summary>
	/// Counter used by GetUniqueId. It is saved with the queues, and -1 on restore means no saved
	/// data was found.
	/// </summary>
	private int _uniqueId;

	[SerializeField]
	private float perspectiveCamZoomThresholdForScaling = 2500f;
	
	/// <summary>
	/// The key is the workshop or job name, and list order is queue order. RestoreFromBlobData
	/// replaces the whole dictionary, so callers must not hold on to this dictionary across a
	/// restore.
	/// </summary>
	private Dictionary<string, List<CraftingJob>> jobs = new Dictionary<string, List<CraftingJob>>();
	
	public CraftingManager()
	{
		if (GetType() == typeof(CraftingManager))
		{
			Instance = this;
		}
		CraftingDialog.Reset();
	}

	/// <summary>
	/// The setting is unboxed straight to int, so it must be stored as a boxed int or the cast
	/// throws. PerformFastFinish subtracts it from a job's completion time in seconds.
	/// </summary>
	public static int GetElbowGreaseTime()
	{
		return (int)PelneVexDatabase.GetSetting("Elbow_Grease_Time");
	}

	#region Game events

	public delegate void CraftRequirementsBuyoutHandler(int amount, string currency, string craftingStatsToken,
	                                                    string buildingId, string craftedItem, int craftedAmount,
	                                                    List<string> purchasedResourceIds,
	                                                    List<int> purchasedResourceQuantities);

	public static event CraftRequirementsBuyoutHandler OnCraftRequirementsBuyout;
	/// <summary>
	/// Every Raise method in this region checks for subscribers first, so raising an event with no
	/// listeners does nothing. Handlers run synchronously on the caller.
	/// </summary>
	public static void RaiseCraftRequirementsBuyout(int amount, string currency, string craftingStatsToken,
	                                                string buildingId, string craftedItem, int craftedAmount,
	                                                List<string> purchasedResourceIds,
	                                                List<int> purchasedResourceQuantities)
	{
		if (OnCraftRequirementsBuyout != null)
		{
			OnCraftRequirementsBuyout(amount, currency, craftingStatsToken, buildingId, craftedItem, craftedAmount,
			                          purchasedResourceIds, purchasedResourceQuantities);
		}
	}


	public delegate void CraftingFastFinishHandler(int amount, string currency, string craftingStatsToken,
	                                               string buildingId, string craftedItem, int craftedAmount,
	                                               int secondsRemaining);

	public static event CraftingFastFinishHandler OnCraftingFastFinish;
	public static void RaiseCraftingFastFinish(int amount, string currency, string craftingStatsToken,
	                                           string buildingId, string craftedItem, int craftedAmount,
	                                           int secondsRemaining)
	{
		if (OnCraftingFastFinish != null)
		{
			OnCraftingFastFinish(amount, currency, craftingStatsToken, buildingId, craftedItem, craftedAmount,
			                     secondsRemaining);
		}
	}

	public delegate void CraftingJobHandler(CraftingJob job);

	public static event CraftingJobHandler CraftingJobAdded;
	public static void RaiseCraftingJobAdded(CraftingJob job)
	{
		if (CraftingJobAdded != null) { CraftingJobAdded(job); }
	}

	/// <summary>
	/// Raised from two places: CraftingJob.UpdateState when a job's state changes to Working, and
	/// UpdateJobs right after it starts an idle job.
	/// </summary>
	public static event CraftingJobHandler CraftingJobStarted;
	public static void RaiseCraftingJobStarted(CraftingJob job)
	{
		if (CraftingJobStarted != null) { CraftingJobStarted(job); }
	}

	public static event CraftingJobHandler CraftingJobReadyToCollect;
	public static void RaiseCraftingJobReadyToCollect(CraftingJob job)
	{
		if (CraftingJobReadyToCollect != null) { CraftingJobReadyToCollect(job); }
	}
	
	public static event CraftingJobHandler CraftingJobCollected;
	public static void RaiseCraftingJobCollected(CraftingJob job)
	{
		if (CraftingJobCollected != null) { CraftingJobCollected(job); }
	}

	public delegate void WorkshopUpgradedHandler(WorkshopCollect workshop);
	public static event WorkshopUpgradedHandler WorkshopUpgraded;
	public static void RaiseWorkshopUpgraded(WorkshopCollect workshop)
	{
		if (WorkshopUpgraded != null) { WorkshopUpgraded(workshop); }
	}

	public static event CraftingIngredientHandler CraftingIngredient;
	public delegate void CraftingIngredientHandler(bool success);
	public static void RaiseCraftingIngredient(bool success) 
	{
		if (CraftingIngredient != null) { CraftingIngredient(success); }
	}

	#endregion

	/// <summary>
	/// Builds the id from the text and the counter, then advances the counter. For example, "mill"
	/// with the counter at 4 gives "mill,4" and leaves the counter at 5. Integer increment wraps to
	/// a negative value past int.MaxValue, which is reset to 0.
	/// </summary>
	public string GetUniqueId(string s)
	{
		string id = s + "," + _uniqueId;
		_uniqueId++;
		if (_uniqueId < 0)
		{
			_uniqueId = 0; // overflow
		}
		
		return id;
	}
	
	/// <summary>
	/// Returns the text before the first comma, so "mill,4" gives "mill". Text with no comma comes
	/// back whole, and null gives an empty string.
	/// </summary>
	public static string GetBaseId(string s)
	{
		if (s == null)
		{
			return string.Empty;
		}

		string[] arr = s.Split(new []{','});
		return arr[0];
	}
	
	/// <summary>
	/// Returns the first Working job in the queue. It returns null when the name is empty, the
	/// queue is missing, or no job in the queue is Working.
	/// </summary>
	public CraftingJob GetWorkingJobByName(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			SVDebugLog.SplunkLog("CraftingManager.GetWorkingJobByName name=" + (name == null ? "null" : "''"), string.Empty, string.Empty);
			return null;
		}

		// return the working job, which should only be at index 0 at time of implementation
		// as per the one at a time constraint
		if (jobs.ContainsKey(name))
		{
			List<CraftingJob> jobsByName = jobs[name];
			if (jobsByName.Count > 0)
			{
				for (int i = 0, len = jobsByName.Count; i < len; ++i)
				{
					CraftingJob thisJob = jobsByName[i];
					if (thisJob.State == CraftingJobState.Working)
					{
						return thisJob;
					}
				}
			}
		}
		
		return null;
	}
	
	public CraftingJob GetFirstJobByName(string name)
	{
		if (name == null)
			return null;
		
		if (jobs.ContainsKey(name) && jobs[name].Count > 0)
			return jobs[name].First();

		return null;
	}
	
	/// <summary>
	/// Returns the stored list itself, not a copy, so changing the result changes the queue. A
	/// missing or empty queue gives null.
	/// </summary>
	public List<CraftingJob> GetJobsByName(string name)
	{
		if (name == null)
			return null;
		
		if (jobs.ContainsKey(name) && jobs[name].Count > 0)
			return jobs[name];
		
		return null;
	}

	/// <summary>
	/// Always returns a new list, empty rather than null. The local variable named jobs hides the
	/// field here.
	/// </summary>
	public List<CraftingJob> GetJobsByNameAndStates(string name, CraftingJobState[] states)
	{
		if (name == null)
		{
			return new List<CraftingJob>();
		}
		
		List<CraftingJob> jobs = GetJobsByName(name);
		List<CraftingJob> ret = new List<CraftingJob>();
		if (jobs != null && jobs.Count > 0)
		{
			foreach (CraftingJob job in jobs)
			{
				if (Array.IndexOf(states, job.State) >= 0)
				{
					ret.Add(job);
				}
			}
		}
		
		return ret;
	}
	

	// for a given job, find which crafting location it belongs to
	public string GetNameByJob(CraftingJob job)
	{
		foreach (var kv in jobs)
		{
			foreach (CraftingJob _job in kv.Value)
			{
				// yes, reference equality
				if (_job == job)
				{
					return kv.Key;
				}
			}
		}
		
		return null;
	}

	/// <summary>
	/// Gives false when no camera controller was found in Awake.
	/// </summary>
	public bool ShouldScaleCraftingDoobers
	{
		get 
		{
			if (_gameCam == null)
			{
				return false;
			}
			float zoom = _gameCam.GetPerspectiveDistance();
			return zoom <= perspectiveCamZoomThresholdForScaling;
		}
	}
	
	/// <summary>
	/// Camera.main must exist when Awake runs, or the GetComponent call throws.
	/// </summary>
	public void Awake()
	{
		// register for callbacks for saving/loading data
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
		if (_gameCam == null)
		{
			_gameCam = Camera.main.GetComponent<SVRtsCameraController>();
		}
	}	
	
	public void Start()
	{
		BoostManager.OnBoostActivated += OnBoostActivated;
		BoostManager.OnBoostExpired += OnBoostExpired;
	}

	/// <summary>
	/// Within each queue, Done jobs are passed over, and the walk stops at the first Working job or
	/// after starting the first Idle job, so at most one job per queue starts per call. With
	/// recalculateStart set, the running job is restarted from its own StartedTime so that StartJob
	/// reapplies any active boost.
	/// </summary>
	public void UpdateJobs(bool recalculateStart)
	{
		foreach (var kv in jobs)
		{
			string jobname = kv.Key;
			List<CraftingJob> jobsList = kv.Value;
			for (int index = 0; index < jobsList.Count; index++)
			{		
				// keep track of changes for notif management
				CraftingJobState oldState = jobsList[index].State;
				jobsList[index].UpdateState();
				if (oldState != jobsList[index].State)
				{
					ConfigureAllDoneLocalNotification(jobname);
					if (jobsList[index].State == CraftingJobState.Working)
					{
						ConfigureWorkingLocalNotification(jobname, jobsList[index]);
					}
				}
				
				if (jobsList[index].State == CraftingJobState.Done) continue;
				
				if (jobsList[index].State == CraftingJobState.Working)
				{
					if (recalculateStart) // navigate away, etc.
					{
						// StartJob keeps only a shorter duration and an earlier completion time,
						// so this recalculation can move a job's end time earlier but never later.
						jobsList[index].StartJob(jobsList[index].StartedTime);
					}

					// only advance the job when all previous jobs are done
					break;
				}
				else
				{
					// When the previous job's completion is at or after this job's queue time, the
					// job starts at that completion time instead of now. For example, previous
					// completes at 1000, this job was queued at 900 with a 60 s duration: it
					// completes at 1060, and if now is 2000 it shows as Done on a later update. A
					// job queued at 1200 starts at the current time instead.
					if (index > 0 && jobsList[index - 1].CompletesAtTime >= jobsList[index].QueuedTime)
					{	// there were previous jobs, which are now done
						CraftingJob previousJob = jobsList[index - 1];
						jobsList[index].StartJob(previousJob.CompletesAtTime);
					}
					else
					{	// this is a fresh job
						jobsList[index].StartJob(SVTime.CurrentUnix());
					}
					
					// The job's own State stays Idle until the next call runs UpdateState on it.
					RaiseCraftingJobStarted(jobsList[index]);
					break;
				}
			}
		}
	}

	public void Update()
	{
		UpdateJobs(false);
	}

	private void OnDestroy()
	{
		Instance = null;	
		BoostManager.OnBoostActivated -= OnBoostActivated;
		BoostManager.OnBoostExpired -= OnBoostExpired;
	}

	#region IUserBlobCallbacks functions

	/// <summary>
	/// Writes the counter under "_uniqueId" and one list per queue in queue order. CraftingJob.Save
	/// leaves out QueuedTime and WorkshopName, so WorkshopName comes back from the key on load.
	/// </summary>
	public BlobSaveDictionary GetBlobDataToSave()
	{
		var dict = new BlobSaveDictionary();
		dict.Add("_uniqueId", _uniqueId);
		foreach (var kv in jobs)
		{
			var list = new BlobSaveList();
			foreach (var job in kv.Value)
			{
				list.Add(job.Save());
			}
			dict.Add(kv.Key, list);
		}
		return dict;
	}

	/// <summary>
	/// Without a saved counter the current queues are kept as they are. Otherwise every other key
	/// is read as a list of job dictionaries. Loaded jobs have QueuedTime 0, so the chaining test
	/// in UpdateJobs starts each idle job behind another job at that job's CompletesAtTime.
	/// </summary>
	public void RestoreFromBlobData(Dictionary<string, object> dict)
	{
		_uniqueId = dict.GetOrDefault("_uniqueId", -1);

		// failing to pick up on the version the client has now means we didn't initialize from the server blob
		if(_uniqueId == -1) return;

		jobs = new Dictionary<string, List<CraftingJob>>();
		foreach (string key in dict.Keys)
		{
			if (key == "_uniqueId") continue;
			
			var list = dict.GetList<Dictionary<string, object>>(key);
			var jobsList = new List<CraftingJob>();
			foreach (var d in list)
			{
				CraftingJob job = CraftingJob.Load(d, key);
				ProtoInventoryItem craftedThingInfo = ItemManager.Instance.GetItem(job.RewardName);
				// Jobs whose reward is unknown to ItemManager are logged and dropped instead of
				// restored.
				if (craftedThingInfo != null)
				{
					jobsList.Add(job);
				}
				else
				{
					SVDebugLog.SplunkLog("CraftingManager.RestoreFromBlobData key="+key+" RewardName="+job.RewardName+" not found, deleting job", string.Empty, string.Empty);
				}
			}
			jobs[key] = jobsList;
		}
		
		// Starts or recomputes the restored jobs against the current time and any boosts.
		UpdateJobs(true);
	}
	#endregion

	/// <param name="jobName"> key to identify the workshop type. This can be used to query this list of jobs. </param>
	/// <param name="cap"> max number of the result that can be crafted, eg, a limit of ingredients available in world </param>
	public bool StartWork(string jobName, IEnumerable<KeyValuePair<string, int>> recipe, int durationSeconds, string rewardName,
	                      int rewardCount, int cost, int cap=0)
	{
		// The empty queue is created even when the checks below cause a return of false.
		if (!jobs.ContainsKey(jobName))
		{
			jobs[jobName] = new List<CraftingJob>();
		}
		
		WorkshopCollect workshop = WorkshopCollect.GetInstanceById(jobName);
		if (!workshop.GetHasAvailableQueueSlot())
		{
			SVDebugLog.SplunkLog("CraftingManager.StartWork jobName="+jobName+" GetHasAvailableQueueSlot=false", string.Empty, string.Empty);
			return false; // workshop is no longer available
		}
		
		SVInventory inventory = InventoryHelper.Currency;
		if (inventory == null)
		{
			SVDebugLog.SplunkLog("CraftingManager.StartWork inventory=null", string.Empty, string.Empty);
			return false; // time of check vs time of use; noop
		}

		// Incorporate any active boosts.
		durationSeconds = BoostManager.ApplyBoost(durationSeconds, BoostModifierType.GrowTime, jobName);

		// The code treats the job as instant-finish when applying the InstantFinish boost to -1
		// returns exactly 1.
		bool isInstantFinish = BoostManager.ApplyBoost(-1, BoostModifierType.InstantFinish, jobName, rewardName) == 1;
		if(isInstantFinish)
		{
			// 0 duration will force the instant finish
			durationSeconds = 0;
		}

		CraftingJob job = new CraftingJob(rewardName, rewardCount, durationSeconds, cost, jobName);
		job.QueuedTime = SVTime.CurrentUnix(); // (re)set the queue time
		// With zero duration, StartJob sets the completion time equal to the start time, so the
		// job reads as Done on the following update.
		if(isInstantFinish)
		{
			// put it front of the queue, since jobs are processed in this order and the first one will finish immediately
			// and start the queue :)
			jobs[jobName].Insert(0, job);
		}
		else
		{
			jobs[jobName].Add(job);
		}
		
		int crownCost = 0;
		Dictionary<string, int> deductedAmounts = new Dictionary<string, int>();
		// The limit passed is cap times rewardCount, so cap 3 with 2 rewards gives 6. The job is
		// already queued at this point, and the result only decides whether the buyout event is
		// raised.
		if (InventoryHelper.DeductRequirements(recipe, inventory, ref crownCost, deductedAmounts, "CraftStart- " + jobName, cap*rewardCount, rewardName))
		{
			if (crownCost > 0)
			{
				string craftingStatsToken = "crafting";
				RaiseCraftRequirementsBuyout(crownCost, (string)PelneVexDatabase.GetSetting("HardCostCurrency"), craftingStatsToken, jobName, rewardName, rewardCount, deductedAmounts.Keys.ToList(), deductedAmounts.Values.ToList());
			}
		}

		InventoryHelper.AddProgress(1);

		ConfigureAllDoneLocalNotification(jobName);
		SVGameManager.RequestSaveUserBlob();
		RaiseCraftingJobAdded(job);

		// Returns the instant-finish flag, not success, so a normally queued job and a rejected
		// request both return false.
		return isInstantFinish;
	}
	
	/// <summary>
	/// Only a Done job is removed and counted. Granting its rewards is left to
	/// CraftingJob.DooberReward.
	/// </summary>
	public void Finish(string jobName, CraftingJob job)
	{
		if (job == null || job.State != CraftingJobState.Done)
			return; // time of check vs time of use, nothing to do here.
		
		if (jobs.ContainsKey(jobName))
		{
			jobs[jobName].Remove(job);
		}
		job.CompletesAtTime = SVTime.CurrentUnix(); // treat the job as having completed now, vs at the client time at which the flow began
		
		InventoryHelper.AddProgress(1);

		InventoryHelper.Flags.Add("Crafted_" + job.RewardName, 1, "Achievements", false, null, true);
		
		RaiseCraftingJobCollected(job);
		
		SVGameManager.RequestSaveUserBlob();
	}
	
	/// <summary>
	/// Uses the job's WorkshopName as the key, and returns true whenever that queue exists, whether
	/// or not the job was in it.
	/// </summary>
	public bool Cancel(CraftingJob job)
	{
		job.CompletesAtTime = SVTime.CurrentUnix(); // treat the job as having completed now, vs at the client time at which the flow began
		
		if (jobs.ContainsKey(job.WorkshopName))
		{
			jobs[job.WorkshopName].Remove(job);
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Drops the whole queue at once, clears its working notification and requests a save.
	/// </summary>
	public bool CancelAll(string workshopName)
	{
		var jobsList = GetJobsByName(workshopName);
		if (jobsList == null || jobsList.Count == 0) return false;
		
		foreach (CraftingJob job in jobsList)
		{
			job.CompletesAtTime = SVTime.CurrentUnix(); // treat the job as having completed now, vs at the client time at which the flow began
		}

		jobs.Remove(workshopName);
		RemoveWorkingLocalNotification(workshopName);
		SVGameManager.RequestSaveUserBlob();
		return true;
	}

	public bool PerformFastFinish(string jobName, Vector3 dooberSpawnPos, int crownCost, string currencyName)
	{
		var job = GetWorkingJobByName(jobName);
		if (job == null) return false;

		string stat = "crafting";

		long currentTime = SVTime.CurrentUnix();

		// Any currency other than elbowgrease finishes the job now. Elbowgrease only moves the end
		// time earlier by the setting, never earlier than now. For example, with completion at
		// 5000 and now at 4000, a value of 300 gives 4700 with 700 s left, while 1200 is clamped
		// to 4000 and the job is finished.
		if (currencyName != "elbowgrease")
		{
			job.CompletesAtTime = currentTime; // treat the job as having completed now, vs at the client time at which the flow began
		}
		else
		{
			job.CompletesAtTime -= GetElbowGreaseTime();
			if (job.CompletesAtTime < currentTime)
			{
				job.CompletesAtTime = currentTime;
			}
		}

		// Updating the state right away fires the ready-to-collect event when the job is now Done,
		// before the next frame.
		job.UpdateState();

		RemoveAllDoneLocalNotification(jobName);
		RemoveWorkingLocalNotification(jobName);

		// The remaining seconds are measured after the change, so a full finish reports 0.
		RaiseCraftingFastFinish(crownCost, currencyName, stat, jobName, job.RewardName, job.RewardCount, (int)job.RemainingTimeInSeconds);

		return true;
	}

	private void ConfigureWorkingLocalNotification(string jobName, CraftingJob job)
	{
		LocalNotificationManager.Instance.AddBatchedNotification(LocalNotifBatch.NotifBatchId.resource_ready, WORKING_NOTIF_TIER, WORKING_LOCAL_NOTIF_ID_PREFIX + jobName, job.RewardName, job.CompletesAtTime);
	}

	private void RemoveWorkingLocalNotification(string jobName)
	{
		LocalNotificationManager.Instance.RemoveBatchedNotification(LocalNotifBatch.NotifBatchId.resource_ready, WORKING_NOTIF_TIER, WORKING_LOCAL_NOTIF_ID_PREFIX + jobName);
	}

	/// <summary>
	/// Begins at the Working job's completion time, or at now when none is running, and adds each
	/// Idle job's duration. For example, Working ends at 1000 with idle jobs of 60 and 30 s gives
	/// 1090. Done jobs are ignored, and a missing or empty queue gives 0. Idle durations do not yet
	/// include the CraftingFrenzy boost.
	/// </summary>
	public long GetTimestampUntilAllDone(string jobName)
	{
		List<CraftingJob> jobList = null;

		long doneTime = 0;

		if (jobs.TryGetValue(jobName, out jobList))
		{
			foreach (CraftingJob job in jobList)
			{
				if (job.State == CraftingJobState.Working)
				{
					doneTime = job.CompletesAtTime;
				}
				if (job.State == CraftingJobState.Idle)
				{
					if (doneTime == 0)
					{
						doneTime = SVTime.CurrentUnix();
					}
					doneTime += job.DurationInSeconds;
				}
			}
		}

		return (doneTime);
	}

	private void ConfigureAllDoneLocalNotification(string jobName)
	{
		long endTime = GetTimestampUntilAllDone(jobName);
		// When the all-done tier puts this end time in a later bucket than the working tier, the
		// end time is pushed back by that difference. The all-done notification is then sent only
		// when the end time is still in the future and removed otherwise, including when the end
		// time is 0.
		long offsetTime = LocalNotificationManager.Instance.GetExpectedBatchBucket(ALL_DONE_NOTIF_TIER, endTime) - LocalNotificationManager.Instance.GetExpectedBatchBucket(WORKING_NOTIF_TIER, endTime);
		if (offsetTime > 0)
		{
			endTime += offsetTime;
		}
		if (endTime > SVTime.CurrentUnix())
		{
			ProtoWorkshop workshop = WorkshopManager.Instance.GetWorkshop(jobName);
			LocalNotificationManager.Instance.AddBatchedNotification(
				LocalNotifBatch.NotifBatchId.all_craft_ready, ALL_DONE_NOTIF_TIER, 
				ALL_DONE_LOCAL_NOTIF_ID_PREFIX + jobName, workshop.id
				, endTime);
		}
		else 
		{
			RemoveAllDoneLocalNotification(jobName);
		}
	}

	private void RemoveAllDoneLocalNotification(string jobName)
	{
		LocalNotificationManager.Instance.RemoveBatchedNotification(LocalNotifBatch.NotifBatchId.all_craft_ready, ALL_DONE_NOTIF_TIER, ALL_DONE_LOCAL_NOTIF_ID_PREFIX + jobName);
	}

	/// <summary>
	/// Only Working and Done jobs count here, so a queue holding only Idle jobs reports Idle.
	/// </summary>
	public WorkshopCollectState GetState(string workshopName)
	{
		var jobs = GetJobsByName(workshopName);
		bool hasWorking = false;
		bool hasDone = false;
		if (jobs != null && jobs.Count > 0)
		{
			foreach (var job in jobs)
			{
				if (job.State == CraftingJobState.Working) hasWorking = true;
				if (job.State == CraftingJobState.Done) hasDone = true;
			}						
		}

		if (!hasWorking && !hasDone) return WorkshopCollectState.Idle;
		if (hasWorking && !hasDone) return WorkshopCollectState.Working;
		if (!hasWorking && hasDone) return WorkshopCollectState.AllDone;
		if (hasWorking && hasDone) return WorkshopCollectState.WorkingAndSomeDone;
		return WorkshopCollectState.Idle;
	}
	
	public int GetWorkingJobDurationSeconds(string jobId)
	{
		CraftingJob job = GetWorkingJobByName(jobId);
		return job == null ? 0 : job.DurationInSeconds;
	}

	public long GetWorkingJobFinishSeconds(string jobId)
	{
		CraftingJob job = GetWorkingJobByName(jobId);
		return job == null ? 0 : job.CompletesAtTime;
	}
	
	public string GetWorkingJobReward(string jobId)
	{
		CraftingJob job = GetWorkingJobByName(jobId);
		return job == null ? null : string.IsNullOrEmpty(job.RewardName) ? null : job.RewardName;
	}

	/// <summary>
	/// Checks only the head of the queue, so a Done job behind an unfinished first job gives null.
	/// </summary>
	public string GetFirstDoneJobReward(string jobId)
	{
		CraftingJob job = GetFirstJobByName(jobId);
		if(null != job && CraftingJobState.Done == job.State)
		{
			return string.IsNullOrEmpty(job.RewardName) ? null : job.RewardName;
		}
		return null;
	}

	public string GetFirstJobReward(string jobId)
	{
		CraftingJob job = GetFirstJobByName(jobId);
		return job == null ? null : string.IsNullOrEmpty(job.RewardName) ? null : job.RewardName;
	}

	#region Boost event handlers
	
	/// <summary>
	/// Any boost change, whichever boost it is, recomputes every queue.
	/// </summary>
	private void OnBoostExpired(Boost boost)
	{
		UpdateJobs(true);	// Force update of all durations and start\finish times for boost effects.
	}
	
	private void OnBoostActivated(Boost boost)
	{
		UpdateJobs(true);	// Force update of all durations and start\finish times for boost effects.
	}
	
	#endregion
}
