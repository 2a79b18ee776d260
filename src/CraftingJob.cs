using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One queued or running craft in a workshop. State is derived from StartedTime and
/// CompletesAtTime, so those two fields alone decide Idle, Working or Done after a load.
/// </summary>
public class CraftingJob
{	
	/// <summary>
	/// This is technically a DooberBatch.ItemId, which can contain internal 
	/// structure used by Doober Boosts, XP Reporting, and PlayerStat Tracking.
	/// </summary>
	public readonly string RewardName;
	public readonly int RewardCount;
	public long QueuedTime;
	public long StartedTime;
	public long CompletesAtTime;
	public int DurationInSeconds;

	public readonly int Cost;
	public string WorkshopName; // which workshop we're crafting into.
	
	private CraftingJobState _state;
	public readonly DooberBatch dooberBatch;
	
	/// <summary>
	/// Builds the drop batch up front. A reward with crafting loot gets one loot table per unit of
	/// rewardCount, so a count of 3 rolls that table three times.
	/// </summary>
	public CraftingJob(string rewardName, int rewardCount, int jobDuration, int cost, string inWorkshopName)
	{
		RewardName = rewardName;
		RewardCount = rewardCount;
		DurationInSeconds = jobDuration;
		Cost = cost;

		WorkshopName = inWorkshopName;

		// Set up the doobers.
		dooberBatch = new DooberBatch();
		ProtoInventoryItem rewardInfo = ItemManager.Instance.GetItem(RewardName);
		if (rewardInfo != null && rewardInfo.craftingLoot != null)
		{
			for (int i = 0; i < rewardCount; i++)
			{
				dooberBatch.LootTables.Add(rewardInfo.craftingLoot);
			}
		}

		// An override replaces the crafted item in the drop with another item and amount; the
		// crafted item itself is then not dropped under its own name.
		if (rewardInfo != null && !string.IsNullOrEmpty(rewardInfo.craftingRewardOverride))
		{
			dooberBatch.Doobers[rewardInfo.craftingRewardOverride] = rewardInfo.craftingRewardAmountOverride;
		}
		else
		{
			dooberBatch.Doobers[rewardName] = rewardCount;
		}
	}
	
	public CraftingJobState State { get { return _state; } }
	/// <summary>
	/// State is recomputed from time rather than stored. Events fire only on a change, so calling
	/// this every frame raises Started or ReadyToCollect once per transition. Idle never raises an
	/// event.
	/// </summary>
	public void UpdateState()
	{
		// StartedTime 0 means not yet started. A started job with under one whole second left
		// already counts as Done, because RemainingTimeInSeconds truncates.
		CraftingJobState currentState =  StartedTime == 0 ? CraftingJobState.Idle : (StartedTime > 0 && RemainingTimeInSeconds == 0) ? CraftingJobState.Done : CraftingJobState.Working;
		if (currentState != _state)
		{
			_state = currentState;
			switch (currentState)
			{
				case CraftingJobState.Working: 
					CraftingManager.RaiseCraftingJobStarted(this); 
					break;
				case CraftingJobState.Done: 
					CraftingManager.RaiseCraftingJobReadyToCollect(this); 
					break;
			}
		}
	}
	
	/// <summary>
	/// Remaining time (in whole seconds) until crafting job is done.
	/// USE: RemainingTimeInSecondsFloat if you need higher precision.
	/// </summary>
	public long RemainingTimeInSeconds
	{
		// The cast truncates toward zero and the result is clamped at 0, so 0.9 seconds left reads
		// as 0 and an overdue job never goes negative.
		get { return Math.Max(0L, (long)SVTime.SecondsUntil(CompletesAtTime)); }
	}

	public float RemainingTimeInSecondsFloat
	{
		get { return Math.Max(0f, SVTime.SecondsUntil(CompletesAtTime)); }
	}

	/// <summary>
	/// Can run again on a Working job when boosts change. Both duration and end time only ever
	/// shrink here, so a boost that expires never lengthens a job already shortened.
	/// </summary>
	public void StartJob(long timeOverride)
	{
		StartedTime = timeOverride;

		// Incorporate any active boosts.
		int durationInSecondsTest = BoostManager.ApplyBoost(DurationInSeconds, BoostModifierType.CraftingFrenzy, RewardName);

		// Keep the shorter value, similar to how the CompletesAtTime does it
		// Caveat: DurationInSeconds = 0 means instant finish
		if (durationInSecondsTest < DurationInSeconds || DurationInSeconds <= 0)
			DurationInSeconds = durationInSecondsTest;

		// Example: start 1000 with a boosted duration of 60 gives 1060. An existing
		// CompletesAtTime of 1050 is kept, while 0 or less is replaced.
		long testCompletesAtTime = timeOverride + DurationInSeconds;

		// Keep the earlier value
		if (CompletesAtTime > testCompletesAtTime || CompletesAtTime <= 0)
			CompletesAtTime = testCompletesAtTime;
	}
	
	public bool CanDooberReward(bool showDialogsOnFailure)
	{
		return dooberBatch.TestDooberAttempt(showDialogsOnFailure, null, 0f) == DooberBatch.Result.Success;
	}
	
	/// <summary>
	/// Returns false and changes nothing if the roll fails. On success it spawns the main reward
	/// and any bonus doobers, splitting the boosted part of each bonus from the rest.
	/// </summary>
	public bool DooberReward(Vector3 worldPosition, Vector3 uiPosition, string reason)
	{
		// Roll for rewards.  If this fails, we do not want to modify any player data or anything else.
		Dictionary<Boost, Dictionary<string, int>> boostLootRolls = new Dictionary<Boost, Dictionary<string, int>>();
		if (dooberBatch.RollDoobers(true, null, 0f, null, boostLootRolls) == DooberBatch.Result.Success)
		{
			Dictionary<string, int> combinedBoostDoobers = LootTableManager.GetCombinedBoostLoot(boostLootRolls);
			
			int dooberRespawnIndex = 0;
			foreach (KeyValuePair<string, int> doober in dooberBatch.DroppedDoobers)
			{
				// The crafted item goes through HarvestDoober, which may allow overflow past
				// storage when the item proto says so.
				if (doober.Key == RewardName)
				{
					// A doober for the reward, itself.
					ProtoInventoryItem protoCategory = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(RewardName);
					bool maxOverflow = protoCategory != null ? protoCategory.craftingMaxOverflow : false;
					HarvestDoober.Create(doober.Key, doober.Value, uiPosition, reason, false, null, maxOverflow);
				}
				else
				{
					// A bonus doober.
					
					// First, determine how much of this doober will be boosted.
					int amount = doober.Value;
					// Example: 5 dropped with 2 from boosts spawns one boosted doober of 2 and one
					// plain doober of 3.
					int boostedAmount = 0;
					if (combinedBoostDoobers.TryGetValue(doober.Key, out boostedAmount))
					{
						GameObject dooberObject = SVUIManager.Instance.CreateDooberForResource(doober.Key, boostedAmount, worldPosition, 0f, dooberRespawnIndex, true);
						if (dooberObject != null)
						{
							// The index is bumped when a boosted doober exists and again after
							// each entry, so doobers get different spawn indices.
							dooberRespawnIndex++;
							
							SVDoober dooberScript = dooberObject.GetComponent<SVDoober>();
							if (dooberScript != null)
							{
								// We need to override the DooberTargetFallback
								dooberScript.transform.position = uiPosition;
								
								// for ux legibility, send resources to their appropriate hud element
								// Try to select the corresponding HUD resource element
								SVHud hudComp = PlayState.Instance.HudPrefab.GetComponent<SVHud>();
								if(null != hudComp)
								{
									SVHudResourceDisplay hudElement = hudComp.GetHudDisplayForResourceName(doober.Key);
									if(null != hudElement)
									{
										dooberScript.DooberTargetFallback = hudElement.DooberAnchor;
										dooberScript.DestinationIsHud = true;
									}
								}
							}
						}

						// The remaining amount is granted at full value below.
						amount -= boostedAmount;
					}

					if (amount > 0)
					{
						GameObject dooberObject = SVUIManager.Instance.CreateDooberForResource(doober.Key, amount, worldPosition, 0f, dooberRespawnIndex, false);
						if (dooberObject != null)
						{							
							SVDoober dooberScript = dooberObject.GetComponent<SVDoober>();
							if (dooberScript != null)
							{
								// We need to override the DooberTargetFallback
								dooberScript.transform.position = uiPosition;
								
								// for ux legibility, send resources to their appropriate hud element
								// Try to select the corresponding HUD resource element
								SVHud hudComp = PlayState.Instance.HudPrefab.GetComponent<SVHud>();
								if(null != hudComp)
								{
									SVHudResourceDisplay hudElement = hudComp.GetHudDisplayForResourceName(doober.Key);
									if(null != hudElement)
									{
										dooberScript.DooberTargetFallback = hudElement.DooberAnchor;
										dooberScript.DestinationIsHud = true;
									}
								}
							}
						}
					}
					
					int masteryForItemTier = MasteryManager.Instance.GetMasteryTierNumberForItem(doober.Key);
					// Only an xp bonus gets its own stat line, recording the workshop's base id
					// and the xp amount.
					if (doober.Key == "xp")
					{
						StatManager.Instance.TrackCount("game_actions", "xp", "workshop", CraftingManager.GetBaseId(CraftingManager.Instance.GetNameByJob(this)), string.Empty,
						                                WellezoConvert.ToStringInvariant(doober.Value), 1);
					}

					if (masteryForItemTier >= 0)
					{
						StatManager.Instance.TrackCount("game_actions", "crafting", CraftingManager.GetBaseId(CraftingManager.Instance.GetNameByJob(this)), "collect_craft", "mastery_" + doober.Key, 1);
					}
				}
				dooberRespawnIndex++;
			}
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// QueuedTime and WorkshopName are not saved; the workshop name comes back from the save key on
	/// load.
	/// </summary>
	public BlobSaveDictionary Save()
	{
		BlobSaveDictionary dict = new BlobSaveDictionary();
		dict.Add("RewardName", RewardName);
		dict.Add("RewardCount", RewardCount);
		dict.Add("CompletesAtTime", CompletesAtTime);
		dict.Add("DurationInSeconds", DurationInSeconds);
		dict.Add("Cost", Cost);
		dict.Add("StartedTime", StartedTime);
		return dict;
	}
	
	/// <summary>
	/// Missing keys default to count 1 and zero times. A job with zero StartedTime loads as Idle
	/// and is started again by UpdateJobs.
	/// </summary>
	public static CraftingJob Load(Dictionary<string, object> dict, string workshopName)
	{
		CraftingJob job = new CraftingJob(
			dict.GetOrDefault("RewardName", (string)null),
			dict.GetOrDefault("RewardCount", 1),
			dict.GetOrDefault("DurationInSeconds", 0),
			dict.GetOrDefault("Cost", 0),
			workshopName)		
		{
			StartedTime = dict.GetOrDefault("StartedTime", 0),
			CompletesAtTime = dict.GetOrDefault("CompletesAtTime", 0)
		};
		return job;
	}
}
