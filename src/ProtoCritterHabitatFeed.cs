using System.Collections.Generic;

/// <summary>
/// One feed of a critter habitat: how long it takes, the weight and filter expressions of each
/// critter it can attract (keyed by critter id), and the critters and photo count its window
/// shows.
/// </summary>
[ProtoBuf.ProtoContract]
public class ProtoCritterHabitatFeed
{
	[ProtoBuf.ProtoMember(1, IsRequired = false)]
	public int waitTime;

	[ProtoBuf.ProtoMember(2, IsRequired = false)]
	public Dictionary<string, ProtoExpression> critterWeightExpressions;

	[ProtoBuf.ProtoMember(3, IsRequired = false)]
	public Dictionary<string, ProtoExpression> critterFilterExpressions;

	[ProtoBuf.ProtoMember(4, IsRequired = false)]
	public string[] uiCritters;

	[ProtoBuf.ProtoMember(5, IsRequired = false)]
	public int uiPhotos;

	/// <summary>
	/// Each critter's weight now: its weight expression evaluated, for the critters whose filter
	/// expression (when there is one) holds. Keyed by critter id.
	/// </summary>
	public Dictionary<string, float> CritterWeights
	{
		get
		{
			Dictionary<string, float> weights = new Dictionary<string, float>();
			if (critterWeightExpressions == null)
			{
				return weights;
			}
			foreach (KeyValuePair<string, ProtoExpression> weight in critterWeightExpressions)
			{
				ProtoExpression filter;
				if (critterFilterExpressions != null && critterFilterExpressions.TryGetValue(weight.Key, out filter) && !filter.EvaluateOrDefault(true))
				{
					continue;
				}
				weights[weight.Key] = weight.Value.EvaluateOrDefault(0f);
			}
			return weights;
		}
	}

	/// <summary>
	/// The critters the feed's window shows (uiCritters), looked up by id; ids with no critter
	/// data are skipped.
	/// </summary>
	public ProtoCritter[] GetUICritters()
	{
		List<ProtoCritter> critters = new List<ProtoCritter>();
		if (uiCritters == null)
		{
			return critters.ToArray();
		}
		foreach (string id in uiCritters)
		{
			ProtoCritter critter = PelneVexDatabase.GetDataByTypeAndId<ProtoCritter>(id);
			if (critter != null)
			{
				critters.Add(critter);
			}
		}
		return critters.ToArray();
	}

	/// <summary>
	/// The sum of CritterWeights.
	/// </summary>
	public float getTotalWeights()
	{
		float total = 0f;
		foreach (float weight in CritterWeights.Values)
		{
			total += weight;
		}
		return total;
	}
}
