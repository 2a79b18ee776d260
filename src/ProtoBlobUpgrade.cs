/*
 * Protobuf record for an upgrade that takes a range of versions to one target version, bundling
 * four optional sub-upgrades.
 */
using System;

[ProtoBuf.ProtoContract]
[ProtoDerivedFromData(259, typeof(ProtoData))]
public class ProtoBlobUpgrade : ProtoData
{
	[ProtoBuf.ProtoMember(2, IsRequired = true)]
	[RangeValidator(RangeValidator.RangeType.intType)]
	public Range<int> fromVersions { get; set; }

	[ProtoBuf.ProtoMember(3, IsRequired = true)]
	public int toVersion { get; set; }

	[ProtoBuf.ProtoMember(4, IsRequired = true)]
	public ProtoBlobExpansionsUpgrade expansionsUpgrade;

	[ProtoBuf.ProtoMember(5, IsRequired = true)]
	public ProtoBlobEntitiesUpgrade entitiesUpgrade;

	[ProtoBuf.ProtoMember(6, IsRequired = true)]
	public ProtoBlobHeroesUpgrade heroesUpgrade;

	[ProtoBuf.ProtoMember(7, IsRequired = true)]
	public ProtoBlobEntityTransformsUpgrade entityTransformsUpgrade;

	/// <summary>
	/// Runs the sub-upgrades in a fixed order (expansions, entities, heroes, then entity
	/// transforms) and skips any that are null, so each later step starts only after the earlier
	/// ones have finished.
	/// </summary>
	public void perform()
	{
		if (this.expansionsUpgrade != null)
		{
			this.expansionsUpgrade.perform();
		}
		if (this.entitiesUpgrade != null)
		{
			this.entitiesUpgrade.perform();
		}
		if (this.heroesUpgrade != null)
		{
			this.heroesUpgrade.perform();
		}
		if (this.entityTransformsUpgrade != null)
		{
			this.entityTransformsUpgrade.perform();
		}
	}
}
