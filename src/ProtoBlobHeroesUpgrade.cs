using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Save-data upgrade step for the farm's heroes: each mapping renames the heroes saved under an old name
/// (the key) to the new name (the value).
/// </summary>
[ProtoBuf.ProtoContract]
public class ProtoBlobHeroesUpgrade
{
	[ProtoBuf.ProtoMember(1, IsRequired = false)]
	public Dictionary<string, string> mappings;

	/// <summary>
	/// Renames every object found under an old name; names with no object are skipped.
	/// </summary>
	public void perform()
	{
		if (this.mappings == null)
		{
			return;
		}
		foreach (KeyValuePair<string, string> mapping in this.mappings)
		{
			foreach (GameObject go in SVGameManager.Instance.FindExNames(mapping.Key))
			{
				go.name = mapping.Value;
			}
		}
	}
}
