/*
 * Stores override entries: each ProtoDataOverride names an experiment, a target object id, a field
 * index, raw override values and key/value pairs, and ProtoDataOverrideTable holds an array of
 * them as one ProtoData record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;



[ProtoContract()]
[ProtoSkipOverrideCodeGen]
public class ProtoDataOverride
{
	[ProtoMember(1, IsRequired = false)]
	public string experimentName { get; set; }

	[ProtoMember(2, IsRequired = false)]
	public string overrideValues { get; set; }

	[ProtoMember(3, IsRequired = false)]
	public string protoObjectId { get; set; }

	[ProtoMember(4, IsRequired = false)]
	public string overrideFieldIndex { get; set; }

	// Persistence of Dictionary to Protobuf by casting dictionary to array type
	[ProtoMember(5, IsRequired = false)]
	public KeyValuePair<string, string>[] overrideKeyValuePairs { get; set; }

	/// <summary>
	/// Scans the pairs in order with an invariant, case-insensitive key match and returns the first
	/// hit's value, or null if none matches; key "speed" finds ("Speed","2") and returns "2".
	/// overrideKeyValuePairs must be non-null.
	/// </summary>
	public string GetValueForString(string key)
	{
		for(int i = 0; i < this.overrideKeyValuePairs.Count(); i++)
		{
			if(this.overrideKeyValuePairs[i].Key.Equals(key, StringComparison.InvariantCultureIgnoreCase))
			{
				return this.overrideKeyValuePairs[i].Value;
			}
		}
		return null;
	}
}



[ProtoContract()]
[ProtoSkipOverrideCodeGen]
[ProtoDerivedFromData(229, typeof(ProtoData))]
public class ProtoDataOverrideTable : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
	public ProtoDataOverride[] Entries { get; set; }
}
