/*
 * Critter definition record with visual resource paths, rarity, loot and habitat-level fields,
 * plus lookups that tie a critter to habitats through the feed weight tables. GetHabitat searches
 * every habitat's feeds for this critter's id. GetBestFeedId uses that habitat, or one passed in,
 * to pick the feed where the critter holds the largest share of weight.
 */
using System.Collections.Generic;

[ProtoDerivedFromData(269, typeof(ProtoData))]
[ProtoBuf.ProtoContract]
public class ProtoCritter : ProtoData
{
	public enum RARITY
	{
		COMMON,
		UNCOMMON,
		RARE,
		ULTRARARE
	}

	[PrefabMeshValidator(250)]
	[ResourcePathValidator]
	[ProtoBuf.ProtoMember(2, IsRequired = true)]
	public string visual { get; set; }

	[PrefabMeshValidator(250)]
	[ResourcePathValidator]
	[ProtoBuf.ProtoMember(3, IsRequired = true)]
	public string visualUI { get; set; }

	[PrefabMeshValidator(250)]
	[ResourcePathValidator]
	[ProtoBuf.ProtoMember(4, IsRequired = true)]
	public string visualUIBackground { get; set; }

	[ResourcePathValidator]
	[ProtoBuf.ProtoMember(5, IsRequired = true)]
	public string visualController { get; set; }

	[ResourcePathValidator]
	[ProtoBuf.ProtoMember(6, IsRequired = true)]
	public string overrideController { get; set; }

	[ProtoBuf.ProtoMember(7, IsRequired = true)]
	public string lootTableId;

	[ProtoBuf.ProtoMember(8, IsRequired = true)]
	public ProtoCritter.RARITY rarity;

	/// <summary>
	/// ProtoCritterHabitat.GetCritterUnlockedWithLevel compares this to a habitat level by exact
	/// equality.
	/// </summary>
	[ProtoBuf.ProtoMember(9, IsRequired = true)]
	public int habitatLevelRequired;

	[ProtoIdReferenceValidator(typeof(ProtoInventoryItem), false, null)]
	[ProtoBuf.ProtoMember(10, IsRequired = true)]
	public string photoItem;

	[ProtoBuf.ProtoMember(11, IsRequired = true)]
	public string favoriteFeedIcon;

	[ProtoBuf.ProtoMember(12, IsRequired = true)]
	public string[] specialDropIcons;

	[ProtoBuf.ProtoMember(13, IsRequired = true)]
	public string soundIdEnter;

	[ProtoBuf.ProtoMember(14, IsRequired = true)]
	public int lockScreenPriority;

	/// <summary>
	/// Returns the first habitat, in database enumeration order, that has any feed listing this id,
	/// or null if none does. A critter listed in several habitats gets whichever habitat comes
	/// first.
	/// </summary>
	public ProtoCritterHabitat GetHabitat()
	{
		Dictionary<string, ProtoCritterHabitat> dataByType = PelneVexDatabase.GetDataByType<ProtoCritterHabitat>(true);
		foreach (ProtoCritterHabitat protoCritterHabitat in dataByType.Values)
		{
			foreach (ProtoCritterHabitatFeed protoCritterHabitatFeed in protoCritterHabitat.feeds.Values)
			{
				if (protoCritterHabitatFeed.CritterWeights.ContainsKey(this.id))
				{
					return protoCritterHabitat;
				}
			}
		}
		return null;
	}

	public string GetBestFeedId(ProtoCritterHabitat habitat = null)
	{
		if (habitat == null)
		{
			habitat = this.GetHabitat();
		}
		// Starting at 0 means only a positive share can win, and ties keep the earlier feed.
		// Shares of 0.25, 0.5 and 0.5 pick the second feed, and if no feed lists the critter the
		// result is null.
		float bestShare = 0f;
		string result = null;
		foreach (KeyValuePair<string, ProtoCritterHabitatFeed> keyValuePair in habitat.feeds)
		{
			if (!keyValuePair.Value.CritterWeights.ContainsKey(this.id))
			{
				continue;
			}
			// Looks up this critter by its id, skipping feeds that do not list it; the
			// share is its weight divided by the feed's total weight.
			float share = keyValuePair.Value.CritterWeights[this.id] / keyValuePair.Value.getTotalWeights();
			if (share > bestShare)
			{
				bestShare = share;
				result = keyValuePair.Key;
			}
		}
		return result;
	}
}
