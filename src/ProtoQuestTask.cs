using ProtoBuf;

/// <summary>
/// The contract numbers skip several values, and these gaps should not be reused.
/// </summary>
[ProtoContract]
public class ProtoQuestTask
{
	[ProtoMember(1, IsRequired=false)]
	public string id;

    [ProtoMember(2, IsRequired = false)]
    public string quest;
		
	[ProtoMember(3, IsRequired=false)]
	public QuestTaskType type;
	
	[ProtoMember(4, IsRequired=false)]
	public string subtype;
	
	[ProtoMember(5, IsRequired=false)]
    public string param;
	
	/// <summary>
	/// Number 14 sits between 5 and 6 in source order; only the numbers matter on the wire. Numbers
	/// 8, 9, 11, 12 and 15 are unused here.
	/// </summary>
	[ProtoMember(14, IsRequired=false)]
	public string param2;
	
	[ProtoMember(6, IsRequired=false)]
	public int amount;
	
	[ProtoMember(7, IsRequired=false)]
	public bool history;
	
	[ProtoMember(10, IsRequired=false)]
    [IconReferenceValidator]
    public string icon;

    [ProtoMember(13, IsRequired = false)]
	public int hardCash;
		
	[ProtoMember(16, IsRequired = false)]
	public int softCash;
	
	/// <summary>
	/// Runtime progress that is compared against amount in AreTasksComplete; it is not serialized.
	/// </summary>
	public int runtimeProgress;

    
    //Properties for server-driven quests
    //The dynamic id of the task.  Used to point this object to the actual server response
    public string dynamicTaskId;
    //Is this task from a server quest or not
    public bool isDynamic;
    //Clientside evaluation of the reward value of the dynamic quest.  May not be displayed to the user
    public float dynamicRewardValue;
    //The amount of time between now and the minimum time to create the task.
    public int effectiveTimeToCreat;

    /// <summary>
    /// Both parameters are optional, so this also acts as the parameterless constructor that
    /// deserialization needs.
    /// </summary>
    public ProtoQuestTask(string id = null, string quest = null)
    {
        this.id = id;
        this.quest = quest;
    }

    public override string ToString()
    {
        return id + " : " + runtimeProgress;
    }
}
