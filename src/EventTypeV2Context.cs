using System.Collections.Generic;

/// <summary>
/// Runtime data shared by every event V2 context: the event id, its proto, its times, its
/// requirements, gem tabs and bonus quests. Each event type's EventContext derives from it.
/// </summary>
public abstract class EventTypeV2Context : IEventTypeV2Context
{
	public abstract object Machine
	{
		get;
		set;
	}

	public string ID
	{
		get;
		set;
	}

	public EventTypeV2Manager manager
	{
		get;
		set;
	}

	public ProtoEventV2 ProtoEventV2
	{
		get;
		set;
	}

	public long StartTimestamp
	{
		get;
		set;
	}

	public long EndTimestamp
	{
		get;
		set;
	}

	public ProtoExpression Requirements
	{
		get;
		set;
	}

	public ProtoEventV2GemTab[] GemTabs
	{
		get;
		set;
	}

	public EventV2BonusQuestManager BonusQuestManager
	{
		get;
		set;
	}

	/// <summary>
	/// The genus under which stats of this event are tracked: the event id.
	/// </summary>
	public virtual string GetStatsGenus()
	{
		return this.ID;
	}

	public abstract BlobSaveDictionary GetBlobDataToSave();

	public abstract void RestoreFromBlobData(Dictionary<string, object> savedData);
}
