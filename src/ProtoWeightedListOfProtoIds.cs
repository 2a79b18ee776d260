/*
 * Defines a weighted list of proto ids as a ProtoData record. Each entry carries a referenced id,
 * a float weight, an optional maximum count and an optional custom expression. The private enums
 * supply the tags for the entry members and for the list itself.
 */
using UnityEngine;
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
[ProtoDerivedFromData(0xFA, typeof(ProtoData))]
public class ProtoWeightedListOfProtoIds : ProtoData
{
	/// <summary>
	/// Tags for the Entry members. LAST sits one past the highest tag in use.
	/// </summary>
	private enum Fields
	{
		PROTO_ID = 1,
		WEIGHT = 2,
		MAX_COUNT = 3,
		EXPRESSION = 4,
		LAST = 5 // Always keep this one last (delimitor)
	}

	private enum NonEntryFields
	{
		WEIGHTED_LIST = 2,
		LAST = 3 // Always keep this one last (delimitor)
	}

	[ProtoContract]
	public class Entry
	{
		/// <summary>
		/// A new Entry starts maxCount at this value through the field initializer, so an entry
		/// whose data sets no count can be told apart from one that does.
		/// </summary>
		public const int UNSET_MAX_COUNT = -1;
		
		[ProtoMember((int) Fields.PROTO_ID, IsRequired = false)]
		[ProtoIdReferenceValidator]
		public string protoId;

		[ProtoMember((int) Fields.WEIGHT, IsRequired = false)]
		public float weight;

		[ProtoMember((int) Fields.MAX_COUNT, IsRequired=false)]
		public int maxCount = UNSET_MAX_COUNT;

		[ProtoMember((int) Fields.EXPRESSION, IsRequired=false)]
		public ProtoExpression customExpression;
	}

	[ProtoMember((int) NonEntryFields.WEIGHTED_LIST, IsRequired=false)]
	public List<Entry> weightedList;
}
