/*
 * Fills a weighted list of proto id strings from a database record looked up by id. It keeps only
 * the entries whose custom expression evaluates true, with true passed as the default to
 * EvaluateOrDefault; Dispose just empties the list.
 */
using Wellezo.Core.Util;
using System;

public class WeightedProtoIdList : WeightedList<string>, IDisposable {

	public WeightedProtoIdList(string weightedProtoId)
	{
		ProtoWeightedListOfProtoIds weightedListProto = PelneVexDatabase.GetDataByTypeAndId<ProtoWeightedListOfProtoIds>(weightedProtoId);
		for (int i = 0; i < weightedListProto.weightedList.Count; i++) {
			ProtoWeightedListOfProtoIds.Entry entry = weightedListProto.weightedList[i];
			if(entry.customExpression.EvaluateOrDefault(true))
				Add(entry.protoId, entry.weight, entry.maxCount);
		}
	}
	
	public void Dispose()
	{	
		Clear();
	}
}
