using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The workshops of the farm: each workshop's data and level, the workshops on the farm, the
/// last amount crafted of each item, and the start of a crafting job. Levels and unlocks are kept
/// in the user blob.
/// </summary>
public class WorkshopManager : MonoBehaviour, IUserBlobCallbacks2
{
	public static WorkshopManager Instance { get; private set; }

	/// <summary>
	/// The setting that caps, per item crafted, the premium price of missing ingredients.
	/// </summary>
	public const string IngredientCostCapSetting = "Crafting_IngredientCostCap";

	/// <summary>
	/// The premium price of missing ingredients is capped at this much per item crafted (0: no
	/// cap).
	/// </summary>
	public static int IngredientCostCap
	{
		get { return PelneVexDatabase.GetSettingOrDefault(IngredientCostCapSetting, 0); }
	}

	/// <summary>
	/// The amount last chosen for each "workshopId,itemId".
	/// </summary>
	public Dictionary<string, int> _lastCraftCount = new Dictionary<string, int>();

	private readonly Dictionary<string, int> _levels = new Dictionary<string, int>();
	private readonly HashSet<string> _unlocked = new HashSet<string>();

	public void Awake()
	{
		Instance = this;
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// The workshop's data, by its id (a crafting job's name is its workshop's id).
	/// </summary>
	public ProtoWorkshop GetWorkshop(string workshopId)
	{
		return string.IsNullOrEmpty(workshopId) ? null : PelneVexDatabase.GetDataByTypeAndId<ProtoWorkshop>(workshopId);
	}

	/// <summary>
	/// The workshop's level: its starting level until it is upgraded.
	/// </summary>
	public int GetUpgradeLevel(string workshopId)
	{
		int level;
		if (_levels.TryGetValue(workshopId, out level))
		{
			return level;
		}
		ProtoWorkshop workshop = GetWorkshop(workshopId);
		return workshop != null ? workshop.startingLevel : 0;
	}

	public void SetUpgradeLevel(string workshopId, int level)
	{
		_levels[workshopId] = level;
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// True once the player has paid to unlock the workshop on the game board.
	/// </summary>
	public bool IsUnlocked(string workshopId)
	{
		return _unlocked.Contains(workshopId);
	}

	public void SetUnlocked(string workshopId)
	{
		_unlocked.Add(workshopId);
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// The workshops on the farm.
	/// </summary>
	public WorkshopCollect[] GetWorkshopEntities()
	{
		return WorkshopCollect.GetAllInstances();
	}

	/// <summary>
	/// Queues a job at the workshop making count of the item in the given seconds from the recipe
	/// (ingredient to total amount); missing ingredients are bought with premium currency, capped
	/// per item crafted. True when the job finished at once (an instant-finish boost).
	/// </summary>
	public bool StartCrafting(string workshopId, string itemId, int count, int seconds, Dictionary<string, int> recipe)
	{
		int cap = IngredientCostCap;
		int cost = InventoryHelper.GetRemainingItemsCost(recipe, InventoryHelper.Currency, cap * count);
		return CraftingManager.Instance.StartWork(workshopId, recipe, seconds, itemId, count, cost, cap);
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary data = new BlobSaveDictionary();
		Dictionary<string, object> levels = new Dictionary<string, object>();
		foreach (KeyValuePair<string, int> pair in _levels)
		{
			levels[pair.Key] = pair.Value;
		}
		data["levels"] = levels;
		data["unlocked"] = new List<object>(_unlocked);
		return data;
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		_levels.Clear();
		Dictionary<string, object> levels = membersAndValues.GetDictionary("levels");
		if (levels != null)
		{
			foreach (KeyValuePair<string, object> pair in levels)
			{
				_levels[pair.Key] = System.Convert.ToInt32(pair.Value);
			}
		}
		_unlocked.Clear();
		List<object> unlocked = membersAndValues.GetOrDefault<List<object>>("unlocked", null);
		if (unlocked != null)
		{
			foreach (object id in unlocked)
			{
				_unlocked.Add(id.ToString());
			}
		}
	}
}
