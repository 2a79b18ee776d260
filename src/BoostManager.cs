using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps the running boosts: activates them (from their proto or id), expires them when their time
/// is up, saves them with the user blob, and routes game values through every running boost's
/// modifiers (or through a given list of boosts, the overrides).
/// </summary>
public class BoostManager : MonoBehaviour, IUserBlobCallbacks2
{
	private const string kActiveBoostsKey = "activeBoosts";
	private const string kUsedBoostCountsKey = "usedBoostCounts";

	public static BoostManager Instance { get; private set; }

	/// <summary>
	/// Raised after a boost starts running.
	/// </summary>
	public static event Action<Boost> OnBoostActivated;

	/// <summary>
	/// Raised after a boost stops running (its time is up, or it was deactivated).
	/// </summary>
	public static event Action<Boost> OnBoostExpired;

	private List<Boost> _activeBoosts = new List<Boost>();

	// How many boosts of each type the player has activated.
	private Dictionary<string, int> _usedBoostCounts = new Dictionary<string, int>();

	public List<Boost> ActiveBoosts
	{
		get { return _activeBoosts; }
	}

	public void Awake()
	{
		Instance = this;
		if (SVGameManager.Instance != null)
		{
			SVGameManager.Instance.RegisterComponentForUserBlob(this);
		}
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	private void Update()
	{
		for (int i = _activeBoosts.Count - 1; i >= 0; i--)
		{
			Boost boost = _activeBoosts[i];
			if (boost.HasExpired())
			{
				RemoveBoost(boost);
			}
		}
	}

	#region Blob

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary active = new BlobSaveDictionary();
		foreach (Boost boost in _activeBoosts)
		{
			if (!active.InternalDictionary.ContainsKey(boost.id))
			{
				active.Add(boost.id, boost.GetSaveData());
			}
		}
		BlobSaveDictionary used = new BlobSaveDictionary();
		foreach (KeyValuePair<string, int> count in _usedBoostCounts)
		{
			used.Add(count.Key, count.Value);
		}
		BlobSaveDictionary data = new BlobSaveDictionary();
		data.Add(kActiveBoostsKey, active);
		data.Add(kUsedBoostCountsKey, used);
		return data;
	}

	/// <summary>
	/// Saved boosts whose proto is gone or whose time is up are dropped; the rest run again.
	/// </summary>
	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		foreach (Boost boost in _activeBoosts)
		{
			boost.Deactivate();
		}
		_activeBoosts.Clear();
		_usedBoostCounts.Clear();

		Dictionary<string, object> used = membersAndValues.GetOrDefault<Dictionary<string, object>>(kUsedBoostCountsKey, null);
		if (used != null)
		{
			foreach (KeyValuePair<string, object> count in used)
			{
				_usedBoostCounts[count.Key] = Convert.ToInt32(count.Value);
			}
		}

		Dictionary<string, object> active = membersAndValues.GetOrDefault<Dictionary<string, object>>(kActiveBoostsKey, null);
		if (active == null)
		{
			return;
		}
		foreach (KeyValuePair<string, object> entry in active)
		{
			ProtoBoost protoBoost = GetProtoBoostByID(entry.Key);
			Dictionary<string, object> saveData = entry.Value as Dictionary<string, object>;
			if (protoBoost == null || saveData == null)
			{
				continue;
			}
			Boost boost = new Boost(protoBoost, saveData);
			if (boost.HasExpired())
			{
				continue;
			}
			boost.Activate();
			_activeBoosts.Add(boost);
			if (OnBoostActivated != null)
			{
				OnBoostActivated(boost);
			}
		}
	}

	#endregion

	#region Activation

	public static ProtoBoost GetProtoBoostByID(string boostId)
	{
		if (string.IsNullOrEmpty(boostId))
		{
			return null;
		}
		return PelneVexDatabase.GetDataByTypeAndId<ProtoBoost>(boostId) as ProtoBoost;
	}

	public static void ActivateBoost(string boostId)
	{
		ActivateBoost(GetProtoBoostByID(boostId));
	}

	/// <summary>
	/// Starts the boost now. A running boost with the same id is replaced by the new one.
	/// </summary>
	public static void ActivateBoost(ProtoBoost protoBoost)
	{
		if (protoBoost == null || Instance == null)
		{
			return;
		}
		Instance.StartBoost(protoBoost);
	}

	private void StartBoost(ProtoBoost protoBoost)
	{
		Boost running = GetActiveBoostById(protoBoost.id);
		if (running != null)
		{
			_activeBoosts.Remove(running);
			running.Deactivate();
		}

		Boost boost = new Boost(protoBoost, SVTime.CurrentUnix(), false);
		Boost.Acquire(protoBoost);
		boost.Activate();
		_activeBoosts.Add(boost);

		string typeId = protoBoost.GetTypeId();
		if (!string.IsNullOrEmpty(typeId))
		{
			int count;
			_usedBoostCounts.TryGetValue(typeId, out count);
			_usedBoostCounts[typeId] = count + 1;
		}

		if (OnBoostActivated != null)
		{
			OnBoostActivated(boost);
		}
		SVGameManager.RequestSaveUserBlob();
	}

	public void DeactivateBoost(string boostId)
	{
		Boost boost = GetActiveBoostById(boostId);
		if (boost != null)
		{
			RemoveBoost(boost);
			SVGameManager.RequestSaveUserBlob();
		}
	}

	private void RemoveBoost(Boost boost)
	{
		_activeBoosts.Remove(boost);
		boost.Deactivate();
		if (OnBoostExpired != null)
		{
			OnBoostExpired(boost);
		}
	}

	/// <summary>
	/// How many boosts of this type the player has activated.
	/// </summary>
	public static int GetUsedBoostCount(string typeId)
	{
		int count;
		if (Instance == null || typeId == null || !Instance._usedBoostCounts.TryGetValue(typeId, out count))
		{
			return 0;
		}
		return count;
	}

	/// <summary>
	/// The first boost of its type is free when the boost allows it.
	/// </summary>
	public static bool CanUseForFree(ProtoBoost protoBoost)
	{
		return protoBoost != null && protoBoost.allowFirstFreeBoost && GetUsedBoostCount(protoBoost.GetTypeId()) == 0;
	}

	#endregion

	#region Lookups

	private static List<Boost> Running
	{
		get { return Instance != null ? Instance._activeBoosts : new List<Boost>(); }
	}

	public static Boost GetActiveBoostById(string boostId)
	{
		return Running.FirstOrDefault(b => b.id == boostId);
	}

	public static List<Boost> GetActiveBoostsByType(string typeId)
	{
		return Running.Where(b => b.Data.GetTypeId() == typeId).ToList();
	}

	public static List<Boost> GetActiveBoostsByGroupId(string groupId)
	{
		return Running.Where(b => b.Data.groupId == groupId).ToList();
	}

	public static List<ProtoBoost> GetAllBoostsByGroup(string groupId)
	{
		List<ProtoBoost> boosts = new List<ProtoBoost>();
		Dictionary<string, ProtoBoost> data = PelneVexDatabase.GetDataByType<ProtoBoost>();
		if (data != null)
		{
			boosts.AddRange(data.Values.Where(b => b.groupId == groupId));
		}
		return boosts;
	}

	/// <summary>
	/// A running boost that adds to or multiplies the drops of this item.
	/// </summary>
	public static Boost GetActiveDropBoostByItemId(string itemId)
	{
		return Boost.GetApplicableBoosts(null, itemId, Running).FirstOrDefault();
	}

	public static Boost GetActiveBoostByConsumableItemId(string itemId)
	{
		return Running.FirstOrDefault(b => !string.IsNullOrEmpty(b.Data.consumableItemId) && b.Data.consumableItemId == itemId);
	}

	#endregion

	#region Consumables

	public static ProtoInventoryItem GetConsumableItem(ProtoBoost protoBoost)
	{
		if (protoBoost == null || string.IsNullOrEmpty(protoBoost.consumableItemId))
		{
			return null;
		}
		return PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(protoBoost.consumableItemId) as ProtoInventoryItem;
	}

	public static bool CanActivateBoostWithConsumables(ProtoBoost protoBoost)
	{
		return GetConsumableItem(protoBoost) != null;
	}

	/// <summary>
	/// How many of the boost's consumable the player holds.
	/// </summary>
	public static int GetConsumableCount(ProtoBoost protoBoost)
	{
		if (protoBoost == null || string.IsNullOrEmpty(protoBoost.consumableItemId) || InventoryHelper.Currency == null)
		{
			return 0;
		}
		return InventoryHelper.Currency.GetCount(protoBoost.consumableItemId);
	}

	/// <summary>
	/// How many of the consumable one activation uses.
	/// </summary>
	public static int GetConsumableAmount(ProtoBoost protoBoost)
	{
		return protoBoost == null ? 0 : protoBoost.consumableAmount;
	}

	/// <summary>
	/// The most of the boost's consumable the player can hold.
	/// </summary>
	public static int GetConsumableMaxCount(ProtoBoost protoBoost)
	{
		if (protoBoost == null || string.IsNullOrEmpty(protoBoost.consumableItemId) || InventoryHelper.Currency == null)
		{
			return 0;
		}
		return InventoryHelper.Currency.GetMaxValue(protoBoost.consumableItemId);
	}

	public static bool HasEnoughConsumablesToActivate(ProtoBoost protoBoost)
	{
		if (GetConsumableItem(protoBoost) == null)
		{
			return false;
		}
		int count = GetConsumableCount(protoBoost);
		return count > 0 && count >= GetConsumableAmount(protoBoost);
	}

	#endregion

	#region Applying

	// The boosts in their apply order (the order the list has when orders are equal).
	private static List<Boost> InApplyOrder(List<Boost> boosts)
	{
		return (boosts ?? Running).Where(b => b != null).OrderBy(b => b.Data.applyOrder).ToList();
	}

	public static int ApplyBoost(int valueToBoost, BoostModifierType type, params object[] parameters)
	{
		return ApplyBoostOverride(null, valueToBoost, type, parameters);
	}

	public static float ApplyBoost(float valueToBoost, BoostModifierType type, params object[] parameters)
	{
		return ApplyBoostOverride(null, valueToBoost, type, parameters);
	}

	public static string ApplyBoost(string valueToBoost, BoostModifierType type, params object[] parameters)
	{
		return ApplyBoostOverride(null, valueToBoost, type, parameters);
	}

	/// <summary>
	/// Applies the given boosts (the running ones when null) to the value, each one receiving the
	/// previous result.
	/// </summary>
	public static int ApplyBoostOverride(List<Boost> boosts, int valueToBoost, BoostModifierType type, params object[] parameters)
	{
		foreach (Boost boost in InApplyOrder(boosts))
		{
			valueToBoost = boost.ApplyBoost(valueToBoost, type, parameters);
		}
		return valueToBoost;
	}

	public static float ApplyBoostOverride(List<Boost> boosts, float valueToBoost, BoostModifierType type, params object[] parameters)
	{
		foreach (Boost boost in InApplyOrder(boosts))
		{
			valueToBoost = boost.ApplyBoost(valueToBoost, type, parameters);
		}
		return valueToBoost;
	}

	public static string ApplyBoostOverride(List<Boost> boosts, string valueToBoost, BoostModifierType type, params object[] parameters)
	{
		foreach (Boost boost in InApplyOrder(boosts))
		{
			valueToBoost = boost.ApplyBoost(valueToBoost, type, parameters);
		}
		return valueToBoost;
	}

	/// <summary>
	/// As ApplyBoostOverride, and adds to the breakdown what each boost added to the value.
	/// </summary>
	public static int ApplyBoostOverrideBreakdown(List<Boost> boosts, int valueToBoost, BoostModifierType type, Dictionary<Boost, int> breakdown, params object[] parameters)
	{
		foreach (Boost boost in InApplyOrder(boosts))
		{
			int before = valueToBoost;
			valueToBoost = boost.ApplyBoost(valueToBoost, type, parameters);
			if (breakdown != null && valueToBoost != before)
			{
				int added;
				breakdown.TryGetValue(boost, out added);
				breakdown[boost] = added + valueToBoost - before;
			}
		}
		return valueToBoost;
	}

	/// <summary>
	/// Applies the running boosts to a set of item amounts, and adds to the breakdown what each
	/// boost added to each item.
	/// </summary>
	public static object ApplyBoostOverrideBreakdown(Dictionary<string, int> valueToBoost, BoostModifierType type, Dictionary<Boost, Dictionary<string, int>> breakdown, params object[] parameters)
	{
		foreach (Boost boost in InApplyOrder(null))
		{
			Dictionary<string, int> before = valueToBoost;
			valueToBoost = (Dictionary<string, int>)boost.ApplyBoost((object)valueToBoost, type, parameters);
			if (breakdown == null || valueToBoost == null)
			{
				continue;
			}
			foreach (KeyValuePair<string, int> item in valueToBoost)
			{
				int had;
				before.TryGetValue(item.Key, out had);
				if (item.Value == had)
				{
					continue;
				}
				Dictionary<string, int> added;
				if (!breakdown.TryGetValue(boost, out added))
				{
					added = new Dictionary<string, int>();
					breakdown[boost] = added;
				}
				int sum;
				added.TryGetValue(item.Key, out sum);
				added[item.Key] = sum + item.Value - had;
			}
		}
		return valueToBoost;
	}

	#endregion
}
