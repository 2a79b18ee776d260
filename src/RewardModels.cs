/*
 * Data models that fill themselves from a deserialized JSON dictionary through ILoadJson.LoadJson.
 * LoadJson returns true only when the input is a dictionary and parsing finishes without an
 * exception. RewardDataModel and InstallDataModel turn nested reward entries into VilleReward
 * objects through VilleReward.FromJson and drop any entry that yields null. RedeemResultModel maps
 * result strings to booleans, and VilleRewardSettings is a plain holder with no loading of its
 * own.
 */
using UnityEngine;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin;
using Wellezo;

public class RewardDataModel : ILoadJson {
	/// <summary>
	/// Stays -1 when the key is absent; the value is read as an int and widened to long.
	/// </summary>
	public long expirationTime = -1;
	
	public List<VilleReward> rewardsEarned;
	public bool granted;
	
	public VilleReward onlineReward;
	public VilleReward offlineReward;
	public List<VilleReward> rewardsNext;
	
	public bool LoadJson(object obj) {
		var json = obj as Dictionary<string, object>;
		if (json != null) {
			try {
				expirationTime = (long)json.GetOrDefault<int>("expirationTime", -1);				
				granted = json.GetOrDefault<bool>("granted", false);
				
				// Lists are rebuilt on every load, so a second LoadJson replaces earlier contents
				// instead of appending, and an absent "list" key leaves the list empty rather than
				// null.
				rewardsNext = new List<VilleReward>();
				var next = json.GetList("list");
				if (next != null) {
					foreach (var item in next) {
						var itemDict = item.GetDictionary("item");
						// Upcoming rewards carry a weight that defaults to 0, while the queued
						// earned rewards below carry a sender instead.
						var weight = item.GetOrDefault<int>("weight", 0);
						
						var reward = VilleReward.FromJson(itemDict, weight);
						if (reward != null) {
							rewardsNext.Add(reward);
						}
					}
				}
				
				// Either of these stays null if its key is missing or FromJson yields null.
				offlineReward = VilleReward.FromJson(json.GetDictionary("offline"));
				onlineReward = VilleReward.FromJson(json.GetDictionary("online"));
				
				rewardsEarned = new List<VilleReward>();
				var rewards = json.GetList("queue");
				if (rewards != null) {
					foreach (var item in rewards) {
						var itemDict = item.GetDictionary("item");
						var sender = item.GetOrDefault<string>("sender", string.Empty);
						
						var reward = VilleReward.FromJson(itemDict, sender: sender);
						if (reward != null) {
							rewardsEarned.Add(reward);
						}
					}
				}
				
				return true;
			}
			catch (System.Exception e) {
				return false;
			}
		}
		
		return false;
	}
}

public class InstallDataModel : ILoadJson {
	public Dictionary<string, string> sentFrom;
	public VilleReward donorInstallReward;	

	// These three are for the current app		
	public VilleReward recipInstallReward;	
	public List<VilleReward> installRewardsEarned;	
	public bool installGranted;
	
	// For other apps.
	public Dictionary<string, VilleReward> recipInstallRewardForApp;
	public Dictionary<string, bool> installStatusForApp;
	
	public bool LoadJson(object obj) {
		var json = obj as Dictionary<string, object>;
		if (json != null) {
			try {
				sentFrom = new Dictionary<string, string>();
				var sentDict = json.GetDictionary("sentFrom");
				if (sentDict != null) {
					foreach (var kv in sentDict) {
						var val = kv.Value as string;
						// Entries with an empty key, an empty value or a non-string value are
						// skipped.
						if (!string.IsNullOrEmpty(val) && !string.IsNullOrEmpty(kv.Key)) {
							this.sentFrom[kv.Key] = val;
						}
					}
				}
				
				this.donorInstallReward = VilleReward.FromJson(json.GetDictionary("donorIncentive"));
				
				this.recipInstallReward = VilleReward.FromJson(json.GetDictionary("recipientIncentive"));
				// Unlike the per-app entries below, a missing "installed" flag here counts as
				// granted (true).
				this.installGranted = json.GetOrDefault<bool>("installed", true);
				
				this.installRewardsEarned = new List<VilleReward>();
				
				// We are downloading on current app's install reward list
				var rewards = json.GetList("queue");
				if (rewards != null) {
					foreach (var item in rewards) {
						var itemDict = item.GetDictionary("item");
						var sender = item.GetOrDefault<string>("sender", string.Empty);
						
						var reward = VilleReward.FromJson(itemDict, sender: sender);
						if (reward != null) {
							this.installRewardsEarned.Add(reward);
						}
					}
				}
				
				this.recipInstallRewardForApp = new Dictionary<string, VilleReward>();
				this.installStatusForApp = new Dictionary<string, bool>();
				
				var otherApps = json.GetDictionary("other");
				if (otherApps != null) {
					foreach (var appAbbrev in otherApps) {
						var appKey = appAbbrev.Key;
						var appInfo = appAbbrev.Value as Dictionary<string, object>;
						
						// A status is recorded whenever the app info is a dictionary, but the
						// reward is recorded only when it parses, so installStatusForApp can hold
						// keys that recipInstallRewardForApp lacks.
						if (!string.IsNullOrEmpty(appKey) && appInfo != null) {
							var installStatus = appInfo.GetOrDefault<bool>("installed", false);
							this.installStatusForApp[appKey] = installStatus;
							
							var recipReward = VilleReward.FromJson(appInfo.GetDictionary("recipientIncentive"));
							if (recipReward != null) {
								this.recipInstallRewardForApp[appKey] = recipReward;
							}
						}
					}
				}
				
				return true;
			}
			catch (System.Exception e) {
				return false;
			}
		}
		
		return false;
	}
}

public class RedeemResultModel : ILoadJson {
	public List<bool> results;
	
	public bool LoadJson(object obj) {
		var json = obj as Dictionary<string, object>;
		if (json != null) {
			try {
				var resultStrs = json.GetList<string>("results");
				// A missing "results" list falls through to return false and leaves results
				// untouched. A string becomes true only if it is exactly "success", so ["success",
				// "failed"] yields [true, false].
				if (resultStrs != null) {
					this.results = new List<bool>();
					foreach (var result in resultStrs) {
						this.results.Add(result == "success");
					}
					
					return true;
				}
			}
			catch (System.Exception e) {
				return false;
			}
		}
		
		return false;
	}
}

public class VilleRewardSettings {
	public List<VilleReward> rewardsForOthers;
	public VilleReward donorInstallReward;
}
