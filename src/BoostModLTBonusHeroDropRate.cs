/*
 * Swaps one loot-table drop for another item, optionally only when a given hero is in the list
 * passed in. It is read as a subtype of ProtoBoostModifier under number 777, with its own fields
 * numbered 8 to 11, or it is set up from a config dictionary.
 */
using System.Collections.Generic;
using ProtoBuf;

/// <summary>
/// While the hero heroId is along, a drop of itemId from the loot table tableId becomes
/// replacementItemId.
/// </summary>
[ProtoContract, ProtoDerivedFromData(777, typeof(ProtoBoostModifier))]
public class BoostModLTBonusHeroDropRate : ProtoBoostModifier
{
	[ProtoMember(8, IsRequired = false)]	public string tableId;
	[ProtoMember(9, IsRequired = false)]	public string itemId;
	[ProtoMember(10, IsRequired = false)]	public string heroId;
	[ProtoMember(11, IsRequired = false)]	public string replacementItemId;

	public BoostModLTBonusHeroDropRate()
	{
		// This is set in the constructor, so an instance created for reading already carries this
		// modifier type.
		type = BoostModifierType.LootTable_BonusHeroDropRate;
	}

	/// <summary>
	/// Parameters: loot table id, item id and, optionally, the heroes along (their ids).
	/// </summary>
	public override bool DoesApply(object valueToBoost, params object[] parameters)
	{
		if (!BoostModMatch.Matches(tableId, parameters, 0) || !BoostModMatch.Matches(itemId, parameters, 1))
		{
			return false;
		}
		// When no hero is configured, or no hero list is passed, the table and item match is
		// enough on its own.
		if (string.IsNullOrEmpty(heroId) || parameters.Length < 3)
		{
			return true;
		}
		// A third parameter that is not a string sequence never matches. With heroId "h1", the
		// list {"h2","h1"} applies on its second element.
		IEnumerable<string> heroes = parameters[2] as IEnumerable<string>;
		if (heroes == null)
		{
			return false;
		}
		foreach (string hero in heroes)
		{
			if (hero == heroId)
			{
				return true;
			}
		}
		return false;
	}

	public override string ApplyModifier(string valueToBoost, params object[] parameters)
	{
		// Without a replacement id, the value always passes through unchanged.
		if (!string.IsNullOrEmpty(replacementItemId) && DoesApply(valueToBoost, parameters))
		{
			return replacementItemId;
		}
		return valueToBoost;
	}

	public override void InitializeFromConfig(Dictionary<string, object> config)
	{
		base.InitializeFromConfig(config);
		tableId = config.GetOrDefault<string>("tableId", null);
		itemId = config.GetOrDefault<string>("itemId", null);
		heroId = config.GetOrDefault<string>("heroId", null);
		replacementItemId = config.GetOrDefault<string>("replacementItemId", null);
	}
}
