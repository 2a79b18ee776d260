using Legacy.Wellezo.Dravalin.ZLocalization;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// A boost sold in the market: how long it lasts, what it costs, and the modifiers it applies
/// while active. Subtype 242 of ProtoMarketItem.
/// </summary>
[ProtoContract]
[ProtoDerivedFromData(242, typeof(ProtoMarketItem))]
[ProtoBoostValidator]
public class ProtoBoost : ProtoMarketItem
{
	[ProtoMember(2, IsRequired = false)]
	public string typeID { get; set; }

	[ProtoMember(3, IsRequired = false)]
	[IconReferenceValidator]
	public string icon { get; set; }

	[ProtoMember(4, IsRequired = false)]
	public string prefabs { get; set; }

	[ProtoMember(5, IsRequired = false)]
	public string currency { get; set; }

	[ProtoMember(6, IsRequired = false)]
	public int price { get; set; }

	/// <summary>
	/// Seconds the boost stays active.
	/// </summary>
	[ProtoMember(7, IsRequired = false)]
	public int duration { get; set; }

	[ProtoMember(9, IsRequired = false)]
	public string color { get; set; }

	[ProtoMember(10, IsRequired = false)]
	public ProtoBoostModifier[] mods { get; set; }

	[ProtoMember(11, IsRequired = false)]
	[ProtoIdReferenceValidator(typeof(ProtoInventoryItem), true)]
	public string consumableItemId { get; set; }

	[ProtoMember(12, IsRequired = false)]
	public int consumableAmount { get; set; }

	[ProtoMember(13, IsRequired = false)]
	public float buyDiscount { get; set; }

	[ProtoMember(14, IsRequired = false)]
	public string bannerPrefab { get; set; }

	[ProtoMember(15, IsRequired = false)]
	public bool allowFirstFreeBoost { get; set; }

	[ProtoMember(16, IsRequired = false)]
	public BoostCategory boostCategory { get; set; }

	[ProtoMember(17, IsRequired = false)]
	public string[] incompatibleIds { get; set; }

	[ProtoMember(18, IsRequired = false)]
	public string groupId { get; set; }

	[ProtoMember(19, IsRequired = false)]
	public ProtoExpression unlockAfterTimestamp { get; set; }

	[ProtoMember(20, IsRequired = false)]
	public ProtoExpression requirements { get; set; }

	[ProtoMember(21, IsRequired = false)]
	public string purchaseDialog { get; set; }

	[ProtoMember(22, IsRequired = false)]
	public int applyOrder { get; set; }

	/// <summary>
	/// What the boost costs in its currency: the price less the buy discount (a fraction of it).
	/// </summary>
	public int GetPrice()
	{
		return Mathf.RoundToInt(price * (1f - buyDiscount));
	}

	/// <summary>
	/// The kind of boost (quests match it against their task's subtype).
	/// </summary>
	public string GetTypeId()
	{
		return typeID;
	}

	/// <summary>
	/// How long the boost lasts, as text in the time format given (for example "dhms%"); with a
	/// key, the "Dialogs" text under it with the duration as its "time" token.
	/// </summary>
	public string GetLocalizedTempDurationText(string key, string format)
	{
		string time = SVTime.SecondsAsFormattedString(duration, 2, format);
		if (string.IsNullOrEmpty(key))
		{
			return time;
		}
		return ZLoc.T2("Dialogs", key, "time", time);
	}

	/// <summary>
	/// True when a modifier of the type applies to the given parameters (as DoesApply answers
	/// them); with no parameters, when the boost has a modifier of the type at all.
	/// </summary>
	public bool HasModifierOfType(BoostModifierType type, params object[] parameters)
	{
		return GetModifierOfType(type, parameters) != null;
	}

	/// <summary>
	/// The amount of the first modifier of the type that applies to the parameters; 0 when none.
	/// </summary>
	public int GetModifierAmountByType(BoostModifierType type, params object[] parameters)
	{
		ProtoBoostModifier mod = GetModifierOfType(type, parameters);
		return mod == null ? 0 : mod.amount;
	}

	/// <summary>
	/// The amount of the first modifier of the type, whatever it applies to; 0 when none.
	/// </summary>
	public int GetAnyModifierAmountByType(BoostModifierType type)
	{
		if (mods != null)
		{
			foreach (ProtoBoostModifier mod in mods)
			{
				if (mod != null && mod.type == type)
				{
					return mod.amount;
				}
			}
		}
		return 0;
	}

	private ProtoBoostModifier GetModifierOfType(BoostModifierType type, object[] parameters)
	{
		if (mods == null)
		{
			return null;
		}
		foreach (ProtoBoostModifier mod in mods)
		{
			if (mod == null || mod.type != type)
			{
				continue;
			}
			if (parameters == null || parameters.Length == 0 || mod.DoesApply(null, parameters))
			{
				return mod;
			}
		}
		return null;
	}
}
