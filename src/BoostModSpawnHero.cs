using System.Collections.Generic;
using ProtoBuf;

/// <summary>
/// Brings the hero heroId to the farm while the boost is active.
/// </summary>
[ProtoContract, ProtoDerivedFromData(786, typeof(ProtoBoostModifier))]
public class BoostModSpawnHero : ProtoBoostModifier
{
	[ProtoMember(8, IsRequired = false)]	public string heroId;

	public BoostModSpawnHero()
	{
		type = BoostModifierType.SpawnHero;
	}

	public override void InitializeFromConfig(Dictionary<string, object> config)
	{
		base.InitializeFromConfig(config);
		heroId = config.GetOrDefault<string>("heroId", null);
	}
}
