/*
 * Wraps one boost configuration record and turns it into a boost that BoostManager can run, then
 * reports on that boost's state. On the first activation it builds a single boost object from the
 * config's template and parameters, keeps it in _cachedBoost, and reuses it on later activations
 * with a new duration. The status queries (active, remaining time, expiring soon) ask BoostManager
 * for the live boost by this config's id. The expiring-soon checks measure against a threshold
 * that is a database setting multiplied by the configured duration.
 */
using System;
using System.Collections.Generic;
using Wellezo.Core.Util;

public class BoostConfig
{
	public readonly ProtoBoostConfig Data;

	/// <summary>
	/// Stays null until InitializeCachedBoost succeeds, so a failed build is tried again on the
	/// next ActivateBoost call.
	/// </summary>
	private ProtoBoost _cachedBoost;

	public BoostConfig(ProtoBoostConfig data)
	{
		if (data == null)
		{
			throw new InvalidOperationException("data cannot be null");
		}
		this.Data = data;
	}

	public string Id
	{
		get
		{
			return this.Data.id;
		}
	}

	public Boost ActiveBoost
	{
		get
		{
			return BoostManager.GetActiveBoostById(this.Id);
		}
	}

	public ProtoInventoryItem InventoryItem
	{
		get
		{
			return PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(this.Data.item);
		}
	}

	/// <summary>
	/// Returns true only if this instance has built its boost and the manager also reports a live
	/// boost with this id.
	/// </summary>
	public bool IsBoostActive()
	{
		return this._cachedBoost != null && this.ActiveBoost != null;
	}

	public bool ActivateBoost(int durationOverride = -1)
	{
		int seconds = (durationOverride <= 0 || durationOverride >= this.Data.duration) ? this.Data.duration : durationOverride;
		if (this._cachedBoost == null)
		{
			this.InitializeCachedBoost();
		}
		if (this._cachedBoost != null)
		{
			this._cachedBoost.duration = seconds;
			BoostManager.ActivateBoost(this._cachedBoost);
			return true;
		}
		return false;
	}

	public virtual void DeactivateBoost()
	{
		BoostManager.Instance.DeactivateBoost(this.Id);
	}

	public int GetRemainingDuration()
	{
		Boost activeBoost = this.ActiveBoost;
		if (activeBoost != null)
		{
			return (int)activeBoost.GetRemainingDuration();
		}
		return 0;
	}

	/// <summary>
	/// The threshold scales with the full duration. For example, a multiplier of 0.25 and a
	/// duration of 3600 make the last 900 seconds count as expiring soon.
	/// </summary>
	public bool IsExpiringSoon()
	{
		Boost activeBoost = this.ActiveBoost;
		if (activeBoost != null)
		{
			float num = (float)PelneVexDatabase.GetSetting("BoostConfigExpiringThreshholdMultiplier") * this.Data.duration;
			return activeBoost.GetRemainingDuration() <= num;
		}
		return false;
	}

	/// <summary>
	/// Gives the seconds left until IsExpiringSoon turns true. With expiry at now+3600 and a
	/// 900-second threshold this is 2700, and the value goes negative once inside the window.
	/// </summary>
	public int GetSecondsUntilExpiringSoon()
	{
		Boost activeBoost = this.ActiveBoost;
		if (activeBoost != null)
		{
			long num = activeBoost.GetExpireTimestamp() - (long)((float)PelneVexDatabase.GetSetting("BoostConfigExpiringThreshholdMultiplier") * this.Data.duration);
			return (int)(num - SVTime.CurrentUnix());
		}
		return 0;
	}

	/// <summary>
	/// Template values are resolved first, and templateParams then replace entries with the same
	/// key or add new ones. Any value that resolves to null makes the whole result null, which
	/// stops the boost from being built.
	/// </summary>
	private Dictionary<string, object> GetTemplateWithReplacements(ProtoBoostConfig config)
	{
		Dictionary<string, object> values = new Dictionary<string, object>();
		if (config.template != null)
		{
			ProtoBoostTemplate boostTemplate = PelneVexDatabase.GetDataByTypeAndId<ProtoBoostTemplate>(config.template);
			using (Dictionary<string, string>.Enumerator enumerator = boostTemplate.template.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<string, string> current = enumerator.Current;
					object replacementForString = this.GetReplacementForString(current.Value, config);
					if (replacementForString == null)
					{
						return null;
					}
					values.Add(current.Key, replacementForString);
				}
			}
		}
		if (config.templateParams != null)
		{
			using (Dictionary<string, string>.Enumerator enumerator = config.templateParams.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<string, string> current = enumerator.Current;
					object replacementForString = this.GetReplacementForString(current.Value, config);
					if (replacementForString == null)
					{
						return null;
					}
					if (values.ContainsKey(current.Key))
					{
						values[current.Key] = replacementForString;
					}
					else
					{
						values.Add(current.Key, replacementForString);
					}
				}
			}
		}
		return values;
	}

	private void InitializeCachedBoost()
	{
		Dictionary<string, object> templateWithReplacements = this.GetTemplateWithReplacements(this.Data);
		if (templateWithReplacements == null)
		{
			return;
		}
		// A non-int amount is converted to an int, and a value that cannot be converted becomes 0
		// instead of aborting the build.
		if (templateWithReplacements.ContainsKey("amount") && !(templateWithReplacements["amount"] is int))
		{
			try
			{
				templateWithReplacements["amount"] = Convert.ToInt32(templateWithReplacements["amount"]);
			}
			catch (Exception)
			{
				templateWithReplacements["amount"] = 0;
			}
		}
		ProtoBoostTemplate boostTemplate = PelneVexDatabase.GetDataByTypeAndId<ProtoBoostTemplate>(this.Data.template);
		ProtoBoostModifier protoBoostModifier = ProtoBoostModifier.CreateBoostModWithConfig(boostTemplate.type, templateWithReplacements);
		if (protoBoostModifier == null)
		{
			DynamicBoostManager.Error("{0}: Failed to create modifer for type {1} - double check that it is supported. {2}", new object[]
			{
				this.Data.id,
				boostTemplate.type,
				ZMiniJSON.Json.SerializeHumanReadable(templateWithReplacements)
			});
			return;
		}
		this._cachedBoost = new ProtoBoost();
		this._cachedBoost.id = this.Data.id;
		this._cachedBoost.groupId = WellezoConvert.ToStringInvariant(this.Data.groupType);
		this._cachedBoost.boostCategory = BoostCategory.Transient;
		this._cachedBoost.prefabs = string.Empty;
		this._cachedBoost.mods = new ProtoBoostModifier[1];
		this._cachedBoost.applyOrder = boostTemplate.applyOrder;
		protoBoostModifier.boostId = this.Data.id;
		protoBoostModifier.id = protoBoostModifier.boostId + "_modifier";
		this._cachedBoost.mods[0] = protoBoostModifier;
	}

	/// <summary>
	/// Strings prefixed with DATA have those four characters stripped and are resolved against the
	/// config's target id. Any other string is returned unchanged as a literal.
	/// </summary>
	private object GetReplacementForString(string value, ProtoBoostConfig config)
	{
		if (value.StartsWith("DATA"))
		{
			return DataHelpers.GetReplacementForStringAndIDs(value.Remove(0, 4), new string[]
			{
				config.target
			});
		}
		return value;
	}
}
