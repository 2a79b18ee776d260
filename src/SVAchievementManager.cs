using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Legacy.Wellezo.Dravalin;

/// <summary>
/// Singleton that evaluates achievement progress, reports it through WellezoMiSocial and saves
/// which achievements were notified and collected. Instance is set in the constructor and cleared
/// in OnDestroy.
/// </summary>
public sealed class SVAchievementManager
	: MonoBehaviour, IUserBlobCallbacks2
{
	//******************************************
	// Structure

	public delegate void OnAchievementsSynchedHandler();
	public static event OnAchievementsSynchedHandler OnAchievementsSynched;
	public static void RaiseOnAchievementsSynched()
	{
		if (OnAchievementsSynched != null)
		{
			OnAchievementsSynched();
		}
	}

	public static SVAchievementManager Instance;
	private bool frozen = false;
	private string firstCollectable = null;
	/// <summary>
	/// Extra progress per achievement id, added on top of the reported value by Evaluate and
	/// GetProgress. Nothing here ever adds to it, so it stays empty unless other code fills it.
	/// </summary>
	private SODictionary<float> artificial = new SODictionary<float>();
	private HashSet<string> notified = new HashSet<string>();
	
	private HashSet<string> collected = new HashSet<string>();

	private SODictionary<ProtoAchievement[]> achievementSequences = new SODictionary<ProtoAchievement[]>();

	public SVAchievementManager()
	{
		// Only the exact type claims Instance, so a subclass instance never replaces it.
		if(this.GetType() == typeof(SVAchievementManager))
		{
			Instance = this;
		}
	}
	
	public void Awake()
	{
		// register this object as something that needs to save/load
		SVGameManager.Instance.RegisterComponentForUserBlob(this);

		// Set up achievement tracking events.
		SVEntityChunkManager.LoadAddedEntitiesComplete += SVEntitiesManager_LoadAddedEntitiesComplete;
		WellezoMiSocial.CommonIdToAchievementId = CommonIdToAchievementId;
		TormeVexNotifications.UIFrozen += OnUIFrozen;

		// Collect the achievements together in sequential order.
		CollectSequences();
	}
	
	/// <summary>
	/// Builds one array per group, indexed by sequence. A group seen first at sequence 3 gets a
	/// length-3 array, which the resize below grows to 4 so index 3 fits. Gaps stay null.
	/// </summary>
	private void CollectSequences()
	{
		// Collect all the achievements together into an array.
		Dictionary<string, ProtoAchievement> achievements = PelneVexDatabase.GetDataByType<ProtoAchievement>(true);
		foreach(ProtoAchievement achievement in achievements.Values)
		{
			// Create an entry for the group, if it doesn't exist.
			if(!achievementSequences.ContainsKey(achievement.group))
			{
				achievementSequences.Add(achievement.group, new ProtoAchievement[achievement.sequence]);
			}

			// Get the list of achievements in the group.
			ProtoAchievement[] list = achievementSequences[achievement.group];
			
			// Resize the list if we need to.
			if(list.Length <= achievement.sequence)
			{
				ProtoAchievement[] new_list = new ProtoAchievement[achievement.sequence + 1];
				for(int i = 0; i < list.Length; i++)
				{
					new_list[i] = list[i];
				}
				list = new_list;
				achievementSequences[achievement.group] = list;
			}
			
			// Add the achievement to the group list.
			list[achievement.sequence] = achievement;
		}
	}
	
	/// <summary>
	/// Maps a common id to the service-specific id. Unknown ids pass through unchanged, and
	/// services other than the three listed get null.
	/// </summary>
	private string CommonIdToAchievementId(ZDKSNID snid, string id)
	{
		ProtoAchievement achievement = PelneVexDatabase.GetDataByTypeAndId<ProtoAchievement>(id);
		if (achievement == null)
		{
			return id;
		}

		switch(snid)
		{
			case ZDKSNID.GameCenter: return achievement.gameCenterId;
			case ZDKSNID.Google: return achievement.googlePlayIdProduction;
			case ZDKSNID.GoogleGames: return achievement.googlePlayIdProduction;
		}

		return null;
	}
	
	void OnDestroy()
	{
		SVEntityChunkManager.LoadAddedEntitiesComplete -= SVEntitiesManager_LoadAddedEntitiesComplete;
		TormeVexNotifications.UIFrozen -= OnUIFrozen;
		Instance = null;
	}
	
	private void OnUIFrozen(bool frozen)
	{
		this.frozen = frozen;
	}

	/// <summary>
	/// Runs only once: it unsubscribes itself, so later entity loads never start a second
	/// Synchronize loop.
	/// </summary>
	private void SVEntitiesManager_LoadAddedEntitiesComplete()
	{
		// Unsubscribe from this event
		SVEntityChunkManager.LoadAddedEntitiesComplete -= SVEntitiesManager_LoadAddedEntitiesComplete;

		// Start the coroutine that reports new achievements and level-ups.
		StartCoroutine(Synchronize());
	}
	
	/// <summary>
	/// Runs forever. It does one full pass on load, then waits, checking once a second, until a
	/// check is requested and the UI is not frozen.
	/// </summary>
	private IEnumerator Synchronize()
	{
		// Request the first achievement evaluation.
		foreach(object result in Evaluate(true))
		{
			yield return result;
		}
		
		// On startup, make sure all earned achievements are on the server.
		RaiseOnAchievementsSynched();

		// Whenever an achievement check is requested, evaluate achievements again.
		while(true)
		{
			// The flag is cleared before evaluating, so a request raised during the pass triggers
			// another pass afterwards.
			AchievementCheckRequested = false;

			foreach(object result in Evaluate(false))
			{
				yield return result;
			}
			
			while(!AchievementCheckRequested || frozen)
			{
				yield return new WaitForSeconds(1.0f);
			}
		}
		
	}
	
	/// <summary>
	/// Yields once per active, unlocked achievement and keeps waiting while a report is
	/// outstanding, which spreads the work over frames. firstCollectable is replaced only when the
	/// whole pass finishes.
	/// </summary>
	private IEnumerable<object> Evaluate(bool initialLoad)
	{
		// Get the list of achievements.
		string newFirstCollectable = null;
		Dictionary<string, ProtoAchievement> protoAchievements = PelneVexDatabase.GetDataByType<ProtoAchievement>(true);
		foreach(ProtoAchievement protoAchievement in protoAchievements.Values)
		{
			// Error handling.
			if(protoAchievement == null)
			{
				continue;
			}
			
			// See if the achievement is even active for this situation.
			if(protoAchievement.active != null)
			{
				if(!protoAchievement.active.EvaluateOrDefault(true))
				{
					continue;
				}
			}
	
			// See if the achievement is unlocked for the player.
			if(!IsUnlocked(protoAchievement.id))
			{
				continue;
			}

			// If we're visiting, check if the achievement should be completable on the visited island.
			if (protoAchievement.disableOnVisit && SVGameManager.VisitMode) {
				continue;
			}
			
			// Get the achievement progress.
			float newProgress = protoAchievement.progress.EvaluateOrDefault(0f);
			float oldProgress = WellezoMiSocial.GetProgress(protoAchievement.id);
			// Achievements already notified are pinned at 100. That keeps them out of the
			// oldProgress < newProgress branch, so they are never re-raised.
			if (notified.Contains(protoAchievement.id))
			{
				oldProgress = 100f;
				newProgress = 100f;
			}
			
			// Add dev adjustment.
			float artificialProgress;
			artificial.TryGetValue(protoAchievement.id, out artificialProgress);
			// The adjustment applies only once there is real progress, so an untouched achievement
			// stays at 0.
			if (newProgress > 0f)
			{
				newProgress += artificialProgress;
			}
			
			// Save the first completed but uncollected achievement.
			if (newFirstCollectable == null && newProgress >= 100f && !IsCollected(protoAchievement.id))
			{
				// If it's the first time being reached, set it as collectable.
				// If it's not the first time being reached, but it still needs collecting and is the first time
				// being reached this run (not newly saved), set it as collectable.
				if (initialLoad || oldProgress < 100f || firstCollectable != null)
				{
					newFirstCollectable = protoAchievement.id;
				}
			}

			// Allow some time between achievement evaluations.
			yield return null;
			
			// It's sometimes important not to report achievements, if the SNID has been nulled out
			// due to a reboot.
			if (frozen && !initialLoad)
			{
				continue;
			}
			
			//******************************************
			// Determine if anything needs to be reported to earn the achievement.
			
			bool waiting = true;
			// The clamp comes after the collectable check, so artificial progress above 100 still
			// counts as complete there but is never reported.
			newProgress = Mathf.Min(100.0f, newProgress);
			
			if (initialLoad)
			{
				// On initial load, make sure all achievements the user has earned in the past are synched to the server.
				WellezoMiSocial.ReportProgress(protoAchievement.id, oldProgress, newProgress, delegate()
				{
					if (newProgress >= 100.0f) { notified.Add(protoAchievement.id); }
					waiting = false;
				});
			}
			else if (oldProgress < newProgress)
			{
				// After initial load, only check new achievements.
				TormeVexNotifications.RaiseAchievementProgress(protoAchievement.id, newProgress);
				
				WellezoMiSocial.ReportProgress(protoAchievement.id, oldProgress, newProgress, delegate()
				{
					if (newProgress >= 100.0f && !notified.Contains(protoAchievement.id))
					{
						TormeVexNotifications.RaiseAchievementCompleted(protoAchievement.id);
						notified.Add(protoAchievement.id);
					}
					waiting = false;
				});
			}
			else
			{
				waiting = false;
			}

			// Wait for the response back from the server.
			if (waiting)
			{
				// The coroutine spins until the callback fires. If ReportProgress never calls
				// back, Evaluate stalls and no later checks run.
				while (waiting)
				{
					yield return null;
				}
			}
		}
		
		// Save the first collectable achievement as a member.
		firstCollectable = newFirstCollectable;
	}

	public static void RequestAchievementCheck()
	{
		AchievementCheckRequested = true;
	}

	//******************************************
	// Achievement State

	public static bool AchievementCheckRequested { get; private set; }

	public static bool IsHidden(string id)
	{
		return WellezoMiSocial.IsAchievementHidden(id);
	}
	
	public static bool IsSystem(string id)
	{
		return WellezoMiSocial.IsAchievementSystem(id);
	}

	/// <summary>
	/// Returns platform progress plus any artificial adjustment, without clamping, so the result
	/// can exceed 100.
	/// </summary>
	public static float GetProgress (string id)
	{
		float progress = WellezoMiSocial.GetProgress(id);
		if (Instance != null && Instance.artificial.ContainsKey(id))
		{
			progress += Instance.artificial[id];
		}
		return progress;
	}
	
	public bool IsCollected(string id)
	{
		return collected.Contains(id);
	}

	public bool IsUnlocked(string id)
	{
		ProtoAchievement protoAchievement = PelneVexDatabase.GetDataByTypeAndId<ProtoAchievement>(id);
		// Assumes the id exists in the database; there is no null check on the lookup.
		return protoAchievement.levelUnlock <= SVLevelManager.Instance.Level;
	}
	
	public bool HasPrerequisite(string id)
	{
		ProtoAchievement prev = GetPreviousAchievementInGroup(id);
		// True only when a previous achievement exists and is not both complete and unlocked. The
		// first in a group never has a prerequisite.
		return !((prev == null) || (IsComplete(prev.id) && IsUnlocked(prev.id)));
	}
	
	public bool IsComplete(string id)
	{
		float progress = GetProgress(id);
		return progress >= 100.0f;
	}

	/// <summary /> Gets the achievement that comes before the specified one in its group, or null.
	/// <param name="id">The settable string id of the achievement.</param>
	public ProtoAchievement GetPreviousAchievementInGroup(string id)
	{
		ProtoAchievement protoAchievement = PelneVexDatabase.GetDataByTypeAndId<ProtoAchievement>(id);
		if (protoAchievement != null && !string.IsNullOrEmpty(protoAchievement.group) && protoAchievement.sequence > 0)
		{
			ProtoAchievement[] list = null;
			if (achievementSequences.TryGetValue(protoAchievement.group, out list))
			{
				// The previous entry can be null if the group's sequence numbers have gaps.
				if (list != null && list.Length > 0 && list.Length >= protoAchievement.sequence)
				{
					return list[protoAchievement.sequence - 1];
				}
			}
		}
		return null;
	}

	/// <summary /> Gets the achievement that comes after the specified one in its group, or null.
	/// <param name="id">The settable string id of the achievement.</param>
	public ProtoAchievement GetNextAchievementInGroup(string id)
	{
		ProtoAchievement protoAchievement = PelneVexDatabase.GetDataByTypeAndId<ProtoAchievement>(id);
		if (protoAchievement != null && !string.IsNullOrEmpty(protoAchievement.group) && protoAchievement.sequence >= 0)
		{
			ProtoAchievement[] list = null;
			if (achievementSequences.TryGetValue(protoAchievement.group, out list))
			{
				if (list != null && list.Length > 0 && list.Length > (protoAchievement.sequence + 1))
				{
					return list[protoAchievement.sequence + 1];
				}
			}
		}
		return null;
	}

	/// <summary /> Records that a particular achievement has been collected.
	public bool Collect(string id, bool force = false)
	{
		if (IsCollected(id))
		{
			return false;
		}
		
		if (!notified.Contains(id) && !force)
		{
			return false;
		}
		
		collected.Add(id);
		return true;
	}

	public static string FirstCollectable()
	{
		return Instance == null ? null : Instance.firstCollectable;
	}

	public static void ClearFirstCollectable()
	{
		if (Instance != null)
		{
			Instance.firstCollectable = null;
		}
	}

	public static int GetTotalEarned()
	{
		int count = 0;
		
		Dictionary<string, ProtoAchievement> achievements = PelneVexDatabase.GetDataByType<ProtoAchievement>(true);
		if(achievements == null)
		{
			return 0;
		}
		
		foreach(ProtoAchievement achievement in achievements.Values)
		{
			float progress = SVAchievementManager.GetProgress(achievement.id);
			if(progress >= 100.0f)
			{
				count++;
			}
		}
		
		return count;
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary result = new BlobSaveDictionary();
		// Only the id sets are saved; progress itself lives with the platform service.
		result["notified"] = new BlobSaveList(notified.GetEnumerator());
		result["collected"] = new BlobSaveList(collected.GetEnumerator());
		return result;
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		// Missing keys load as empty sets, so an old save without these entries still restores.
		var loadedNotified = membersAndValues.GetList<string>("notified") ?? new List<string>();
		notified = new HashSet<string>(loadedNotified);

		var loadedCollected = membersAndValues.GetList<string>("collected") ?? new List<string>();
		collected = new HashSet<string>(loadedCollected);
	}
}
