using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The boosts the game data describes (ProtoBoostConfig), each as a config that can activate its
/// boost: found by id or by the inventory item that activates it, listed by group, and the active
/// ones. Social boosts get social configs.
/// </summary>
public class DynamicBoostManager : MonoBehaviour
{
	public static DynamicBoostManager Instance { get; private set; }

	private Dictionary<string, BoostConfig> _configsById;

	private Dictionary<string, BoostConfig> _configsByItem;

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public static void Error(string format, object[] args)
	{
		Debug.LogError("[DynamicBoostManager] " + string.Format(format, args));
	}

	private void EnsureConfigs()
	{
		if (_configsById != null)
		{
			return;
		}
		_configsById = new Dictionary<string, BoostConfig>();
		_configsByItem = new Dictionary<string, BoostConfig>();
		Dictionary<string, ProtoBoostConfig> data = PelneVexDatabase.GetDataByType<ProtoBoostConfig>();
		if (data == null)
		{
			return;
		}
		foreach (ProtoBoostConfig proto in data.Values)
		{
			BoostConfig config = proto.groupType == ProtoBoostConfig.Group.SOCIAL_BOOST ? new SocialBoostConfig(proto) : new BoostConfig(proto);
			_configsById[proto.id] = config;
			if (!string.IsNullOrEmpty(proto.item))
			{
				_configsByItem[proto.item] = config;
			}
		}
	}

	public BoostConfig GetConfigFromId(string id)
	{
		EnsureConfigs();
		BoostConfig config;
		return id != null && _configsById.TryGetValue(id, out config) ? config : null;
	}

	public BoostConfig GetConfigFromItem(string itemId)
	{
		EnsureConfigs();
		BoostConfig config;
		return itemId != null && _configsByItem.TryGetValue(itemId, out config) ? config : null;
	}

	public List<BoostConfig> GetAllBoostConfigsForGroup(ProtoBoostConfig.Group group)
	{
		EnsureConfigs();
		List<BoostConfig> configs = new List<BoostConfig>();
		foreach (BoostConfig config in _configsById.Values)
		{
			if (config.Data.groupType == group)
			{
				configs.Add(config);
			}
		}
		return configs;
	}

	public List<BoostConfig> GetAllActiveBoostConfigsForGroup(ProtoBoostConfig.Group group)
	{
		return GetAllBoostConfigsForGroup(group).FindAll(c => c.IsBoostActive());
	}

	public List<BoostConfig> GetAllActiveBoostConfigs()
	{
		EnsureConfigs();
		List<BoostConfig> configs = new List<BoostConfig>();
		foreach (BoostConfig config in _configsById.Values)
		{
			if (config.IsBoostActive())
			{
				configs.Add(config);
			}
		}
		return configs;
	}

	/// <summary>
	/// Activates the boost this inventory item activates, for at most this many seconds.
	/// </summary>
	public bool ActivateBoostWithInventoryItemId(string itemId, int duration)
	{
		BoostConfig config = GetConfigFromItem(itemId);
		return config != null && config.ActivateBoost(duration);
	}
}
