/*
 * Critter habitat building record with feeds, levels and construction costs, plus properties that
 * read the live scene. Each property finds the placed CritterHabitat by this record's id and,
 * where needed, asks LandExpansionManager about the land expansion at its position.
 * GetCritterUnlockedWithLevel walks the feeds and loads each listed critter from the database.
 */
using System.Collections.Generic;

[ProtoDerivedFromData(268, typeof(ProtoData))]
[ProtoBuf.ProtoContract]
public class ProtoCritterHabitat : ProtoData, IProtoItem, IProtoMultiStageBuilding
{
	public enum UI_BACKGROUND
	{
		BEACH,
		TREE,
		JUNGLE
	}

	[ProtoBuf.ProtoMember(3, IsRequired = true)]
	public string icon { get; set; }

	[ProtoBuf.ProtoMember(2, IsRequired = false)]
	public Dictionary<string, ProtoCritterHabitatFeed> feeds;

	[ProtoBuf.ProtoMember(4, IsRequired = true)]
	public string xpItem;

	[ProtoBuf.ProtoMember(5, IsRequired = true)]
	public ProtoCritterHabitatLevel[] levels;

	[ProtoBuf.ProtoMember(6, IsRequired = true)]
	public Dictionary<string, int> expansionCosts;

	[ProtoBuf.ProtoMember(7, IsRequired = true)]
	public ProtoCritterHabitat.UI_BACKGROUND uiBackground;

	[PrefabMeshValidator(250)]
	[ResourcePathValidator]
	[ProtoBuf.ProtoMember(13, IsRequired = true)]
	public string defaultCritterUIBackground { get; set; }

	[ProtoBuf.ProtoMember(9, IsRequired = true)]
	public int levelUnlock { get; set; }

	[ProtoBuf.ProtoMember(10, IsRequired = true)]
	public int constructionTimeSeconds { get; set; }

	[ProtoBuf.ProtoMember(11, IsRequired = true)]
	public int constructionAccelerationCashCost { get; set; }

	[ProtoBuf.ProtoMember(12, IsRequired = true)]
	public string constructionLoot { get; set; }

	/// <summary>
	/// True when no placed habitat exists or when the land expansion at its position is not
	/// purchased.
	/// </summary>
	public bool IsLocked
	{
		get
		{
			CritterHabitat byId = CritterHabitat.GetById(this.id);
			return byId == null || !LandExpansionManager.Instance.IsPurchased(LandExpansionManager.Instance.GetId(byId.transform.position));
		}
	}

	/// <summary>
	/// Returns -1 when no placed habitat exists and -2 when its position maps to no land expansion;
	/// otherwise returns that expansion's unlockLevel.
	/// </summary>
	public int LevelLock
	{
		get
		{
			CritterHabitat byId = CritterHabitat.GetById(this.id);
			if (byId == null)
			{
				return -1;
			}
			string id = LandExpansionManager.Instance.GetId(byId.transform.position);
			ProtoLandExpansion landExpansion = LandExpansionManager.Instance.GetLandExpansion(id);
			if (landExpansion == null)
			{
				return -2;
			}
			return landExpansion.unlockLevel;
		}
	}

	public bool IsComingSoon
	{
		get
		{
			CritterHabitat byId = CritterHabitat.GetById(this.id);
			return byId == null;
		}
	}

	/// <summary>
	/// Returns the first critter, across all feeds, whose required level equals level exactly, or
	/// null if there is no such critter.
	/// </summary>
	public ProtoCritter GetCritterUnlockedWithLevel(int level)
	{
		foreach (ProtoCritterHabitatFeed protoCritterHabitatFeed in this.feeds.Values)
		{
			foreach (string id in protoCritterHabitatFeed.CritterWeights.Keys)
			{
				ProtoCritter dataByTypeAndId = PelneVexDatabase.GetDataByTypeAndId<ProtoCritter>(id);
				if (dataByTypeAndId.habitatLevelRequired == level)
				{
					return dataByTypeAndId;
				}
			}
		}
		return null;
	}
}
