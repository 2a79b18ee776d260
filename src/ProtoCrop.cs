/*
 * Describes a crop definition loaded as protobuf data: unlock level, prefab and icon, loot,
 * sounds, wait time and purchase cost. Validator attributes check resource paths and
 * cross-references to other proto tables. IsUnlocked compares the stored unlock level with the
 * current level.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract, ProtoDerivedFromData(133, typeof(ProtoData))]
public class ProtoCrop : ProtoData, IProtoItem, IProtoPrefab {
    public ProtoCrop() { }

	[ProtoMember(2, IsRequired=false)]
	public int levelUnlock{ get; set; }

	[PrefabMeshValidator(100),PrefabMVBinderValidator,ResourcePathValidator(DataValidatorProblemSeverity.Warning)]
	[ProtoMember(3, IsRequired=false)]
	public string prefab{ get; set; }

	[IconReferenceValidator]
	[ProtoMember(4, IsRequired=false)]
	public string icon{ get; set; }

	[ProtoMember(5, IsRequired=false)]
	[ProtoIdReferenceValidator(typeof(ProtoLootTable), true)]
	public string lootTableId{ get; set; }

	[ProtoMember(6, IsRequired=false)]
	[ProtoIdReferenceValidator(typeof(ProtoInventoryItem), false)]
	public string lootItem{ get; set; }

	[ProtoMember(7, IsRequired=false)]
	[ProtoIdReferenceValidator(typeof(ProtoSound), false)]
	public string collectSound{ get; set; }

	[ProtoMember(8, IsRequired=false)]
	public int waitTime{ get; set; }

	[ProtoIdReferenceValidator(typeof(ProtoInventoryItem), true)]
	[ProtoMember(9, IsRequired=false)]
	public string costType{ get; set; }

	[ProtoMember(10, IsRequired=false)]
	public int costAmount{ get; set; }

	[ProtoIdReferenceValidator(typeof(ProtoSound), false)]
	[ProtoMember(11, IsRequired=false)]
	public string onTapToolInteractSound{ get; set; }

	[ProtoMember(12, IsRequired=false)]
	[ProtoIdReferenceValidator(typeof(ProtoSound), false)]
	public string onTapToolCompleteSound{ get; set; }

	[ProtoMember(13, IsRequired=false)]
	public bool allowKeyBuyout{ get; set; }

	/// <summary>
	/// The check is inclusive and reads the level from the SVLevelManager singleton on each call.
	/// With levelUnlock 5, level 5 is already unlocked, and an unset levelUnlock of 0 unlocks at
	/// any non-negative level.
	/// </summary>
	public bool IsUnlocked() {
		return SVLevelManager.Instance.Level >= this.levelUnlock; 
	}
}
