/*
 * State machine context for a V2 event: it exposes the event's id, manager, proto, start and end
 * timestamps, requirements, gem tabs and bonus quest manager, and saves and restores its blob
 * data.
 */
using System.Collections.Generic;

/// <summary>
/// Event V2 state machine context
/// </summary>
public interface IEventTypeV2Context
{
	object Machine
	{
		get;
		set;
	}
	
	string ID
	{ 
		get; 
		set; 
	}

	EventTypeV2Manager manager
	{
		get;
		set;
	}

	ProtoEventV2 ProtoEventV2
	{
		get;
		set;
	}

	long StartTimestamp
	{ 
		get; 
		set;
	}
	
	long EndTimestamp
	{ 
		get; 
		set;
	}

	ProtoExpression Requirements
	{
		get;
		set;
	}

	ProtoEventV2GemTab[] GemTabs
	{
		get;
		set;
	}

	EventV2BonusQuestManager BonusQuestManager
	{
		get;
		set;
	}

	string GetStatsGenus();

	BlobSaveDictionary GetBlobDataToSave();
	void RestoreFromBlobData(Dictionary<string, object> savedData);
}
