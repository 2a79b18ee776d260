/*
 * Defines ProtoEventV2, the base record for timed events. The shown Connect4, coop and crafting
 * events derive from it and add their own members. It holds the state, start, end and requirement
 * expressions, an unlock level, gem tabs, FTUE and bonus quests, an experiment reference,
 * temporary buildings, and dialog prefab names. Only members marked with ProtoMember are
 * serialized. firstBonusQuestId, RuntimePrefab and tabSelected are computed or runtime-only
 * values.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract]
[ProtoDerivedFromData(0xED, typeof(ProtoData))]
public class ProtoEventV2 : ProtoData
{
	[ProtoMember(2, IsRequired=false)]
	public ProtoEventV2State state;
	[ProtoMember(3, IsRequired=false)] 
	public ProtoExpression startTimestamp;
	[ProtoMember(4, IsRequired=false)]
	public ProtoExpression endTimestamp;
	[ProtoMember(5, IsRequired=false)]
	public ProtoExpression requirements;
	/// <summary>
	/// Validation keeps levelUnlock between 1 and 1000.
	/// </summary>
	[ProtoMember(6, IsRequired=false)]
	[IntRangeValidator(1, 1000)]
	public int levelUnlock;
	[ProtoMember(7, IsRequired=false)]
	public ProtoEventV2GemTab[] gemTabs;
	[ProtoMember(8, IsRequired=false)]
	public string introFTUEQuestId;
	[ProtoMember(9, IsRequired=false)]
	public string endFTUEQuestId;
	[ProtoMember(10, IsRequired=false)]
	public ProtoEventV2BonusQuest[] bonusQuests;
	[ProtoMember(11, IsRequired=false)]
	[ProtoIdReferenceValidator(typeof(ProtoEosExperiment), false, null)]
	public string experiment;
	[ProtoMember(12, IsRequired=false)]
	public ProtoEventV2TempBuilding[] tempBuildings;

	/// <summary>
	/// Returns the questId of the first bonus quest, or null when bonusQuests is null or empty. For
	/// example, quests "q1" and "q2" give "q1". It has no ProtoMember, so it is worked out on each
	/// read and never serialized.
	/// </summary>
	public string firstBonusQuestId
	{
		get
		{
			if (this.bonusQuests != null && this.bonusQuests.Length > 0)
				return this.bonusQuests[0].questId;
			return null;
		}
	}

	/// <summary>
	/// The dialog names are virtual so a subclass can override them under the same tags, as
	/// ProtoCoopEventV2 does. GemDialog and CleanupDialog are checked against the view model types
	/// given to their validators.
	/// </summary>
	[ProtoMember(100, IsRequired=false)]
	[ProtoUIPrefabValidator(false, typeof(EventV2_GEM_MainViewModel))]
	public virtual string GemDialog { get; set; }

	[ProtoMember(101, IsRequired=false)]
	public virtual string RewardDialog { get; set; }

	[ProtoMember(102, IsRequired=false)]
	[ProtoUIPrefabValidator(false, typeof(ItemsCleanedUpViewModel))]
	public virtual string CleanupDialog { get; set; }

	[ProtoMember(103, IsRequired=false)]
	public virtual string BonusRewardDialog { get; set; }

	[ProtoMember(104, IsRequired=false)]
	public virtual string BonusQuestProgressPanel { get; set; }
}

[ProtoContract]
public class ProtoEventV2BonusQuest
{
	[ProtoMember(1, IsRequired=false)]
	public string questId;
	[ProtoMember(2, IsRequired=false)]
	public string lootTableId;
	[ProtoMember(3, IsRequired=false)]
	public bool autoGrantReward;
	/// <summary>
	/// questType is a plain int, so an omitted value reads as 0, which is QuestType.Automatic.
	/// </summary>
	[ProtoMember(4, IsRequired=false)]
	public int questType;

	/// <summary>
	/// The values of questType: a bonus quest starts on its own (the zero default), or only when the
	/// player triggers it.
	/// </summary>
	public static class QuestType
	{
		public const int Automatic = 0;
		public const int ManualActivate = 1;
	}
}

[ProtoContract]
public class ProtoEventV2GemTab
{
	[ProtoMember(1, IsRequired=false)]
	public string name;
	[ProtoMember(2, IsRequired=false)]
	[IconReferenceValidator]
	public string icon;
	[ProtoMember(3, IsRequired=false)]
	[ResourcePathValidator]
	public string prefab;
	[ProtoMember(4, IsRequired=false)]
	public ProtoExpression unlockExpression;

    /// <summary>
    /// Holds the loaded prefab. It has no ProtoMember, so it is never serialized.
    /// </summary>
    private GameObject _runtimePrefab;
    /// <summary>
    /// Loads the object at the prefab path through SVAssetManager on first access and returns the
    /// cached object after that. Unity's overloaded == treats a destroyed object as null, so a
    /// destroyed prefab is loaded again. A load that returns null is retried on every access.
    /// </summary>
    public GameObject RuntimePrefab
    {
        get
        {
            if (_runtimePrefab == null)
            {
                _runtimePrefab = SVAssetManager.Load<GameObject>(prefab);
            }
            return _runtimePrefab;
        }
    }

	/// <summary>
	/// Selection flag with no ProtoMember. It exists only at runtime and starts false on every new
	/// instance.
	/// </summary>
	public bool tabSelected { get; set; }
}

[ProtoContract]
public class ProtoEventV2TempBuilding
{
	[ProtoMember(1, IsRequired=false)]
	public string name;
}
